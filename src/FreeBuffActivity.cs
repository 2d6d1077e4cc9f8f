/*
 * Keeps a static list of free-boost rules parsed from a server activity string. Each rule is six
 * comma-separated fields. IsFreeBuff checks an item against these rules using the current avatar,
 * the level number and the server time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

public class FreeBuffActivity {
	private static List<FreeBuffConfig> _freeBuffConfigs = new List<FreeBuffConfig>();

	public static void UpdateFromServer(IActivity activity) {
		//1, StartTime,OverTime,ItemId,AvatarId,LevelMix,LevelMax,... 
		if (ActivityId.FreeBuff != activity.type) {
			return;
		}
		// Example: 12 fields give two configs. 13 fields fail the length check, and the configs
		// already held stay unchanged.
		int argNum = 6;
		string[] tempArr = activity.arg.Split(',');
		if (tempArr.Length % argNum != 0) {
			Debug.LogError("FreeBuffActivity UpdateFromServer error: args format length error, length=" + tempArr.Length + "arg=" + activity.arg);
			return;
		}

		_freeBuffConfigs.Clear();
		int configNum = tempArr.Length / argNum;
		for (int i = 0; i < configNum; i++) {
			FreeBuffConfig config = new FreeBuffConfig();
			try {
				// DateTime.Parse uses the current culture's format. If any field fails to parse,
				// the loop stops, and the configs added before that point are kept.
				config.startTime = DateTime.Parse(tempArr[i * argNum]);
				config.overTime = DateTime.Parse(tempArr[i * argNum + 1]);
				config.itemID = Int32.Parse(tempArr[i * argNum + 2]);
				//海盗数据是5位数表示的，avatarID是7位数表示的，海盗id是1000~1600,hege4上后端配置还用的5位数，
				//avatarID转换成5位数
				config.itemAvatar = Int32.Parse(tempArr[i * argNum + 3]) / 1000;
				config.itemLevelMin = Int32.Parse(tempArr[i * argNum + 4]);
				config.itemLevelMax = Int32.Parse(tempArr[i * argNum + 5]);
			} catch (Exception e) {
				Debug.LogError("FreeBuffActivity UpdateFromServer error: e=" + e + " start=" + tempArr[i * argNum] + " end=" + tempArr[i * argNum + 1]);
				break;
			}
			_freeBuffConfigs.Add(config);
		}
	}

	/// <summary>
	/// An item is free only if some rule matches it. A rule matches when its avatar is 0 (any
	/// avatar) or equals the current avatar id divided by 1000. The time window and the level range
	/// are both inclusive.
	/// </summary>
	public static bool IsFreeBuff(int itemID) {
		IUser user = ModelInstance.Instance.user;
		ILevelList levelList = ModelInstance.Instance.levelListService;
		DateTime nowDate = ModelInstance.Instance.pitayaService.nowDate;
		for (int i = 0; i < _freeBuffConfigs.Count; i++) {
			FreeBuffConfig config = _freeBuffConfigs[i];
			if (config.itemID != itemID) {
				continue;
			}
			// Both sides are divided by 1000, so for example an avatar id of 1234567 matches a
			// rule value of 1234.
			if (user.avatarData.currentFightAvatarID/1000 != config.itemAvatar && config.itemAvatar != 0) {
				continue;
			}
			//当前关卡数1~n
			int currentLevelIndex = levelList.currentLevelIndex + 1;
			if (nowDate < config.startTime || nowDate > config.overTime || currentLevelIndex < config.itemLevelMin || currentLevelIndex > config.itemLevelMax) {
				continue;
			}
			return true;
		}
		return false;
	}

	public class FreeBuffConfig {
		public DateTime startTime;
		public DateTime overTime;
		public int itemID;
		public int itemAvatar;
		public int itemLevelMin;
		public int itemLevelMax;
	}
}
