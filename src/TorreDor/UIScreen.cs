/*
 * Configuration for one screen: its prefab id, the recreate and lazyInstantiate flags read during
 * view creation, and the UI root type that hosts it.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class UIScreen
    {

		public string prefabId
		{
			get;
			set;
		}
		
		public bool recreate
		{
			get;
			set;
		}
		
		public bool lazyInstantiate
		{
			get;
			set;
		}

        public UIScreenTypeId type
        {
            get;
            set;
        }

		/// <summary>
		/// These defaults, an NGUI root and lazy creation, apply to screens that never get Update
		/// called.
		/// </summary>
		public UIScreen()
		{
            type = UIScreenTypeId.NGUI;
            lazyInstantiate = true;
		}

		public void Update(JSONNode data)
		{
			prefabId = data.GetString("prefabId");
			recreate = data.GetBoolean("recreate");
			// lazyInstantiate defaults to true when the key is absent.
			lazyInstantiate = data.GetBoolean("lazyInstantiate", true);
            try
            {
                // A missing type falls back to NGUI; a type that fails to parse is logged and
                // leaves the previous value.
                type = EnumUtils.ParseEnum<UIScreenTypeId>(data.GetString("type", UIScreenTypeId.NGUI.ToString()));
            }
            catch
            {
                Log.Warning("UISCREEN : FAILED TO PARSE TYPE FOR " + prefabId);
            }
		}
	}
}
