/*
 * Applies a purchase progress report to the user's pay-check mission data, choosing configs by
 * report type. Type 1 uses the single-charge control id and a matching price, type 2 the
 * total-charge control id, and type 3 every cost group listed in CostTotalControlIds. Counts are
 * added or, with replace, overwritten; a completed config stores its goal plus 1000000, is skipped
 * afterward and pushes a log entry. Other types change nothing, and refresh and save run only
 * after a completion.
 */
using strange.extensions.command.impl;
using Pitaya.Services;
using System.Collections.Generic;

namespace TorreDor {

	public class PayCheckMissionDone : Command {
		[Inject]
		public MissionVO VO { get; set; }

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public IPayCheckActivityConfigList payCheckConfigList { get; set; }

		[Inject]
		public IActivityConfig activityConfig { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public RefreshMissionSignal refreshMissionSignal { get; set; }

		[Inject]
		public IPitayaService pitaya { get; set; }

		public override void Execute() {
			bool done = false;
			PayCheckMissionData missionData = user.payCheckMissionData;
			int missionParam;
			int currentTimes;

			switch (VO.mission_type) {
				case 1:
					missionParam = VO.mission_param;
					foreach (PayCheckItemConfig missionConfig in payCheckConfigList.GetItemDataByType(VO.mission_type, activityConfig.chargeSingleControlId)) {
						currentTimes = missionData.GetMissionData(missionConfig.id);
						// Type 1 counts repeat purchases at one price: configs already done or
						// with another price are skipped, and repeat_buy is the goal.
						if (currentTimes >= 1000000 || missionConfig.price != missionParam) {
							continue;
						}
						if (VO.replace) {
							currentTimes = VO.done_times;
						} else {
							currentTimes += VO.done_times;
						}
						if (currentTimes >= missionConfig.repeat_buy) {
							currentTimes = missionConfig.repeat_buy + 1000000;
							done = true;
							Dictionary<string, string> logParams = new Dictionary<string, string>();
							logParams["type"] = "paycheck_mission_1";
							logParams["id"] = missionConfig.id.ToString();
							// Each completion logs an amount of one.
							logParams["amount"] = (1).ToString();
							pitaya.pushLog(logParams);
						}
						missionData.SetMissionData(missionConfig.id, currentTimes);
					}
					break;
				case 2:
					foreach (PayCheckItemConfig missionConfig in payCheckConfigList.GetItemDataByType(VO.mission_type, activityConfig.chargeTotalControlId)) {
						currentTimes = missionData.GetMissionData(missionConfig.id);
						if (currentTimes >= 1000000) {
							continue;
						}
						if (VO.replace) {
							currentTimes = VO.done_times;
						} else {
							currentTimes += VO.done_times;
						}
						// Here price itself is the goal; for example, price 30, a stored 25 and
						// done_times 10 give 35, which is stored as 1000030.
						if (currentTimes >= missionConfig.price) {
							currentTimes = missionConfig.price + 1000000;
							done = true;
							Dictionary<string, string> logParams = new Dictionary<string, string>();
							logParams["type"] = "paycheck_mission_2";
							logParams["id"] = missionConfig.id.ToString();
							logParams["amount"] = (1).ToString();
							pitaya.pushLog(logParams);
						}
						missionData.SetMissionData(missionConfig.id, currentTimes);
					}
					break;
				case 3:
					foreach (KeyValuePair<int, List<PayCheckItemConfig>> kvp in payCheckConfigList.GetItemDataCostType()) {
						// Only cost groups whose key is among the active cost control ids are
						// advanced.
						if (activityConfig.CostTotalControlIds.Contains(kvp.Key)) {
							foreach (PayCheckItemConfig missionConfig in kvp.Value) {
								currentTimes = missionData.GetMissionData(missionConfig.id);
								if (currentTimes >= 1000000) {
									continue;
								}
								if (VO.replace) {
									currentTimes = VO.done_times;
								} else {
									currentTimes += VO.done_times;
								}
								// Same completion rule as type 2, applied to each config in every
								// matching group.
								if (currentTimes >= missionConfig.price) {
									currentTimes = missionConfig.price + 1000000;
									done = true;
									Dictionary<string, string> logParams = new Dictionary<string, string>();
									logParams["type"] = "paycheck_mission_3";
									logParams["id"] = missionConfig.id.ToString();
									logParams["amount"] = (1).ToString();
									pitaya.pushLog(logParams);
								}
								missionData.SetMissionData(missionConfig.id, currentTimes);
							}
						}
					}
					break;
			}

			if (done == true) {
				refreshMissionSignal.Dispatch();
				saveUser.Dispatch(true);
			}
		}

	}
}
