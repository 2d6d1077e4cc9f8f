/*
 * Reads one my page item record (mp_item), with the column names of the recipe table: the
 * animation is "picture", the avatars "char_1" and "char_2" and their percents "char_pr_1" and
 * "char_pr_2".
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MP_ItemWeight : IMP_ItemWeight, IUpdateable
    {
        public int item_id { get; set; }
        public int animation_id { get; set; }
        public int avatar_1 { get; set; }
        public int avatar_weight_1 { get; set; }
        public int avatar_2 { get; set; }
        public int avatar_weight_2 { get; set; }

        public void Update(JSONNode data)
        {
            this.item_id = data.GetInt("id", 0);
            this.animation_id = data.GetInt("picture", 0);
            this.avatar_1 = data.GetInt("char_1", 0);
            this.avatar_weight_1 = data.GetInt("char_pr_1", 0);
            this.avatar_2 = data.GetInt("char_2", 0);
            this.avatar_weight_2 = data.GetInt("char_pr_2", 0);
        }
    }
}
