/*
 * Sends a round tracking call. It fills a TrackingCall from user, level, round and character data
 * through the TrackBase helpers and passes it to the tracking service. For round start or end it
 * also pushes a flat string map to the pitaya log. The map is built from the filled call, so the
 * Fill calls must run first.
 */
using System.Collections.Generic;
using Pitaya.Services;
using strange.extensions.context.api;
using UnityEngine;
using strange.extensions.command.impl;
using Alsanor.DeviceInfo;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class Track : TrackBase
	{
		[Inject]
		public TrackingCallId trackingCallId { get; set; }
		[Inject]
		public IPitayaService pitayaService { get; set; }
		[Inject]
		public IActivityConfig activityConfig { get; set; }

		public override void Execute()
		{
			Log.Info("TRACK : CALL ID " + trackingCallId);

			// Each run builds a fresh call, so nothing carries over between events.
			TrackingCall call = new TrackingCall();
			call.id = trackingCallId;

			FillUserData(call);
			FillLevelData(call);
			FillRoundStats(call);
			FillSumikkoData(call);
			#region wooga基础埋点
			trackingService.Track(call);
			#endregion
			#region sumikko埋点
			if (trackingCallId == TrackingCallId.StartOfRound)
			{
				Dictionary<string, string> paramData = new Dictionary<string, string>();
				//必填
				paramData["type"] = "start_of_round";
				paramData["level"] = call.currentLevel.ToString();
				paramData["avatarID"] = call.avatarID.ToString();
				paramData["miniID"] = call.miniID.ToString();
				string miniItemIDKey = "pre_buff_";
				// One key per pre-round item, e.g. IDs [3, 7] give pre_buff_0 = "3" and pre_buff_1
				// = "7".
				for (int i = 0; i < call.preStageItemID.Length; i++)
				{
					paramData[miniItemIDKey + i] = call.preStageItemID[i].ToString();
				}
				
				// Version fields fall back to empty strings when no build config is loaded.
				paramData["version_type"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.buildEnvironment.ToString() : "";
				paramData["version"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.appVersion : "";
                paramData["device_id"] = DeviceId.uniqueIdentifier;
                
				pitayaService.pushLog(paramData);
			}
			else if (trackingCallId == TrackingCallId.EndOfRound)
			{
				Dictionary<string, string> paramData = new Dictionary<string, string>();
				//了解游戏流程
				paramData["type"] = "end_of_round";
				paramData["level"] = call.currentLevel.ToString();
				paramData["win"] = call.result.ToString();
				paramData["score"] = call.score.ToString();
				paramData["stars"] = call.stars.ToString();
				paramData["maxLevel"] = user.levelScores.Count.ToString();
				// Event levels are numbered from EVENT_BASE_LEVEL, so the event level count is
				// offset by it.
				paramData["maxEventLevel"] = (user.eventLevelScores.Count + LevelType.EVENT_BASE_LEVEL).ToString();
				//技能训练营(通关数与用时)
				paramData["maxMoves"] = call.maxMoves.ToString();
				paramData["useMoves"] = call.moves.ToString();
				paramData["comSkillNum"] = call.skill_times.ToString();
				//调整游戏节奏
				paramData["objectiveCollect"] = call.objectiveItemsCollected.ToString();
				paramData["objectiveRequired"] = call.objectiveItemsRequired.ToString();
				paramData["version_type"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.buildEnvironment.ToString() : "";
				paramData["version"] = BuildEnvironmentConfig.current != null ? BuildEnvironmentConfig.current.appVersion : "";
				paramData["is_luckbonus"] = call.isGoldBonus.ToString();
                paramData["device_id"] = DeviceId.uniqueIdentifier;
                //了解玩家对各类buff的使用情况
                paramData["extraMove"] = call.extraMovesBought.ToString();
				paramData["superMove"] = call.superMovesBought.ToString();
				// Seeds a missing climber_continue entry with 0 in the shared round stats so the
				// read below finds the key.
				if (!roundStats.itemsBought.ContainsKey("climber_continue"))
					roundStats.itemsBought["climber_continue"] = 0;
				paramData["buyClimber"] = roundStats.itemsBought["climber_continue"].ToString();
				paramData["buyAnyBuff"] = IsBoughtBuff().ToString();
				// Item collections are sent as JSON text because the log map holds only strings.
				string prestartItems = JSON.Serialize(roundStats.prestartItems);
				paramData["prestartItems"] = prestartItems;
				string stageItems = JSON.Serialize(roundStats.stageItems);
				paramData["stageItems"] = stageItems;
				//看看每次出战使用的装备情况和线索达成情况
				paramData["fight_avatar"] = user.avatarData.currentFightAvatarID.ToString();
				// A won round adds to the streak, so the stored count plus one is sent. A lost
				// round sends the stored count as it is.
				if (activityConfig.serialVectory)
				{
					//战斗前连胜数
					if (call.result == RoundStats.Result.Won)
						paramData["serial_vic"] = (ModelInstance.Instance.uIState.serialVicCount+1).ToString();
					else
						paramData["serial_vic"] = ModelInstance.Instance.uIState.serialVicCount.ToString();
				}
				pitayaService.pushLog(paramData);
			}
			#endregion
		}

		/// <summary>
		/// True when the round had any climber continue, extra moves or extra boost purchase above
		/// zero. Missing keys are seeded with 0 first so the lookups find them.
		/// </summary>
		private bool IsBoughtBuff()
		{
			if (!roundStats.itemsBought.ContainsKey("climber_continue"))
				roundStats.itemsBought["climber_continue"] = 0;
			if (!roundStats.itemsBought.ContainsKey("extra_moves"))
				roundStats.itemsBought["extra_moves"] = 0;
			
			if (roundStats.itemsBought["climber_continue"] <= 0 && roundStats.itemsBought["extra_moves"] <= 0 && roundStats.extraBoostBought <= 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
