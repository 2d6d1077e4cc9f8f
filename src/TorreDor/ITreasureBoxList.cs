/*
 * treasureDic nests two int-keyed dictionaries, and GetTreasure takes a box id plus a
 * Dictionary<int, int> named gotIdDic.
 */
using System.Collections.Generic;

namespace TorreDor
{
	public interface ITreasureBoxList : IUpdateable
	{
		Dictionary<int, Dictionary<int, ITreasureBox>> treasureDic { get; }

		ITreasureBox GetTreasure(int boxId, Dictionary<int, int> gotIdDic);
	}
}
