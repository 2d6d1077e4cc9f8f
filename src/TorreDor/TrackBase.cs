/*
 * Base for the tracking commands. It holds the injected models the trackers read and the Fill
 * helpers that copy user, level, round and character data onto a TrackingCall. Subclasses create
 * the call, set its id and event data, run the helpers they need and then send it. Each helper
 * catches its own exceptions and only logs them. A failure leaves the rest of that helper's fields
 * unset, but the call is still sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Alsanor.DeviceInfo;
using Alsanor.ThreadSafe;

using strange.extensions.command.impl;

using Pitaya.Services;

namespace TorreDor
{
	public class TrackBase : Command
	{
		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public ITrackingService trackingService { get; set; }

		[Inject]
		public GatherAppTrackingDataSignal gatherAppTrackingData { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

		[Inject]
		public IMissionConfigList missionConfigs { get; set; }
		
		[Inject]
		public ICharacterInfoList avatarDic { get; set; }

		[Inject]
		public ICustomLevelDic customLevels { get; set; }
		
		[Inject]
		public IUIState uiState { get; set; }

		/// <summary>
		/// Hands the call's appTracking object to the gather signal; this helper sets no fields
		/// itself.
		/// </summary>
		protected void FillUserData(TrackingCall trackingCall)
		{
			try
			{
				gatherAppTrackingData.Dispatch(trackingCall.appTracking);
			}
			catch (Exception)
			{
				Debug.LogError(" TrackBase  FillUserData error");
			}
		}

		protected void FillLevelData(TrackingCall trackingCall)
		{
			try
			{
				// The level number is one-based, so index 0 is level 1. It is set before the range
				// check, so an out-of-range index still reports a number, e.g. index 120 with 100
				// levels gives "OutOfRange121".
				trackingCall.currentLevel = levelList.currentLevelIndex + 1;

				IList<ILevel> levels = levelList.levels;

				if (levelList.currentLevelIndex < (levels.Count) && levelList.currentLevelIndex >= 0)
				{
					ILevel level = levelList.level;

					trackingCall.currentLevelName = level.name;
					trackingCall.maxMoves = level.maxMoves;

					// currentLevel - 1 turns the number back into the zero-based index for the
					// custom level lookup.
					ICustomLevel customLevel = customLevels.GetItemByLevel(trackingCall.currentLevel - 1);
					trackingCall.level_objective = customLevel.level_target;
				}
				else
				{
					trackingCall.currentLevelName = "OutOfRange" + trackingCall.currentLevel;
				}
			}
			catch (Exception)
			{
				Debug.LogError(" TrackBase  FillLevelData error");
			}
		}


		/// <summary>
		/// Copies meta-game state: stars summed over all levels, currencies, collection counts,
		/// finished mission counts, the current level's companion type, and bonus and avatar data.
		/// A missing bonus item gives lucky_bonus 0.
		/// </summary>
		protected void FillSumikkoData(TrackingCall trackingCall)
		{
			try
			{
				trackingCall.preStageItemID = passiveSkillDataPerRound.passiveSkillID.ToArray();
				trackingCall.allStars = GetStarsOfLevelRange();
				trackingCall.allDiamonds = user.currency;
				trackingCall.allCoins = user.coin;
				trackingCall.allAvatarItemNum = user.gachaData.GetAllItemNum();
				trackingCall.allMiniNum = user.miniLevelData.GetAllMini().Count;
				trackingCall.allMiniID = user.miniLevelData.GetAllMini().ToArray();
				trackingCall.dailyMissionNum = user.missionData.GetDoneMissionNum(missionConfigs.DailyMissionConfigs);//做完任务的数量,实例化IMissionConfigList对象,经过绑定传入List
				trackingCall.normalMissionNum = user.missionData.GetDoneMissionNum(missionConfigs.MissionConfigs);//做完任务的数量
				ILevel level = levelList.level;
				trackingCall.companionSkill = (int)level.companionType;
				trackingCall.lucky_bonus = passiveSkillDataPerRound.bonusItem != null ? passiveSkillDataPerRound.bonusItem.item_id : 0;
				trackingCall.isGoldBonus = passiveSkillDataPerRound.isGoldBonus;
				trackingCall.avatarID = user.avatarData.currentFightAvatarID;
				//item_id可以对应到装备name,rare属性,gear_type属性
				trackingCall.itemIDofAvatar = user.avatarData.GetItemIDOfAvatar(trackingCall.avatarID).ToArray();
				trackingCall.skill_times = roundStats.companionUsed;
				trackingCall.miniID = user.miniLevelData.GetMiniIDByAvatar(avatarDic.GetCharacterByID(trackingCall.avatarID));
				trackingCall.saveVer = user.saveVer;
				trackingCall.frinedCount = uiState.rankState.rankFriendsNum;
				trackingCall.inviteFriendCount = uiState.rankState.inviteFriendsNum;
			}
			catch (Exception)
			{
				Debug.LogError(" TrackBase FillSumikkoData error");
			}
		}

		/// <summary>
		/// Sums every entry of user.levelStars, e.g. [3, 2, 1] gives 6; an empty list gives 0.
		/// </summary>
		private int GetStarsOfLevelRange()
		{
			List<int> levelStars = user.levelStars;
			int total = 0;
			for (int index = 0; index < levelStars.Count; ++index)
			{
				total += levelStars[index];
			}
			return total;
		}

		protected void FillRoundStats(TrackingCall trackingCall)
		{
			try
			{
				trackingCall.moves = roundStats.moves;
				trackingCall.score = roundStats.score;
				trackingCall.stars = roundStats.stars;

				trackingCall.extraMovesBought = roundStats.extraMovesBought;
				trackingCall.superMovesBought = roundStats.superReviveCount;
				trackingCall.itemsBought = roundStats.itemsBought;
				trackingCall.boostsUsed = roundStats.boostsUsed;
				trackingCall.purchasedBoostsUsed = roundStats.purchasedBoostsUsed;

				trackingCall.result = roundStats.result;

				trackingCall.objectiveItemsRequired = roundStats.objectiveItemsRequired;
				// Collected items are capped at the requirement, e.g. 12 collected of 10 required
				// is sent as 10.
				trackingCall.objectiveItemsCollected = Math.Min(roundStats.objectiveItemsCollected, roundStats.objectiveItemsRequired);

				trackingCall.singleMovesCreated = roundStats.singleMovesCreated;
				trackingCall.doubleMovesCreated = roundStats.doubleMovesCreated;
				trackingCall.bulletsCreated = roundStats.bulletsCreated;
				trackingCall.bombsCreated = roundStats.bombsCreated;
				trackingCall.rainbowsCreated = roundStats.rainbowsCreated;
				trackingCall.supersMerged = roundStats.supersMerged;

				trackingCall.companionUsed = roundStats.companionUsed;
				trackingCall.prechargeFriends = roundStats.companionPrechargeHelpersAmount;
				// Negative counts are sent as 0.
				trackingCall.movesCompanionCharged = roundStats.movesCompanionCharged > 0 ? roundStats.movesCompanionCharged : 0;

				// The average is computed only for a non-empty history, which avoids dividing by
				// zero; otherwise the field keeps its default.
				if (roundStats.movesCompanionChargedHistory.Count > 0)
				{
					trackingCall.averageAmountMovesBeforeCompanion =
						roundStats.movesCompanionChargedHistory.Sum() / roundStats.movesCompanionChargedHistory.Count;
				}

				// Same guard for the charge ratio. A total of 250 and a requirement of 100 give 2
				// with integer division.
				if (roundStats.companionRequiredCharge > 0)
				{
					trackingCall.possibleAmountCompanionCharges =
						roundStats.companionTotalCharge / roundStats.companionRequiredCharge;
				}

				trackingCall.cascadesStats = new TrackingCall.Stats(roundStats.cascadesHistory);
				trackingCall.possibleMovesStats = new TrackingCall.Stats(roundStats.possibleMovesHistory);

				Custem_Level_Item bonusItem = passiveSkillDataPerRound.bonusItem;
				// Without a bonus item, the name is empty and the rarity is 0.
				trackingCall.bonus_name = bonusItem == null ? "" : bonusItem.tracking_name;
				trackingCall.bonus_rarity = bonusItem == null ? 0 : bonusItem.rare;
			}
			catch (Exception)
			{
				Debug.LogError(" TrackBase FillRoundStats error");
			}
		}
	}
}
