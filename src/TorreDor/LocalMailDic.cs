/*
 * Loads local mail records keyed by mid, with missing text fields read as empty and reward_id as
 * 0. Records sharing a mid overwrite each other, and GetMailByID returns null when the id is
 * absent.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
	public class LocalMailDic : ILocalMailDic, IUpdateable
	{
		Dictionary<string, LocalMailData> mailDic = new Dictionary<string, LocalMailData>();

		public LocalMailData GetMailByID(string id)
		{
			if (mailDic.ContainsKey(id))
			{
				return mailDic[id];
			}
			return null;
		}

		public void Update(JSONNode data)
		{
			mailDic.Clear();
			var levelsList = data.GetCollection("content") as JSONArray;
			foreach (var key in levelsList)
			{
				LocalMailData item = new LocalMailData();
				item.mid = key.GetString("mid","");
				item.reward_id = key.GetInt("reward_id", 0);
				item.desc_key = key.GetString("desc", "");
				item.title_key = key.GetString("title", "");
				mailDic[item.mid] = item;
			}
		}
	}
}
