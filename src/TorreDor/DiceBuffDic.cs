/*
 * Holds the dice bonus buffs and draws one by weight. UpdateBonus rebuilds the list from the
 * "content" array and sums the weights into one total per kind of draw. Silver totals count every
 * buff and gold totals only rare_type 3 and up, each for levels without a boss, levels with a boss
 * and mini levels, plus a rare_type 4 and up total for a forced gold bonus. GetRandomBonusBuff
 * draws a number below the matching total, less the weight SkippedPercent finds barred by
 * IsLeftOut. It then adds up the allowed weights along the list until the number falls below the
 * sum.
 */
using System.Collections.Generic;

using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class DiceBuff : IDiceBuff
	{
		public int item_id
		{
			get;
			set;
		}

		public int percent
		{
			get;
			set;
		}

		public int rare_type
		{
			get;
			set;
		}

		public int flag
		{
			get;
			set;
		}

		public bool boss_only
		{
			get;
			set;
		}

		/// <summary>
		/// The JSON keys differ from the property names: item_id comes from "buff_id" and percent,
		/// the draw weight, from "weight". boss_only is true only when its value is 1.
		/// </summary>
		public void Update(JSONNode data)
		{
			item_id = data.GetInt("buff_id");
			percent = data.GetInt("weight");
			rare_type = data.GetInt("rare_type");
			boss_only = data.GetInt ("boss_only") == 1;
			flag=data.GetInt ("flag");
		}
	}
	
	public class DiceBuffDic : IDiceBuffDic
	{
		private List<IDiceBuff> _diceBuffList = new List<IDiceBuff>();
		private List<IDiceBuff> _bonusBuffList = new List<IDiceBuff>();
		int silver_percent = 0;
		int gold_percent = 0;
		int silver_all_percent = 0;
		int gold_all_percent = 0;
		int gold_real_percent = 0;
		int silver_mini_percent = 0;
		int gold_mini_percent = 0;
		private const int GOLD_RARE = 3;

		public List<IDiceBuff> bonusBuffList {
			get { return _bonusBuffList; }
		}

		public IDiceBuff GetRandomBonusBuff(bool is_gold,bool hasBoss,bool isMini,IList<int> selectedBuffs = null,bool forceGoldBonus = false)
		{
			int rand = 0;

			int rareCon = is_gold ? GOLD_RARE : 1;
			int skippedPercent = SkippedPercent(rareCon, hasBoss, isMini, selectedBuffs, forceGoldBonus);
			
			if(isMini)
			{
				rand = UnityEngine.Random.Range(0, (is_gold ? gold_mini_percent : silver_mini_percent) - skippedPercent);
			}
			else if(is_gold)
			{
				rand = UnityEngine.Random.Range (0, (hasBoss?gold_all_percent:gold_percent) - skippedPercent);
			}else{
				
				rand = UnityEngine.Random.Range (0, (hasBoss?silver_all_percent:silver_percent) - skippedPercent);
			}

			// A forced gold bonus replaces that number with one below the rare_type 4 total, less
			// its barred weight.
			if (forceGoldBonus) {
				rand = UnityEngine.Random.Range (0, gold_real_percent - skippedPercent);
			}
			
			int percentTemp = 0;
			IDiceBuff getDiceBuff = null;
			for (int i = 0; i < bonusBuffList.Count; i++)
			{
				var node = bonusBuffList [i];
				if (forceGoldBonus) {
					// Buff 11022 is kept as the fallback before the rare_type test, so it counts
					// even below rare_type 4.
					if (11022 == node.item_id) {
						getDiceBuff = node;
					}
					if (node.rare_type < 4) {
						continue;
					}
				}
				else {
					if (node.rare_type < rareCon) {
						continue;
					}
				}
				
				if (IsLeftOut(node, hasBoss, isMini, selectedBuffs)) {
					continue;
				}

				percentTemp += node.percent;
				// Example: weights 50 (rare_type 1) and 30 (rare_type 3) give a number in 0..79 on
				// a silver draw without a boss; 0 to 49 picks the first buff and 50 to 79 the
				// second.
				if (rand < percentTemp) {
					return node;
				} 
			}
			// This is reached only when the walk ends without a pick. It logs the level and the
			// flags, then falls back to 11022 for a forced draw, else to the first buff.
			int level = ModelInstance.Instance.levelListService.currentLevelIndex;
            UnityEngine.Debug.LogWarning ("WRONG IN GetRandomBonusBuff level=" + level + "is_gold=" + is_gold + " hasBoss=" + hasBoss+ " isMini="+isMini);
			if (getDiceBuff == null) {
				return bonusBuffList [0];
			}
			else {
				return getDiceBuff;
			}
		}

		private int SkippedPercent(int rareCon, bool hasBoss, bool isMini, IList<int> selectedBuffs, bool forceGoldBonus)
		{
			int skipped = 0;
			foreach (var node in bonusBuffList) {
				// inRange repeats the conditions under which UpdateBonus counted a buff into the
				// chosen total, so only weight that is both counted and barred is subtracted. The
				// two must change together.
				bool inRange = forceGoldBonus ? node.rare_type >= 4 : (node.rare_type >= rareCon && (isMini ? node.flag == 1 : (hasBoss || !node.boss_only)));
				if (inRange && IsLeftOut(node, hasBoss, isMini, selectedBuffs)) {
					skipped += node.percent;
				}
			}
			return skipped;
		}

		// A buff that a draw never gives: 11027 once 10005 is picked, a boss-only one on a level without a boss, and on
		// a mini level one not flagged for it.
		private bool IsLeftOut(IDiceBuff node, bool hasBoss, bool isMini, IList<int> selectedBuffs)
		{
			return (selectedBuffs != null && selectedBuffs.Contains(10005) && node.item_id == 11027) || (node.boss_only && !hasBoss) || (isMini && node.flag != 1);
		}

		public void Update(JSONNode data)
		{
		}

		public void UpdateBonus(JSONNode data)
		{
			// Every total is zeroed along with the list, so each call rebuilds the table instead
			// of adding to it.
			bonusBuffList.Clear();
			JSONArray bonusBuffs = data.GetCollection ("content");
			silver_percent = 0;
			gold_percent = 0;
			gold_all_percent = 0;
			silver_all_percent = 0;
			gold_mini_percent = 0;
			silver_mini_percent = 0;
			gold_real_percent = 0;
			foreach(JSONNode buffData in bonusBuffs)
			{
				IDiceBuff buff = new DiceBuff();
				buff.Update (buffData);
				if(!buff.boss_only)
				{
					silver_percent+=buff.percent;
				}
				silver_all_percent+=buff.percent;

				if (buff.flag == 1){
					silver_mini_percent+=buff.percent;
				}

				if(buff.rare_type>=GOLD_RARE)
				{
					if(!buff.boss_only)
					{
						gold_percent+=buff.percent;
					}
					gold_all_percent+=buff.percent;

					if (buff.flag == 1){
						gold_mini_percent+=buff.percent;
					}
				}

				if (buff.rare_type >= 4) {
					gold_real_percent += buff.percent;
				}

				bonusBuffList.Add(buff);
			}
		}
		public class BlessOfGodCornerCharge{
			public long cdRecover;
			public int progress;
		}
	}
}
