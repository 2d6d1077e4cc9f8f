/*
 * Parses a corner animation entry: its level id, a page-end flag and an animation name.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    public class CornerAnim : ICornerAnim
    {
        public int level { get; private set; }
        public bool pinMap { get; private set; }
        public string cornerAni { get; private set; }
        public void Update(JSONNode data)
        {
            level = data.GetInt("level_id", 0);
            // Any positive is_page_end counts as true; a missing key gives 0, which counts as
            // false.
            pinMap = data.GetInt("is_page_end", 0) > 0 ? true : false;
            cornerAni = data.GetString("corner_name");
        }
    }
}
