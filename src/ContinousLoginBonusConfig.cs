/*
 * Builds a map from login day to reward from the JSON "content" list. Each Update call replaces
 * the whole map.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;

public class ContinousLoginBonusConfig : IContinousLoginBonusConfig,IUpdateable {
	public Dictionary<int,ContinousLoginBonusRewardInfo> continousLoginBonusRewardInfos { get;set; }
	public class ContinousLoginBonusRewardInfo {
		public int day;
		public string mid;
	}
	public void Update (JSONNode data) {
		continousLoginBonusRewardInfos = new Dictionary<int, ContinousLoginBonusRewardInfo>();
		foreach(var node in data.GetCollection("content")){
			ContinousLoginBonusRewardInfo info = new ContinousLoginBonusRewardInfo();
			info.day = node.GetInt("day");
			info.mid = node.GetString("mid");
			// If two entries share the same day, Dictionary.Add throws, and the map is left
			// holding only the entries added before that one.
			continousLoginBonusRewardInfos.Add(info.day,info);
		}
	}
}
