/*
 * Describes one avatar read from a JSON node and derives its type, which is the id rounded down to
 * a multiple of CHARACTER_NUM_LIMIT. getItemsID turns the four item slots into a list, which
 * AvatarItemDic.GetAvatarItemState walks to pair items with ownership. CharacterInfoList filters
 * and orders avatars using visible, miniChar, sortID, unlock_level and auto_got_avatar_id.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    /// <summary>
    /// avatar data
    /// </summary>
    public class CharacterInfo : ICharacterInfo, IUpdateable
    {
        /// <summary>
        /// 获得方式
        /// </summary>
        public string way_toget { get; set; }

        public bool visible { get; set; }

        public string desc { get; set; }

        public string desc_key { get; set; }

        public int themeID { get; set; }

        public int item_1 { get; set; }

        public int item_2 { get; set; }

        public int item_3 { get; set; }

        public int item_4 { get; set; }

        public string avatar_name { get; set; }

        public int miniChar { get; set; }

        public int id { get; set; }

        public int default_skill { get; set; }

        public string themeName { get; set; }

        public string default_icon { get; set; }

        // Unlock auto.
        public int auto_got_avatar_id { get; set; }

        public int sortID { get; set; }

        /// <summary>
        /// Cache that stays null until the first getItemsID call fills it.
        /// </summary>
        public List<int> items;

        public int unlock_level { get; set; }

        public List<int> getItemsID()
        {
            // Once built, the list is returned as is, so later changes to item_1 through item_4,
            // including those made by Update, are not reflected.
            if (items != null)
            {
                return items;
            }

            if (items == null)
            {
                items = new List<int>();
            }

            // Zero marks an empty slot and is skipped; slots 1, 0, 7, 0 give the list [1, 7].
            if (item_1 != 0)
            {
                items.Add(item_1);
            }

            if (item_2 != 0)
            {
                items.Add(item_2);
            }

            if (item_3 != 0)
            {
                items.Add(item_3);
            }

            if (item_4 != 0)
            {
                items.Add(item_4);
            }

            return items;
        }

        public string getAvatarName()
        {
            // Uses the same rounding as GetAvatarType but returns text; with a limit of 100, id
            // 1203 gives "1200".
            int avatarIDStartOfThisType = id / CharacterConstants.CHARACTER_NUM_LIMIT;
            avatarIDStartOfThisType *= CharacterConstants.CHARACTER_NUM_LIMIT;
            return avatarIDStartOfThisType.ToString();
        }

        public int GetAvatarType()
        {
            return (id/ CharacterConstants.CHARACTER_NUM_LIMIT) * CharacterConstants.CHARACTER_NUM_LIMIT;
        }

        public void Update(JSONNode data)
        {
            way_toget = data.GetString("way_toget");
            // Any value above zero under "visiable" makes the avatar visible; zero or below hides
            // it.
            if (data.GetInt("visiable") > 0)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }
            desc_key = data.GetString("describe");
            themeID = data.GetInt("theme_type");
            item_1 = data.GetInt("item_1");
            item_2 = data.GetInt("item_2");
            item_3 = data.GetInt("item_3");
            item_4 = data.GetInt("item_4");
            avatar_name = data.GetString("avatar_name");
            miniChar = data.GetInt("minichar");
            id = data.GetInt("id");
            default_skill = data.GetInt("default_skill");
            // This must follow the id assignment above, since GetAvatarType reads id. default_icon
            // is that rounded type as text.
            int defaultAvatarFileNum = GetAvatarType();
            default_icon = defaultAvatarFileNum.ToString();
            auto_got_avatar_id = data.GetInt("auto_unlock");
            sortID = data.GetInt("sort");
            unlock_level = data.GetInt("unlock_level");
        }

    }

}
