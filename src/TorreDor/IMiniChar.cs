/*
 * Contract for one mini character record: id, name, texts, icon, its skill, its mini levels and
 * what unlocks it.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMiniChar : IUpdateable
    {
        int id { get; set; }
        string minichar_name { get; set; }
        string detail { get; set; }
        string story_key { get; set; }
        string story_desc { get; set; }
        string icon { get; set; }
        int skill_type { get; set; }
        int skill_id { get; set; }
        List<int> mini_levels { get; }
        int unlock_stars { get; set; }
        int unlock_level { get; set; }
    }
}
