using strange.extensions.command.impl;
using TorreDor;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor {
	// execute all scheduled commands that need the board to be done with their current state
	public class TurnEndCommand : Command {

		[Inject]
		public ICommandQueue commandQueue { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		public override void Execute() {

			while(commandQueue.HasNextTE()) {
				commandQueue.ExecuteNextTE();
			}
			objectives.CountOneMoveClear();
		}
	}
}
