/*
 * At round end, checks every puzzle mission type against this round's counters and awards puzzle
 * pictures for configs whose goals are reached. Each check filters configs by level range, avatar,
 * required items and mini character, then adds to or overwrites progress in user mission data. A
 * completed config has its data removed, its picture added, rewards granted and a track signal
 * sent. ShowNewPic then saves and announces the last picture earned, after short delays.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using TorreDor;
using UnityEngine;
using Pitaya.Services;

//--------------------
// 檢查完任務了怎麼做：
// 1. 把任務資料移除
// 2. 把拼圖頁新開推到使用者資料裡
// 3. 發獎勵
//--------------------
namespace TorreDor {

	public class PuzzleMissionDone : Command {
		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public IMissionConfigList missionConfigs { get; set; }
		
		[Inject]
		public IPuzzleMissionConfigList puzzleMissionConfigs { get; set; }
		
		[Inject]
		public IRewardDic rewardDic { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		[Inject]
		public IScore score { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public IBoss boss { get; set; }
		
		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public ICharacterInfoList characterInfoList { get; set; }

		[Inject]
		public TrackPuzzleSignal trackPuzzleSignal { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set;  }

		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }

		/// <summary>
		/// The last picture completed in this run; each completion overwrites it, and 0 means none.
		/// </summary>
		private int newPicId = 0;
		private ILevel currLevel;
		private int currLevelIndex;
		/// <summary>
		/// Item ids for the current fighting avatar; a config's required items must all be among
		/// them.
		/// </summary>
		private List<int> gotIds;
		private int miniChar;
		/// <summary>
		/// Set whenever any config passes the filters, even if its progress did not change.
		/// </summary>
		private bool needSave;

		public override void Execute() {
			needSave = false;
			gotIds = user.avatarData.GetItemIDOfAvatar(user.avatarData.currentFightAvatarID);
			miniChar = characterInfoList.GetCharacterByID(user.avatarData.currentFightAvatarID).miniChar;
			newPicId = 0;
			currLevel = levelList.level;
			currLevelIndex = levelList.currentLevelIndex;

			CheckPuzzleMission(1, false, false);
			CheckPuzzleMission(101, false, true);
			CheckPuzzleMission(2, true, false);
			CheckPuzzleMission(3, false, true);
			// The int overload takes a count directly; a parameter of 0 matches only configs whose
			// goalPara2 is empty or lists 0.
			CheckPuzzleMission(4, 0, objectives.GetTotalSkillCount());
			CheckPuzzleMission(5, 0, score.amountBySkill);
			if (roundStats.result == RoundStats.Result.Lost) {
				// For a lost round, the passive skill data adds the score here, before the score
				// missions are checked.
				passiveSkillDataPerRound.AddScore(score);	// 因為是最後一步，所以要自己加上去
			}
			CheckPuzzleMission(6, 0, score.amount);
			CheckPuzzleMission(7, 0, roundStats.amountCascadesMax);
			if (currLevel.hasBoss) {
				CheckPuzzleMission(8, 0, objectives.GetTypeCount(ItemTypeId.BossHit));
				CheckPuzzleMission(9, 0, BossView.stunnedTimes);
			}
			// Types 10 and 11 pass the one-based level number as the parameter, so goalPara2 can
			// name specific levels; type 11 counts one per win.
			CheckPuzzleMission(10, currLevelIndex + 1, roundStats.score);
			if (roundStats.result == RoundStats.Result.Won) {
				CheckPuzzleMission(11, currLevelIndex + 1, 1);
			}
			CheckPuzzleMission(100, false, false);

			ShowNewPic(newPicId);
		}

		// 解密：one_move 表示是否檢查最多的一回合是消多少顆（skill 型的任務不用檢查這個）
		//		 plus 表示是否把每個顏色或消除的總和加起來（skill 型的的任務才可以不用檢查這個）
		private void CheckPuzzleMission(int mission_type, bool one_move, bool plus) {
			var missionConfigList = puzzleMissionConfigs.GetPuzzleMissionListByType(mission_type);
			MissionData missionData = user.missionData;
			int currentTimes = 0;
			int onceTimes = 0;
			foreach (IPuzzleMissionConfig missionConfig in missionConfigList) {
				// Accepts zero-based indices from minLevel - 1 to maxLevel - 1; for example,
				// minLevel 3 and maxLevel 5 allow indices 2 to 4.
				if ( (currLevelIndex < missionConfig.minLevel - 1) || (currLevelIndex >= missionConfig.maxLevel) ) {
					continue;
				}
				if ( (missionConfig.avatarOnly != 0) && ( (user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT) != missionConfig.avatarOnly) ) {
					continue;
				}
				// The bool overload needs goalPara2 entries to know what to count, so configs
				// without any are skipped.
				if (missionConfig.goalPara2.Count == 0) {
					continue;
				}
				if (user.IsGetPuzzlePic(missionConfig.picId)) {
					continue;
				}
				if (CheckItemsIsOK(missionConfig.items) == false) {
					continue;
				}
				if (CheckMiniIsOK(missionConfig.mini) == false) {
					continue;
				}

				currentTimes = missionData.GetMissionData(missionConfig.id);
				onceTimes = 0;
				int typeOrColorTimes = 0;
				// Each entry below 1000 is an item type, and from 1000 up a color offset by 1000.
				// one_move reads the GetOMC counters instead of the round totals. plus sums the
				// entries; otherwise the largest entry counts.
				foreach (int goalPara2 in missionConfig.goalPara2) {
					if (goalPara2 < 1000) {
						// 1~999 means type
						if (one_move) {
							typeOrColorTimes = objectives.GetOMCTypeCount((ItemTypeId)goalPara2);
						} else {
							typeOrColorTimes = objectives.GetTypeCount((ItemTypeId)goalPara2);
						}
					} else {
						// 1000~1999 means color
						if (one_move) {
							typeOrColorTimes = objectives.GetOMCColorCount((ColorId)(goalPara2 - 1000));
						} else {
							typeOrColorTimes = objectives.GetColorCount((ColorId)(goalPara2 - 1000));
						}
					}
					if (plus) {
						onceTimes += typeOrColorTimes;
					} else {
						onceTimes = Mathf.Max(onceTimes, typeOrColorTimes);
					}
				}
				// countType 1 replaces stored progress with this round's value; any other value
				// accumulates.
				if (missionConfig.countType == 1) {
					currentTimes = onceTimes;
				} else {
					currentTimes += onceTimes;
				}
				if (currentTimes >= missionConfig.goalPara1) {
					missionData.RemoveMissionData(missionConfig.id);
					user.AddPuzzlePic(missionConfig.picId);
					// Ids below 2000 also go to AddPuzzlePicMain.
					if (missionConfig.id < 2000) {
						user.AddPuzzlePicMain(missionConfig.picId);
					}
					AddPuzzleReward(missionConfig.picId, missionConfig.totalPic);
					newPicId = missionConfig.picId;
					trackPuzzleSignal.Dispatch(new TrackPuzzle.TrackPuzzleData{ picId = missionConfig.picId });
				} else {
					missionData.SetMissionData(missionConfig.id, currentTimes);
				}
				needSave = true;
			}
		}

		private void CheckPuzzleMission(int mission_type, int mission_param, int done_times) {
			var missionConfigList = puzzleMissionConfigs.GetPuzzleMissionListByType(mission_type);
			MissionData missionData = user.missionData;
			foreach (IPuzzleMissionConfig missionConfig in missionConfigList) {
				if ( (currLevelIndex < missionConfig.minLevel - 1) || (currLevelIndex >= missionConfig.maxLevel) ) {
					continue;
				}
				if ( (missionConfig.avatarOnly != 0) && ( (user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT) != missionConfig.avatarOnly) ) {
					continue;
				}
				// A non-empty goalPara2 must contain mission_param; an empty one accepts any
				// parameter.
				if ( (missionConfig.goalPara2.Count > 0) && ( !missionConfig.goalPara2.Contains(mission_param) ) ) {
					continue;
				}
				if (user.IsGetPuzzlePic(missionConfig.picId)) {
					continue;
				}
				if (CheckItemsIsOK(missionConfig.items) == false) {
					continue;
				}
				if (CheckMiniIsOK(missionConfig.mini) == false) {
					continue;
				}

				int currentTimes = missionData.GetMissionData(missionConfig.id);
				if (missionConfig.countType == 1) {
					currentTimes = done_times;
				} else {
					currentTimes += done_times;
				}
				if (currentTimes >= missionConfig.goalPara1) {
					missionData.RemoveMissionData(missionConfig.id);
					user.AddPuzzlePic(missionConfig.picId);
					if (missionConfig.id < 2000) {
						user.AddPuzzlePicMain(missionConfig.picId);
					}
					AddPuzzleReward(missionConfig.picId, missionConfig.totalPic);
					newPicId = missionConfig.picId;
					trackPuzzleSignal.Dispatch(new TrackPuzzle.TrackPuzzleData{ picId = missionConfig.picId });
				} else {
					missionData.SetMissionData(missionConfig.id, currentTimes);
				}
				needSave = true;
			}
		}

		/// <summary>
		/// True when no items are required or every required id is in gotIds.
		/// </summary>
		private bool CheckItemsIsOK(List<int> items) {
			int itemsCount = items.Count;
			if (itemsCount == 0) {
				return true;
			}
			for (int i = 0; i < itemsCount; i++) {
				if (gotIds.Contains(items[i]) == false) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An empty list passes. Otherwise the current mini character must be listed and
		/// isMapMiniGot must confirm it; any other mini character fails.
		/// </summary>
		private bool CheckMiniIsOK(List<int> mini_ls) {
			int miniCount = mini_ls.Count;
			if (miniCount == 0) {
				return true;
			}
			for (int i = 0; i < miniCount; i++) {
				if (miniChar == mini_ls[i]) {
					return user.miniLevelData.isMapMiniGot(miniChar);
				}
			}
			return false;
		}

		// 只發兩套獎勵就好了
		// 收集滿一頁拼圖發書本獎勵
		// 收集滿一本拼圖發大獎
		private void AddPuzzleReward(int picId, int totalPic) {
			// Awards 2000 + page when the new picture's page (picId / 10) holds exactly 4
			// pictures. It then awards 1000 + book (picId / 100) once the book total reaches
			// totalPic, and books above 50 get no book award. For example, picId 1234 is page 123
			// and book 12.
			int page = picId / 10;
			// 滿一頁，發獎
			if (user.TotalPuzzlePicOfPage(page) == 4) {
				user.AddPuzzleAward(2000 + page);
				int book = picId / 100;
				if (book > 50) {
					return;
				}
				if (user.TotalPuzzlePicOfBook(book, 5) >= totalPic) {
					user.AddPuzzleAward(1000 + book);
				}
			}
		}

		private void ShowNewPic(int newPicId) {
			if (needSave) {
				// Retain keeps the command alive for the delayed callbacks. The save callback
				// releases only when no picture callback was queued; otherwise the callback queued
				// with 1f releases.
				Retain();
				Loom.QueueOnMainThread(() => {
					saveUser.Dispatch(true);
					if (newPicId <= 0) Release();
				}, 0.8f);	// 要跟ProcessCommand那邊一樣才能把資訊全部傳出去
			}
			if (newPicId <= 0) {
				return;
			}
			user.newPicId = newPicId;	// 為了大相簿要顯示新拼圖
			user.SavePlayerPrefs();
			Retain();
			Loom.QueueOnMainThread(() => {
				bool sc = CheckSerialVicTime();
				if (!VictoryMediator.HaveCornerAnim) {
					// Shows the new puzzle when no corner animation plays and either serial
					// victory is off, or the serial victory count is neither 4 nor 6 and its
					// period has not ended.
					if (!activityConfig.serialVectory || ModelInstance.Instance.uIState.serialVicCount != 4 && ModelInstance.Instance.uIState.serialVicCount != 6 && sc != false) {
						managedViewEvent.Dispatch("!ShowNewPuzzle");
					}
				}
				Release();
			}, 1f);	// 顯示第一步驗證要晚一點
		}

		private bool CheckSerialVicTime()
		{
			bool isok = true;
			// False once the current time is past the end date of the active serial victory
			// config.
			if ((pitaya.nowDate) > serialVictoryPiciConfigList.CurrentConfig(activity.serialVectoryControlId).end_date)
			{
				isok = false;
			}
			return isok;
		}
	}
}
