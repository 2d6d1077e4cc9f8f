/*
 * Switches the game phases to RenderResultingBoard through the inherited Enter. The container
 * fills the injected services, but Execute reads none of them and does no board or UI work.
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
    public class EnterRenderResult : EnterPhase {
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
            Enter(PhaseType.RenderResultingBoard);
        }
	
	}
}
