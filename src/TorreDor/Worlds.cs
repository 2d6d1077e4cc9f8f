/*
 * Loads world entries from the JSON content array, clearing the old ones first, and sorts them by
 * start index. GetWorldFor relies on that sort to find which world a level belongs to.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class Worlds : IWorlds, IUpdateable
	{
		private List<World> _worlds = new List<World>();
		public void Update(JSONNode data)
		{
			_worlds.Clear();
			JSONArray content = data.GetCollection("content", null);
			for(int i=0; i<content.Count; i++)
			{
				JSONNode node = content[i];
				World newWorld = new World();
				newWorld.startIndex = node.GetInt("start", 0);
				newWorld.background = node.GetString("background", null);
				newWorld.sound = node.GetString("sound", null);
				_worlds.Add(newWorld);
			}

			_worlds.Sort();
		}

		/// <summary>
		/// Scans from the highest start index down and returns the first world starting at or below
		/// the level; a level below every start falls back to the first world.
		/// </summary>
		public World GetWorldFor(int levelIndex)
		{
			for(int i = _worlds.Count-1; i >= 0; i--)
			{
				World world = _worlds[i];
				if(world.startIndex <= levelIndex)
					return world;
			}

			return _worlds[0];
		}
	}
}
