/*
 * Describes one skill record as a set of settable values that are also refreshed through
 * IUpdateable.Update(JSONNode). It holds ints such as charge, the costs and bossDamage, strings
 * such as icon and detailKey, an attached IActivity and an IsDiscount flag. isTargetRandom is an
 * int, not a bool, so callers must compare it as a number.
 */
namespace TorreDor { public interface ISkill : IUpdateable
    {
        int id { get; set; }
        int skill_type { get; set; }
        int charge { get; set; }
		int param_1 { get; set; }
        int param_2 { get; set; }
        string param_3 { get; set; }
        string effect { get; set; }
		string detail { get; set; }
		string detailKey {get; set;}
		string name { get; set; }
        int point_bonus { get; set; }
        string icon { get; set; }
        int costtype { get; set; }
		int cost_1 { get; set; }
        int cost_3 { get; set; }

		int bossDamage {get;set;}
		string user_guide_key { get; set; }
        int score_base { get; set; }
        int selection { get; set; }
        int discount_rate { get; set; }

        // models
        IActivity activity { get; set; }
        bool IsDiscount { get; set; }

        // random target
        int isTargetRandom {get; set;}

    }
}
