/*
 * Credits the items and colors cleared this round, read from the objectives counters, to the
 * missions listed under type 5. Progress is written to user mission data per config, and a
 * completed config stores goalPara1 + 1000 and is skipped afterward. Only completing a type 1
 * config checks the all-daily entry and dispatches a save.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Pitaya;

namespace TorreDor {

	public class MissionStageClean : Command {
		[Inject]
		public IUser user { get; set; }
		
		[Inject]
		public IMissionConfigList missionConfigs { get; set; }
		
		[Inject]
		public IRewardDic rewardDic { get; set; }

		[Inject]
		public IObjectives objectives { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }
		
		
		public override void Execute() {
			bool hadDate = false;
			bool done = false;
			MissionData missionData = user.missionData;

			List<IMissionConfig> missionList = missionConfigs.GetMissionListByType(5);
			
			int cleanResult = 0;
			foreach (IMissionConfig missionConfig in missionList) {
				if ( (missionConfig.missionType == 1) && (hadDate == false) ) {
					hadDate = true;
					missionData.CheckIsNewDay(missionConfigs);
				}
				
				if (missionConfig.missionType != 1 || missionConfig.dayOfWeek == missionConfigs.dayOfWeek) {
					// 任務是否達成，是直接更改數據裡面的值（如果達成就把值改為大於1000的數，表示已經達成）
					int currentTimes = missionData.GetMissionData(missionConfig.id);
					if (currentTimes >= 1000) {
						continue;
					}

					cleanResult = 0;

					// A goalPara2 below 1000 is an item type; from 1000 up it is a color offset by
					// 1000, so 1003 reads ColorId 3. An offset of 7 or more sums the six colors
					// Color0 to Color0+5.
					if (missionConfig.goalPara2 < 1000) {
						cleanResult = objectives.GetTypeCount((ItemTypeId)missionConfig.goalPara2);
					}
					else {
						ColorId colorId = (ColorId)(missionConfig.goalPara2 - 1000);
						
						if ( (int)colorId < 7 ) {
							// below 7 means color
							cleanResult = objectives.GetColorCount(colorId);
						}
						else {
							// 99 means colorful
							for (int i = 0; i <= 5; i++) {
								colorId = ColorId.Color0 + i;
								cleanResult += objectives.GetColorCount(colorId);
							}
						}
					}

					// Configs with nothing cleared are left untouched.
					if (cleanResult <= 0) {
						continue;
					}
					done = false;
					currentTimes += cleanResult;

					if (currentTimes >= missionConfig.goalPara1) {
						currentTimes = missionConfig.goalPara1 + 1000;
						done = true;
					}
					missionData.SetMissionData(missionConfig.id, currentTimes);
					
					if (done && missionConfig.missionType == 1) {
						CheckAllDailyMission();
						saveUser.Dispatch(false);
					}
				}
			}
		}
		
		/// <summary>
		/// Same rule as in MissionDone: the all-done entry becomes 1001 once every daily config
		/// except type 2 is done.
		/// </summary>
		private void CheckAllDailyMission() {
			MissionData missionData = user.missionData;
			if (missionData.GetMissionData(missionConfigs.missionAllDoneId) >= 1000) {
				return;
			}
			foreach (var missionConfig in missionConfigs.DailyMissionConfigs) {
				if ((missionConfig.missionType != 2) && (missionData.GetMissionData(missionConfig.id) < 1000)) {
					return;
				}
			}
			missionData.SetMissionData(missionConfigs.missionAllDoneId, 1001);
		}
	}
}
