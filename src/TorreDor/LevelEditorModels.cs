using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	using Vector2F = Alsanor.Utils.Math.Vector2F;

	public class ColorWinningCondition
	{
		public IList<ColorId> colors { get; set; }
		public int amount { get; set; }
	}

	public class Combo
	{
		public int center { get; set; }
		public IList<int> items { get; private set; }

		public Combo(IList<int> list)
		{
			center = -1; //Match order to the C++ one
			items = new List<int>(list);
		}
		public Combo()
		{
			center = -1; //Match order to the C++ one
			items = new List<int>();
		}
		
	}
}
