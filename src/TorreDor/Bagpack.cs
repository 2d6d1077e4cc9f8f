/*
 * Holds power-up counts keyed by item id, loaded from and saved to a single JSON string under one
 * key.
 */
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	public class Bagpack{
		
		private const string BACKPACK = "BAGPACK";
		
		private Dictionary<int, int> skillItems = new Dictionary<int, int>();
		
		public void Update(JSONNode data){
			skillItems.Clear();
			// The deserialized dictionary replaces the old one, so clearing first only affects
			// other holders of the old reference.
			skillItems = JSON.Deserialize<Dictionary<int, int>>(data.GetString(BACKPACK, null));
		}
		
		public IDictionary<string, string>Export(){
			Dictionary<string, string> map = new Dictionary<string, string>();
			map[BACKPACK] = JSON.Serialize(skillItems);
			
			return map;
		}
		
		public int GetBuffNumByID( int id )
		{
			int buffCount = 0;
			
			// TryGetValue leaves buffCount at 0 for an id that is not held.
			skillItems.TryGetValue( id , out buffCount );
			
			return buffCount;
		}
		
	}
}
