/*
 * Enters the ReceivingInput phase and prepares for the player's move. It turns on spider
 * spreading, runs the recycler and refreshes the UI. It also shows any pending overlay hint once
 * and clears the boss action flag.
 */
using System;
using UnityEngine;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;
using Alsanor.Lambda;
using UnityEngine.Networking;


using Rng = System.Random;
using strange.extensions.signal.impl;


namespace TorreDor 
{
    public class EnterReceivingInput : EnterPhase {
        
        [Inject] public ICompanion companion { get; set; }
        [Inject] public RecycleSystem recycler { get; set; }
        [Inject] public UpdateGameUISignal updateGameUI { get; set;}
        [Inject] public IOverlayText overlayText { get; set; }
        [Inject] public ShowHintMessageSignal showHintMessage { get; set; }
        [Inject] public ITutorial tutorial { get; set;}
        [Inject] public ILocalizationService localizationService { get; set;}
        [Inject] public IBoss boss { get; set; }
		
        [Inject] public IViralSpread viralSpead { get; set; }

        public override void Execute() {
			viralSpead.isSpiderSpreading = true;
            Enter(PhaseType.ReceivingInput);
            recycler.Execute();
            updateGameUI.Dispatch();

            // A hint stored earlier in overlayText is shown once and then reset, so it does not
            // repeat on the next turn.
            if (overlayText.type != HintMessageType.None) {
                showHintMessage.Dispatch(overlayText.text, overlayText.type);
                overlayText.Reset();
            }

            // The flag is cleared only while boss data is present.
            if(boss.currentBossData != null)
            {
                boss.executedAction = false;
            }
        }
        
		/// <summary>
		/// Stores the companion text in overlayText when the companion is ready and no tutorial is
		/// active. Execute shows it the next time it finds a pending hint.
		/// </summary>
		void AddCompanionOverlayText() {
            if(companion.state == CompanionState.Ready && !tutorial.isActive) {
                var text = localizationService.GetText("ui_companion_full_charged_ghost_text");
                overlayText.Set(HintMessageType.Companion, text);
            }
        }

	}
}
