/*
 * Rebuilds an id-keyed dictionary of skills from the JSON "content" collection. While loading, it
 * attaches to each skill the activity returned by GetActivity(7) from the injected activity
 * config. UpdateActivityConfig later swaps that activity on every loaded skill, and a subsequent
 * Update resets it again.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
namespace TorreDor
{
    public class SkillDic : ISkillDic
    {
        [Inject]
        public IActivityConfig activityConfig { get; set; }
        public ILocalizationService localizationService { get; set; }

        public enum SkillType { Active = 1, Passive }
        Dictionary<int, ISkill> _skills = new Dictionary<int, ISkill>();

        public IDictionary<int, ISkill> skills
        {
            get { return _skills; }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown id.
        /// </summary>
        public ISkill getSkillByID(int id)
        {
            return skills[id];
        }

        /// <summary>
        /// Needs activityConfig to be injected before it runs. A duplicate id replaces the earlier
        /// skill.
        /// </summary>
        public void Update(JSONNode data)
        {
            skills.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                ISkill skillItem = new Skill();
                skillItem.Update(item);
                skillItem.activity = activityConfig.GetActivity(7);
                skills[skillItem.id] = skillItem;
            }
        }

        /// <summary>
        /// Only changes the activity on existing skill objects and leaves the dictionary unchanged,
        /// so enumerating Keys is not disturbed. It must run after Update, because Update puts back
        /// the activity from GetActivity(7).
        /// </summary>
        public void UpdateActivityConfig(IActivity activity)
        {
            foreach (var id in skills.Keys)
            {
                skills[id].activity = activity;
            }
        }
    }

}
