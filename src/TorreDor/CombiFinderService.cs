/*
 * Plain data holders for board analysis: a cluster of cell indices with connection counts, an
 * origin and target index pair, and a possible move with the combos it would produce.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace TorreDor
{
	public class GemCluster
	{
		public int amountConnections {get; set; }
		public float amountExtraConnections {get; set; }
		public List<int> memberIndices {get; set; }

		public GemCluster ()
		{
			memberIndices = new List<int> ();
		}
	}


	public class PairData
	{
		public int originIndex { get; set; }
		public int targetIndex { get; set; }

		public PairData (int origin,int target) {
			originIndex = origin;
			targetIndex = target;
		}
	}

	public class PossibleMove
	{
		/// <summary>
		/// Both members start non-null, so callers can add combos right away.
		/// </summary>
		public PossibleMove ()
		{
			resultingCombos = new List<Combo> ();
			move = new Move ();
		}
		public bool isAlwaysSwappable {get;set;}
		public Move move {get;set;}
		public IList<Combo> resultingCombos {get;set;}
	}
}
