/*
 * Rolls a lucky bonus. It first checks whether the current level's bless-of-god corner charge is
 * ready, then asks diceBuffDic for a random buff, given the gold flag, boss presence, mini-level
 * type, already selected buffs and that trigger. It builds a level item from the chosen buff,
 * stamps its rarity and dispatches it through LuckyBonusResultSignal before logging. The charge
 * check changes the user's per-level blessOfGodCornerProgress entry, so each roll also advances
 * that cooldown state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using Pitaya;
using Pitaya.Services;
using Alsanor.Services;

namespace TorreDor
{
    public class GetLuckyBonus : Command
    {

		[Inject]
		public bool isGoldBonus { get; set; }

		[Inject]
		public IList<int> selectedBuffs { get; set; }

		[Inject]
		public IBuffDic buffdic { get; set; }

        [Inject]
		public IDiceBuffDic diceBuffDic { get; set; }

		[Inject]
		public LuckyBonusResultSignal bonusResult { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }
		
		[Inject]
		public IPitayaService @pitaya { get; set; }

		[Inject]
		public ICustomLevelDic customLevels {get;set;}

		public override void Execute()
        {
			var triggerBlessOfGod = CheckTriggerBlessOfGodCornerBonus();

			var diceBuff = diceBuffDic.GetRandomBonusBuff(isGoldBonus, levelList.level.hasBoss, LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini, selectedBuffs, triggerBlessOfGod);

			var itemBuff = buffdic.getBuffById(diceBuff.item_id); 

			Custem_Level_Item bonus = GetDiceItem(diceBuff.item_id);
			bonus.rare = diceBuff.rare_type;
            bonusResult.Dispatch(bonus);

			if(triggerBlessOfGod)
				TorreDor.Log.Info($"God of corner: trigger... rare_type={diceBuff.rare_type} item_id={diceBuff.item_id}");


			// The lucky_bonus log is pushed only for gold bonuses; the get_lucky_bonus log below
			// is pushed for every roll.
			if (isGoldBonus)
			{
				Dictionary<string, string> log = new Dictionary<string, string>();
				log ["type"] = "lucky_bonus";
				log ["amount"] = 1.ToString ();
				pitaya.pushLog (log);
			}

			Dictionary<string, string> log1 = new Dictionary<string, string> ();
			log1 ["type"] = "get_lucky_bonus";
			log1 ["amount"] = 1.ToString ();
			log1 ["level_id"] = ModelInstance.Instance.levelListService.currentLevelIndex.ToString ();
			log1 ["bouns_id"] = diceBuff.item_id.ToString();
			log1 ["bouns_type"] = diceBuff.rare_type.ToString ();
			pitaya.pushLog (log1);
        }
		private Custem_Level_Item GetDiceItem(int item_id)
		{
			// Ids of zero or below produce no item.
			if (item_id <= 0)
				return null;
			Custem_Level_Item item = new Custem_Level_Item();

            var buff = buffdic.getBuffById(item_id);
            item.item_id = buff.id;
            item.item_desc = ModelInstance.Instance.localizationService.GetText(buff.buff_desc);
            // Each bonus item counts as one unit; its name and description are localized from the
            // buff's text keys.
            item.num = 1;
            item.item_name = ModelInstance.Instance.localizationService.GetText(buff.buff_name);
			item.item_icon = buff.icon;
			item.tracking_name = buff.tracking_name;

			return item;
		}

		private bool CheckTriggerBlessOfGodCornerBonus()
		{
			var levelId = ModelInstance.Instance.levelListService.currentLevelIndex;
			var infos = ModelInstance.Instance.user.blessOfGodCornerProgress;
			var level = customLevels.GetItemByLevel(levelId);
			// Levels not marked isBlessOfGodCorner never trigger and get no progress entry.
			if(!level.isBlessOfGodCorner)
				return false;

			//default
			if (!infos.ContainsKey(levelId))
			{
				// The first visit only creates an empty charge for the level and never triggers.
				infos.Add(levelId, new DiceBuffDic.BlessOfGodCornerCharge());
				return false;
			}

			var charge = infos[levelId];
			//cd calc
			if(charge.cdRecover > 0)
			{
				// cdRecover holds a DateTime.ToBinary value, with 0 meaning no cooldown. With
				// blessOfGodCornerTime 60 and 45 minutes passed, 15 is logged and the cooldown
				// stays.
				var cdRecoveryDate = DateTime.FromBinary(charge.cdRecover);
				var passTimespan = ModelInstance.Instance.pitayaService.serverDate - cdRecoveryDate;
				var passMinutes = (int)passTimespan.TotalMinutes;
				TorreDor.Log.Info($"God of corner: count down(minutes)={level.blessOfGodCornerTime - passMinutes}");
				if(passMinutes >= level.blessOfGodCornerTime)
				{
					charge.cdRecover = 0;
				}
			}

			//completed
			if(charge.progress >= level.triggerBlessOfGodCornerTimes)
			{
				// On trigger, the cooldown starts at the current server date and progress resets,
				// so the next trigger needs progress to reach triggerBlessOfGodCornerTimes again.
				charge.cdRecover = ModelInstance.Instance.pitayaService.serverDate.ToBinary();
				charge.progress = 0;
				Debug.Log($"God of corner: completed charge...level id={levelId}");
				return true;
			}
			return false;
		}
	}
}
