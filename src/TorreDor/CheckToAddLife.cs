/*
 * Regenerates lives from elapsed time. Each full interval since the last regeneration point adds
 * one life up to the cap, then nextLiveAt advances by the lives granted, or restarts from now when
 * lives are full.
 */
using System;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class CheckToAddLife : Command
	{
		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		public override void Execute()
		{
			int now = Alsanor.ThreadSafe.Time.EpochTime();
			if (user.lives < settings.maxLives && user.nextLiveAt <= now)
			{
				// For example, with interval 600, nextLiveAt 1000 and now 2300: (2300 - 400) / 600
				// = 3 lives. Starting from 1 life that gives 4, and nextLiveAt becomes 2800.
				int addCount = (now - (user.nextLiveAt - settings.lifeUpdateInterval)) / settings.lifeUpdateInterval;
				user.lives = Math.Min(settings.maxLives, user.lives + addCount);
				user.nextLiveAt = user.lives >= settings.maxLives ? now + settings.lifeUpdateInterval : user.nextLiveAt + addCount * settings.lifeUpdateInterval;

				saveUser.Dispatch(true);
			}
		}
	}

}
