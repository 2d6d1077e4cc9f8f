/*
 * Game config updated from JSON, with boss data by name and named spawning sets.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IGameConfig
	{
        List<BossData> bosses { get; } 
		void Update(JSONNode data);
		BossData GetBoss(string name);

		List<string> availableSpawningSets { get; }
        GameConfig.SpawingSet GetSpawiningSet(string name);
	}
}
