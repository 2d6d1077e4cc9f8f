/*
 * Grants one life, capped at settings.maxLives, and saves the user only when a life was actually
 * added.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class AddLife : Command
	{
		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		public override void Execute()
		{
			if (user.lives < settings.maxLives)
			{
				user.lives++;
				saveUser.Dispatch (true);
			}
		}
	}
}
