/*
 * Reads one level lock of the level_lock table: the level, and what unlocking it costs in friend
 * points and in coins.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LevelUnlock : ILevelUnlock, IUpdateable
    {
        public int levelNO { get; set; }

        public int costFP { get; set; }

        public int costCoin { get; set; }

        public void Update(JSONNode data)
        {
            levelNO = data.GetInt("level_id", 0);
            costFP = data.GetInt("cost_fp", 0);
            costCoin = data.GetInt("cost_coin", 0);
        }
    }
}
