/*
 * Updateable record for one buff: id, icon, type, name, description, three generic params (two
 * ints and a string), score, speed and skill values, a tracking name and a discount rate, all
 * read-write.
 */
namespace TorreDor
{
    public interface IBuff : IUpdateable
    {
        int id { get; set; }
        string icon { get; set; }
        int buff_type { get; set; }
        string buff_name { get; set; }
        string buff_desc { get; set; }
        int param_1 { get; set; }
        int param_2 { get; set; }
        string param_3 { get; set; }
        int score_up { get; set; }
        int speed_up { get; set; }
        int skill_up { get; set; }
        string tracking_name { get; set; }
        int discount_rate { get; set; }
    }
}
