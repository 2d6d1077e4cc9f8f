/*
 * Sends a hard-currency transaction tracking call with user and round data; level data is not
 * filled for this call. For extra_moves or climber_continue purchases, it may first push a
 * buy_extra_move entry to the pitaya log.
 */
using System.Collections.Generic;
using Pitaya.Services;
using UnityEngine;
using Alsanor.DeviceInfo;
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor
{
	public class TrackCurrencyTransaction : TrackBase
	{
		public class TransactionData
		{
			public string type { get; set; }

			public int amountSpent { get; set; }

			public int amountBought { get; set; }

			public int amountBeforeBuying { get; set; }

			public string item { get; set; }
		}

		[Inject]
		public TransactionData transactionData { get; set; }
		
		[Inject]
		public IPitayaService pitayaService { get; set; }
		
		[Inject]
		public ILevelList levelList { get; set; }

		public override void Execute()
		{
			TrackingCall call = new TrackingCall();
			call.id = TrackingCallId.HardCurrencyTransaction;
			call.transactionData = transactionData;

			FillUserData(call);
			FillRoundStats(call);

			#region sumikko埋点
			//Xmove和RMove埋点
			if (transactionData.item == "extra_moves" || transactionData.item == "climber_continue")
			{
				// Per-level data is looked up by the current level's name. The log is pushed only
				// while buyExtraMoveTimes is 0 or less. The counter is incremented first, so the
				// first push reports buy_times 1 and later purchases on the same level data push
				// nothing.
				TrackingServiceData.LevelData levelData = trackingService.GetCurrentLevelDataByLevelId(levelList.level.name);
				//玩户失败付费才埋点
				if (levelData!=null&&levelData.buyExtraMoveTimes <= 0)
				{
					levelData.buyExtraMoveTimes++;
				
					Dictionary<string,string> paramData = new Dictionary<string, string>();
					paramData["type"] = "buy_extra_move";
					paramData["level"] = levelList.level.levelNum.ToString();
					paramData["defeat_times"] = levelData.defeatBeforeBuy.ToString();
					paramData["buy_times"] = levelData.buyExtraMoveTimes.ToString();
					paramData["version_type"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.buildEnvironment.ToString() : "";
					paramData["version"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.appVersion : "";
					paramData["device_id"] = DeviceId.uniqueIdentifier;
                   
					pitayaService.pushLog(paramData);
				}
			}
			#endregion
			
			trackingService.Track(call);
		}
	}
}
