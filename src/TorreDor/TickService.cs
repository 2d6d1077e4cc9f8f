/*
 * Forwards Unity's per-frame Update to onFrameUpdate subscribers, passing Time.deltaTime in
 * seconds.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class TickService: MonoBehaviour, ITickService {
        public event Action<float> onFrameUpdate;

        void Update() 
        {
            
            if (onFrameUpdate != null)
                onFrameUpdate(Time.deltaTime);
        }
    }
}
