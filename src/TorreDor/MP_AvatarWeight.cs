/*
 * Reads one my page avatar record (mp_avatar), with the column names of the recipe table: the
 * avatar is "char_id", its weight "char_pr", the background "background" and the animation
 * "picture".
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MP_AvatarWeight : IMP_AvatarWeight, IUpdateable
    {
        public int avatar_id { get; set; }
        public int bg_id { get; set; }
        public int appear_weight { get; set; }
        public int init_percent { get; set; }
        public int init_animation { get; set; }

        public void Update(JSONNode data)
        {
            this.avatar_id = data.GetInt("char_id", 0);
            this.bg_id = data.GetInt("background", 0);
            this.appear_weight = data.GetInt("char_pr", 0);
            this.init_percent = data.GetInt("percent", 0);
            this.init_animation = data.GetInt("picture", 0);
        }
    }
}
