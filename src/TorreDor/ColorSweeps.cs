/*
 * Holds two first-in-first-out queues of ColorId: sweeps, added one at a time, and colors,
 * replaced whole by SetColors. It also holds a cascade count and an origin entity. Reset clears
 * everything and runs after injection through PostConstruct.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class ColorSweeps : IColorSweeps
	{
		[PostConstruct]
		public void Reset ()
		{
			_sweeps.Clear();
			_colors.Clear();
			cascadeCount = 0;
			origin = null;
		}
		public int sweepCount {get {return _sweeps.Count;}}
		public int colorCount {get {return _colors.Count;}}
		public int cascadeCount {get; set;}
		public Entity origin {get; set;}

		public void AddSweep( ColorId colorId )
		{
			_sweeps.Add (colorId);
		}

		public void SetColors( IList<ColorId> colors )
		{
			// Keeps a reference to the caller's list rather than a copy, so later
			// GetNextSweepColor removals and Reset's Clear act on that same list.
			_colors = colors;
		}

		public ColorId GetNextStartColor ()
		{
			// Throws when no sweep is queued; check sweepCount before calling.
			ColorId colorId = _sweeps[0];
			_sweeps.RemoveAt(0);
			return colorId;
		}

		public ColorId GetNextSweepColor ()
		{
			ColorId colorId = _colors[0];
			_colors.RemoveAt(0);
			return colorId;
		}

		private IList<ColorId> _sweeps = new List<ColorId>();
		private IList<ColorId> _colors = new List<ColorId>();
	}
}
