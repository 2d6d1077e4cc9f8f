/*
 * Copies one buff's JSON node into flat properties. Several property names differ from their keys:
 * buff_desc comes from "buff_des", param_1 to param_3 from "para_1" to "para_3", icon from
 * "icon_name" and tracking_name from "buff_track".
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class Buff : IBuff, IUpdateable
    {
        // 道具ID
        public int id { get; set; }

        public int buff_type { get; set; }

        public string buff_name { get; set; }

        public string buff_desc { get; set; }

        public int param_1 { get; set; }

        public int param_2 { get; set; }

        public string param_3 { get; set; }

        // 图片
        public string icon { get; set; }

        //能量币加成
        public int score_up { get; set; }

        // 角色速度加成
        public int speed_up { get; set; }

        //角色技能道具使用次数
        public int skill_up { get; set; }

        // 权值服务器使用
        public string tracking_name { get; set; }

        // 折扣加成
        public int discount_rate { get; set; }

        public void Update(JSONNode data)
        {
            id = data.GetInt("id");

            buff_type = data.GetInt("buff_type");
            buff_desc = data.GetString("buff_des");
            buff_name = data.GetString("buff_name");

            param_1 = data.GetInt("para_1");
            param_2 = data.GetInt("para_2");
            // param_3 is read as a string, unlike the integer param_1 and param_2.
            param_3 = data.GetString("para_3");

            icon = data.GetString("icon_name");

            score_up = data.GetInt("score_up");
            speed_up = data.GetInt("speed_up");
            skill_up = data.GetInt("skill_up");

            // 权值服务器使用
            tracking_name = data.GetString("buff_track");

            // 折扣加成
            discount_rate = data.GetInt("discount_rate");

        }
    }

}
