/*
 * Accumulates frame time: each Update stores the latest delta and adds it to total, so total is
 * the sum of every delta passed in.
 */
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
    public class TimeTicker : ITimeTicker
    {
        public int startTime { get; set; }     //for start time 

        public float total { get; private set; }

        public float delta { get; private set; }

        #region ITimeTicker implementation

        public void Update(float deltaTime)
        {
			delta = deltaTime;
            total += delta;
        }

        #endregion
    }
}
