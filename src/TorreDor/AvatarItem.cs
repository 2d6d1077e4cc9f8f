/*
 * Maps one avatar item's JSON node onto properties and derives the avatar id and type from the
 * icon name. Update must run before the getters, since GetAvatarID parses icon_name and the buff
 * list is filled only in Update.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class AvatarItem : IAvatarItem, IUpdateable
    {

        /// <summary>
        /// After Update this holds three entries in skill_id, skill_id_2, skill_id_3 order, with
        /// zeros included.
        /// </summary>
        private List<int> buffList = new List<int>();

        // 道具ID
        public int id { get; set; }

        public int skill_type { get; set; }

        public int skill_id { get; set; }

        public int skill_id_2 { get; set; }

        public int skill_id_3 { get; set; }

        public string attach_name { get; set; }

        public string item_name { get; set; }

        // 图片名
        public string icon_name { get; set; }
        
        public string item_des { get; set; }

        public string item_des_key { get; set; }

        public int anim { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");

            skill_id = data.GetInt("skill_id");
            skill_id_2 = data.GetInt("skill_id_2");
            skill_id_3 = data.GetInt("skill_id_3");

            skill_type = data.GetInt("skill_type");

            attach_name = data.GetString("attach_name");
            item_name = data.GetString("item_name");
            icon_name = data.GetString("icon_name");
            item_des_key = data.GetString("item_des");

            anim = data.GetInt("anim");

            // Clearing first means repeated updates leave exactly three ids instead of appending
            // more.
            buffList.Clear();
            buffList.Add(skill_id);
            buffList.Add(skill_id_2);
            buffList.Add(skill_id_3);
        }

        // 图片名XXX_icon:XXX
        public int GetAvatarID()
        {
            // Takes the text before the first underscore, so "1203_icon" gives 1203. int.Parse
            // throws FormatException if that part is not a whole number.
            return int.Parse(icon_name.Split('_')[0]);
        }

        public int GetAvatarType()
        {
            // Integer division followed by multiplication rounds the id down to a multiple of
            // CHARACTER_NUM_LIMIT; with a limit of 100, 1203 becomes 1200.
            return (GetAvatarID() / CharacterConstants.CHARACTER_NUM_LIMIT) * CharacterConstants.CHARACTER_NUM_LIMIT;
        }

        public List<int> GetBuffList()
        {
            // Returns the internal list itself, so changes made by a caller alter this item's list
            // until the next Update.
            return buffList;
        }

    }

}
