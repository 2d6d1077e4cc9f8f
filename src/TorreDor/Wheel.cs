/*
 * Color wheel piece that must be hit once with each color of a palette, and is complete when no
 * colors remain.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor {
	class Wheel : Hex4Component {
		private static Dictionary<int, List<ColorId>> availableColors = new Dictionary<int, List<ColorId>>() {
			{ 4, new List<ColorId>() { ColorId.Color0, ColorId.Color1, ColorId.Color2, ColorId.Color5 } },
			{ 5, new List<ColorId>() { ColorId.Color0, ColorId.Color1, ColorId.Color2, ColorId.Color3, ColorId.Color5 } },
			{ 6, new List<ColorId>() { ColorId.Color0, ColorId.Color1, ColorId.Color2, ColorId.Color3, ColorId.Color4, ColorId.Color5 }}
		};

		public int _colorCount;
		private List<ColorId> _remainingColors;

		public void Init(int colorCount) {
			// The count is clamped to 4..6, e.g. 3 becomes 4 and 8 becomes 6, so the palette
			// lookup always finds a key.
			if(colorCount < 4) {
				colorCount = 4;
            }else if(colorCount > 6) {
				colorCount = 6;
            }

			_colorCount = colorCount;
			// The palette is copied, so removing colors never changes the shared table.
			_remainingColors = new List<ColorId>(availableColors[colorCount]);
		}

		public List<ColorId> GetRemainColors() {
			return new List<ColorId>(_remainingColors);
        }

		public ColorId ActivateColor(ColorId colorId) {
			if(colorId == ColorId.Random) {
				// Random picks one remaining color with SeededRandom; removing a color that is not
				// remaining has no effect.
				colorId = _remainingColors[SeededRandom.NextInt(_remainingColors.Count)];
            }

			_remainingColors.Remove(colorId);

			return colorId;
        }

		public bool IsNeededColor(ColorId color) {
			return _remainingColors.Contains(color) || color == ColorId.Random;
        }

		public bool IsComplete {
			get { return _remainingColors.Count == 0; }
		}
	}
}
