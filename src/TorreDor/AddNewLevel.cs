/*
 * A command built on NewLevelBase, so it can draw a fresh level id, that receives a level index,
 * settings, game config and colors by injection.
 */
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.Networking;

namespace TorreDor
{
    public class AddNewLevel : NewLevelBase
    {
        [Inject] public int index { get; set; }

        [Inject] public ISettings settings { get; set; }
        [Inject] public IGameConfig gameConfig { get; set; }
        [Inject] public IColors colors { get; set; }
        
        public override void Execute()
        {
        }
    }
}
