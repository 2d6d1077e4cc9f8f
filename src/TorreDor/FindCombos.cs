/*
 * Forwards the injected combo list, indices and quitEarly flag to the combo helper, which fills
 * the list in place.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor {
	public class FindCombos : Command {
		[Inject]
		public IList<Combo> combos { get; set; }

		[Inject]
		public IList<int> indices { get; set; }

		[Inject]
		public bool quitEarly { get; set; }

		[Inject]
		public IFindCombosHelper findCombos { get; set; }

		public override void Execute() {
			findCombos.Execute(combos, indices, quitEarly);
		}
	}
}
