/*
 * Reads one timed item's id and its time value from JSON into settable properties.
 */
using UnityEngine;
using calmefen;
using Alsanor.Foundation.Json;
using Alsanor.Lambda;

namespace TorreDor
{
	public class InfiniteItem : IInfiniteItem, IUpdateable
	{
		public int id{get;set;}
		public int time{get;set;}
		
        public void Update(JSONNode data)
		{
			this.id = data.GetInt("id");
			this.time = data.GetInt("time");
		}
	}
}
