/*
 * Holds one skill's JSON-loaded parameters and costs. The property cost_1 applies a percentage
 * discount while the linked activity is running. The activity is never set by Update and must be
 * assigned by other code. IsDiscount is checked against local DateTime.Now on every read, so the
 * same skill can report different costs over time.
 */
using System;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class Skill : ISkill
    {
        public int id
        {
            get; set;
        }
        public int skill_type
        {
            get; set;
        }
        public int charge
        {
            get; set;
        }
        public int param_1
        {
            get; set;
        }
        public int param_2
        {
            get; set;
        }
        public string param_3
        {
            get; set;
        }
        public string effect
        {
            get; set;
        }
        public string detail
        {
            get; set;
        }
        public string detailKey
        {
            get; set;
        }
        public int point_bonus
        {
            get; set;
        }
        public string icon
        {
            get; set;
        }
        public string name
        {
            get; set;
        }
        public int costtype
        {
            get; set;
        }
        private int _cost_1 = 0;
        /// <summary>
        /// The setter stores the undiscounted value, and the getter computes the discount on every
        /// read.
        /// </summary>
        public int cost_1
        {
            get
            {
                if (IsDiscount)
                {
                    // The cost is rounded up. For example, cost 15 at rate 30 gives 15 * 70 / 100f
                    // = 10.5, which becomes 11. Rate 0 leaves the cost unchanged, and rate 100
                    // gives 0.
                    return Mathf.CeilToInt(_cost_1 * (100 - discount_rate) / 100f);
                }
                return _cost_1;
            }
            set
            {
                _cost_1 = value;
            }
        }
        public int cost_3
        {
            get; set;
        }
        public int bossDamage
        {
            get; set;
        }
        public string user_guide_key
        {
            get;
            set;
        }

        public int score_base
        {
            get; set;
        }
        public int selection
        {
            get; set;
        }

        public int discount_rate
        {
            get; set;
        }
        public IActivity activity
        {
            get; set;
        }
        public int isTargetRandom
        {
            get; set;
        }

        /// <summary>
        /// True only when an activity is set and the current local time lies strictly between its
        /// start_time and over_time. The setter discards any assigned value.
        /// </summary>
        public bool IsDiscount
        {
            get
            {
                DateTime now = DateTime.Now;
                if ((activity != null) && (activity.start_time < now) && (activity.over_time > now))
                {
                    return true;
                }
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// Assigns the raw cost through the cost_1 setter. The "detail" key fills detailKey, and
        /// the detail property itself is left unset. String fields use GetString with no explicit
        /// fallback.
        /// </summary>
        public void Update(JSONNode data)
        {
            id = data.GetInt("id", 0);
            effect = data.GetString("effect");
            detailKey = data.GetString("detail");
            param_1 = data.GetInt("para_1", 0);
            param_2 = data.GetInt("para_2", 0);
            param_3 = data.GetString("para_3");
            charge = data.GetInt("charge", 0);
            point_bonus = data.GetInt("point_bonus", 0);
            icon = data.GetString("icon");
            skill_type = data.GetInt("skill_type", 0);
            name = data.GetString("name");
            costtype = data.GetInt("costtype", 0);
            cost_1 = data.GetInt("cost_1", 0);
            cost_3 = data.GetInt("cost_3", 0);
            bossDamage = data.GetInt("boss_dam", 0);
            user_guide_key = data.GetString("use_guide");

            score_base = data.GetInt("score_base", 0);
            selection = data.GetInt("selection", 0);

            discount_rate = data.GetInt("discount_rate", 0);
            isTargetRandom = data.GetInt("istargetrandom", 0);
        }
    }
}
