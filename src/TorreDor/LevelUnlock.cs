/*
 * Reads one level lock of the level_lock table.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LevelUnlock : ILevelUnlock, IUpdateable
    {
        public int levelNO { get; set; }

        public void Update(JSONNode data)
        {
            levelNO = data.GetInt("level_id", 0);
        }
    }
}
