/*
 * Advances the total-collect missions of the active control id one at a time in id order,
 * crediting the colors cleared this round from the passive skill objective. Configs at 2000000 or
 * more are passed over. The first config below that is the only one handled, and if it is at
 * 1000000 or more nothing changes.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Pitaya.Services;

namespace TorreDor {

	public class TotalCollectMissionDone : Command {

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public ITotalCollectActivityConfigList totalCollectConfigList { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public RefreshMissionSignal refreshMissionSignal { get; set; }

		[Inject]
		public IPitayaService pitaya { get; set; }

		[Inject]
		public IPassiveSkillDataPerRound passiveSkillData { get; set; }

		public override void Execute() {
			bool done = false;
			TotalCollectMissionData missionData = user.totalCollectMissionData;

			List<TotalCollectItemConfig> configList = totalCollectConfigList.GetConfigByControlId(activityConfig.totalCollectControlId);
			configList.Sort((x, y) => x.id.CompareTo(y.id));
			foreach (TotalCollectItemConfig missionConfig in configList) {
				int currentTimes = missionData.GetMissionData(missionConfig.id);
				if (currentTimes >= 2000000) {
					continue;
				}
				if (currentTimes >= 1000000) {
					break;
				}
				int result = 0;
				var colorId = (ColorId)missionConfig.type;
				// Below 7 the type is one color; otherwise the six colors Color0 to Color0+5 are
				// summed.
				if ((int)colorId < 7) {
					// below 7 means color
					result = passiveSkillData._objective.GetColorCount(colorId);
				} else {
					// 99 means colorful
					for (int i = 0; i <= 5; i++) {
						colorId = ColorId.Color0 + i;
						result += passiveSkillData._objective.GetColorCount(colorId);
					}
				}
				currentTimes += result;

				// Reaching price stores price + 1000000 and pushes a log entry; for example, price
				// 500, a stored 480 and 30 collected give 1000500.
				if (currentTimes >= missionConfig.price) {	// 如果任務完成就發獎勵
					currentTimes = missionConfig.price + 1000000;
					done = true;
					Dictionary<string, string> logParams = new Dictionary<string, string>();
					logParams["type"] = "total_collect_mission";
					logParams["id"] = missionConfig.id.ToString();
					logParams["amount"] = (1).ToString();
					pitaya.pushLog(logParams);
				}
				missionData.SetMissionData(missionConfig.id, currentTimes);
				// Stops after one config, so a config stored between 1000000 and 2000000 halts
				// progress on all later ids.
				break;
			}
			if (done) {
				refreshMissionSignal.Dispatch();
				saveUser.Dispatch(true);
			}
		}
	}
}
