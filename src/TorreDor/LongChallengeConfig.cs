/*
 * Loads long challenge settings keyed by the string activityID + "_" + longchallengeID, so
 * activity 3 with challenge 7 gives "3_7". Update parses each record's level list, reward mail ids
 * and star threshold, and also records the lowest and highest level id. GetChallengeInfo builds
 * the same key and logs an error, returning null, when it is missing.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class LongChallengeConfig : ILongChallengeConfig, IUpdateable
	{
		Dictionary<string, LongChallengeInfo> _longchallengeInfos = new Dictionary<string, LongChallengeInfo>();

		public LongChallengeInfo GetChallengeInfo(int activityID, int longchallengeID)
		{
			LongChallengeInfo info = null;
			string conditionID = GetConditionKey(activityID, longchallengeID);
			if (!_longchallengeInfos.ContainsKey(conditionID))
			{
				UnityEngine.Debug.LogError("LongChallengeConfig GetChallengeInfo error: not found data by activity id=" + conditionID);
				return info;
			}
			info = _longchallengeInfos[conditionID];
			return info;
		}

		static string GetConditionKey(int activityID, int longchallengeID)
		{
			return activityID + "_" + longchallengeID;
		}


		public void Update(JSONNode data)
		{
			_longchallengeInfos.Clear();
			var contentNodes = data.GetCollection("content") as JSONArray;
			foreach (var challengeNode in contentNodes)
			{
				var info = new LongChallengeInfo();
				info.activityID = challengeNode.GetInt("activity_id");
				info.longchallengeID = challengeNode.GetInt("longchallenges_id");
				// The "|"-separated level string becomes an int array, so "1001|1003|1002" yields
				// [1001,1003,1002].
				info.levels = ExtensionString.Split(challengeNode.GetString("levels"), "|").ToArrayConvert<string, int>();
				info.unlockNeedStars = challengeNode.GetInt("stars");
                info.reawrdMailIDs = ExtensionString.Split(challengeNode.GetString("reward_mails_id"), ",");
                info.popupPictureFileName = challengeNode.GetString("popup_picture");

				// With the example levels, min becomes 1001 and max 1003. With no levels, min
				// stays int.MaxValue and max stays int.MinValue.
				if (!info.levels.IsNullOrEmpty())
				{
					for (int i = 0; i < info.levels.Length; i++)
					{
						if (info.maxLevelID < info.levels[i])
						{
							info.maxLevelID = info.levels[i];
						}
						if (info.minLevelID > info.levels[i])
						{
							info.minLevelID = info.levels[i];
						}
					}
				}
				string conditionID = GetConditionKey(info.activityID, info.longchallengeID);
				// Dictionary.Add throws ArgumentException when two records share activity and
				// challenge ids.
				_longchallengeInfos.Add(conditionID, info);
			}
		}
        
		public class LongChallengeInfo
		{
            /// <summary>
            /// Rebuilt from the two ids on every read, so it always matches the key used by the
            /// dictionary.
            /// </summary>
            public string conditionID
            {
                get
                {
                    return GetConditionKey(this.activityID, this.longchallengeID);
                }
            }

            public int activityID;
			public int longchallengeID;

			public int[] levels = new int[0];

			public int minLevelID = int.MaxValue;

			public int maxLevelID = int.MinValue;

			public int unlockNeedStars;//达到指定的数量才算活动激活，达到激活的条件后就可以提前开始进入关卡游玩，然后需要弹长轮廓活动界面说明或者激活的确认提示

            public string[] reawrdMailIDs = new string[0];//领取奖励的邮件id

			public string popupPictureFileName = string.Empty;//长轮廓钥匙弹窗对应的图片文件名字
		}
	}
}
