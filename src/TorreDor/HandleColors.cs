/*
 * Base for commands that act on every cell of one colour: it gathers colours including blocked
 * cells, picks a random present colour when the requested one is missing, and calls HandleColor
 * for each of its indices.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor {
	public abstract class HandleColors : Command {
		protected abstract void HandleColor(int index);

		[Inject]
		public ReturnValue<ColorId> colorId { get; set; }

		[Inject]
		public List<int> colorIndices { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public FindSolvableColorsSignal findSolvableColors { get; set; }

		public override void Execute() {
			this.colorIndices.Clear();

			var map = new Dictionary<ColorId, IList<int>>();
			findSolvableColors.Dispatch(map, false);
			if (map.Count == 0) {
				return;
			}

			if (!map.ContainsKey(colorId.value)) {
				// The chosen colour is written back, so the caller sees which colour was used.
				colorId.value = map.RandomKey();
			}

			var colorIndices = map[colorId.value];
			this.colorIndices.AddRange(colorIndices);
			foreach (var index in this.colorIndices) {
				HandleColor(index);
			}
		}
	}
}
