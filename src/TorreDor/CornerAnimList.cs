/*
 * Rebuilds a level-keyed map of corner animations from the JSON "content" collection and looks
 * entries up by level.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class CornerAnimList : ICornerAnimList
    {
        private Dictionary<int, ICornerAnim> _cornerAnimList = new Dictionary<int, ICornerAnim>();
        public Dictionary<int, ICornerAnim> cornerAnimList
        {
            get { return _cornerAnimList; }
        }

        /// <summary>
        /// TryGetValue leaves info as null, so an unknown level returns null instead of throwing.
        /// </summary>
        public ICornerAnim GetCornerAnimByLevel(int level)
        {
            ICornerAnim info = null;
            cornerAnimList.TryGetValue(level, out info);
            return info;
        }

        public void Update(JSONNode data)
        {
            cornerAnimList.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                ICornerAnim animItem = new CornerAnim();
                animItem.Update(item);
                // Entries are keyed by level, so a later entry with the same level replaces the
                // earlier one.
                cornerAnimList[animItem.level] = animItem;
            }
        }
    }
}
