/*
 * Strange command holding an injected level; its Execute performs no work.
 */
using strange.extensions.command.impl;

namespace TorreDor {
	public class CustomLevelCommand : Command {

		[Inject]
		public ILevel level { get; set; }

		public override void Execute() { }
	}
}
