/*
 * Reads one reward row and turns its comma-separated level_id string into integers, so "3,8" gives
 * [3,8].
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LoveRewardConfig : ILoveRewardConfig, IUpdateable
    {
        #region interface implement

        public int id { get; private set; }
        public string levelidString { get; private set; }
        public int num { get; private set; }
        public int reward_num { get; private set; }

		#endregion
		public List<int> level_ids { get; private set; }


		public void Update(JSONNode data)
		{
			id = data.GetInt("id");
			levelidString = data.GetString("level_id");
			num = data.GetInt("number");
			reward_num = data.GetInt("lovenumber");

			level_ids = new List<int>();
			string[] ids = ExtensionString.Split(levelidString, ",");
			foreach (var item in ids)
			{
				// int.Parse throws FormatException on any piece that is not a plain integer, such
				// as an empty piece.
				level_ids.Add(int.Parse(item));
			}
		}
	}
}
