/*
 * Resets the score, runs the reload system, and then enters HandleItems, so the phase starts with
 * a fresh score.
 */
using UnityEngine;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
    public class EnterHandleItems : EnterPhase {

        [Inject] public IScore score { get; set; }
		[Inject] public ReloadBeforeHandleItemSystem reloadBeforeHandleItem { get; set; }
				
        public override void Execute() {
            score.Reset();
			reloadBeforeHandleItem.Execute();
            Enter(PhaseType.HandleItems);
        }
	}
}
