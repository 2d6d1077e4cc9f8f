/*
 * Applies one progress report to every mission config of the report's type, adding to or replacing
 * the counts in the user's mission data. Reaching goalPara1 stores goalPara1 + 1000, which later
 * reports skip. Only a completion triggers refresh and save.
 */
using strange.extensions.command.impl;
using Pitaya;

namespace TorreDor {

	public class MissionDone : Command {
		[Inject]
		public MissionVO VO { get; set; }

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public IMissionConfigList missionConfigs { get; set; }

		[Inject]
		public IRewardDic rewardDic { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public RefreshMissionSignal refreshMissionSignal { get; set; }

		public override void Execute() {
			bool hadDate = false;
			bool done = false;
			bool needSave = false;
			MissionData missionData = user.missionData;
			foreach (IMissionConfig missionConfig in missionConfigs.GetMissionListByType(VO.mission_type)) {
				// The new-day check runs once, before the first type 1 config, and type 1 configs
				// count only on their own day of week.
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
					// A positive goalPara2 restricts the config to reports with exactly that
					// parameter.
					if (missionConfig.goalPara2 > 0 && VO.mission_param != missionConfig.goalPara2) {
						continue;
					}
					done = false;
					if (VO.replace) {
						currentTimes = VO.done_times;
					} else {
						currentTimes += VO.done_times;
					}
					if (currentTimes >= missionConfig.goalPara1) {
						// For example, with goalPara1 5, a stored 4 and done_times 1, the total of
						// 5 reaches the goal and 1005 is stored.
						currentTimes = missionConfig.goalPara1 + 1000;
						done = true;
						needSave = true;
					}
					missionData.SetMissionData(missionConfig.id, currentTimes);

					if (done && missionConfig.missionType == 1) {
						CheckAllDailyMission();
					}
				}
			}
			if (needSave) {
				refreshMissionSignal.Dispatch();
				saveUser.Dispatch(true);
			}
		}

		private void CheckAllDailyMission() {
			MissionData missionData = user.missionData;
			// Sets the all-done entry to 1001 only when it is not already done and every daily
			// config except type 2 is done.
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
