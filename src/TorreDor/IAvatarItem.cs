/*
 * Contract for one avatar item record: a settable id, skill type, three skill id slots, attach,
 * item and icon names, description key and text, and an anim value. Its methods return the item's
 * avatar id, avatar type and buff list.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IAvatarItem : IUpdateable
    {
        int id { get; set; }

        int skill_type { get; set; }
        
        int skill_id { get; set; }
        int skill_id_2 { get; set; }
        int skill_id_3 { get; set; }

        string attach_name { get; set; }
        string item_name { get; set; }
        string icon_name { get; set; }

        string item_des_key { get; set; }
        string item_des { get; set; }
        int anim { get; set; }

        int GetAvatarID();
        
        int GetAvatarType();
        
        List<int> GetBuffList();
    }
}
