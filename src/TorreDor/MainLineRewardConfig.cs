/*
 * Reads one main-line reward row; id and level_id become -1 when their fields are missing.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MainLineRewardConfig : IMainLineRewardConfig, IUpdateable
    {
        #region interface implement

        public int id { get; private set; }
        public string mid { get; private set; }
        public int levelid { get; private set; }
        public string icon { get; private set; }
        public string name { get; private set; }
        public string hide { get; private set; }


		#endregion

		public void Update(JSONNode data)
		{
			id = data.GetInt("id", -1);
			mid = data.GetString("mid");
			levelid = data.GetInt("level_id", -1);
			icon = data.GetString("icon");
			name = data.GetString("name");
			hide = data.GetString("hide");	
		}
	}
}
