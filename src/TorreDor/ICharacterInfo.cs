/*
 * Updateable description of one avatar character: its own id, mini, theme, default skill, auto-got
 * avatar and sort ids, text and localization fields, an unlock level and four separate item ids.
 * getItemsID returns a List<int> alongside those four fields. GetAvatarType returns an int type,
 * the same kind of value ICharacterInfoList groups characters by.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ICharacterInfo : IUpdateable
    {
        string way_toget { get; set; }
        bool visible { get; set; }
        string desc { get; set; }
        string desc_key { get; set; }
        int themeID { get; set; }
        int item_1 { get; set; }
        int item_2 { get; set; }
        int item_3 { get; set; }
        int item_4 { get; set; }
        string avatar_name { get; set; }
        int miniChar { get; set; }
        int id { get; set; }
        string default_icon { get; set; }
        List<int> getItemsID();
        string getAvatarName();
        string themeName { get; set; }
        int default_skill { get; set; }
        int auto_got_avatar_id { get; set; }
        int sortID { get; set; }
        int unlock_level { get; set; }
        int GetAvatarType();
    }
}
