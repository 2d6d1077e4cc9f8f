/*
 * Runs once per frame. It advances the time ticker by the frame's delta, then runs boost refills
 * when the energy system is on or life regeneration when it is off, and checks energy regeneration
 * in every case.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
	public class OnFrameUpdate : Command
	{
		[Inject]
		public float deltaTime { get; set; }

        [Inject]
		public ITimeTicker timeTicker { get; set; }

		[Inject]
		public CheckToAddLifeSignal checkToAddLife { get; set; }
		
		[Inject]
		public CheckToAddEnergySignal checkToAddEnergy { get; set; }
        
        [Inject]
        public CheckToRefillBoostsSignal checkToRefillBoosts { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		public override void Execute()
		{
			timeTicker.Update(deltaTime);

            if (settings.useEnergySystem)
            {
                checkToRefillBoosts.Dispatch();
            }
            else
            {
                checkToAddLife.Dispatch();
            }
            
            // Energy is checked on every frame, whatever the value of useEnergySystem.
            checkToAddEnergy.Dispatch();
		}
	}
}
