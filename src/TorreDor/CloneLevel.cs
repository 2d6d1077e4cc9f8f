/*
 * A command built on NewLevelBase that receives a level index by injection.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class CloneLevel : NewLevelBase
    {
        [Inject] public int index { get; set; }
        
        public override void Execute()
        {
        }
    }
}
