/*
 * Refills energy for the recharge cycles that have passed while energy is below its maximum and
 * the next refill time is due. The cycle length depends on whether the energy-recharge activity is
 * active. The result is capped at the maximum, the next refill time is moved forward, and the user
 * is saved.
 */
using System;
using UnityEngine;
using strange.extensions.command.impl;
using Alsanor.ThreadSafe;

namespace TorreDor
{
	public class CheckToAddEnergy : Command 
	{
		[Inject]
		public IUser user{ get; set;}
		[Inject]
		public ISettings settings{ get; set;}
		[Inject]
		public SaveUserSignal saveUser{ get; set;}
		[Inject]
		public IEnergy energy{ get; set;}
		[Inject]
		public IActivityConfig activity{ get; set;}

		public override void Execute()
		{
            int time = Alsanor.ThreadSafe.Time.EpochTime();
            int maxEnergy = energy.maxEnergy;
            int rechargeTime = activity.energyRecharge ? settings.energyRechargeTimeSecondsAct : settings.energyRechargeTimeSeconds;
            if ((user.energy < maxEnergy) && (user.nextEnergyAt <= time))
            {
                // Example: with rechargeTime 300, nextEnergyAt 1000 and time 1250, cycles = 550 /
                // 300 = 1. diff = 300 - 550 % 300 = 50, so nextEnergyAt becomes 1300.
                int cyclesPassed = (time - (user.nextEnergyAt - rechargeTime)) / rechargeTime;
                user.energy = Math.Min(maxEnergy, user.energy + cyclesPassed * settings.energyAutoRefillAmount);
                int diff = rechargeTime - ((time - (user.nextEnergyAt - rechargeTime)) % rechargeTime);
                if (diff > rechargeTime || diff < 0)
                {
                    diff = rechargeTime;
                }
                user.nextEnergyAt = time + diff;
                saveUser.Dispatch(true);
            }
		}
	}
}
