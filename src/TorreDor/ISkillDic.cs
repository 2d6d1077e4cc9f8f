/*
 * Keys ISkill objects by int id, refreshes them through Update, and finds single skills with
 * getSkillByID.
 */
using System.Collections.Generic;

namespace TorreDor
{
	public interface ISkillDic : IUpdateable
	{
		ILocalizationService localizationService { set; }
		IDictionary<int, ISkill> skills { get; }
		ISkill getSkillByID (int id);
        void UpdateActivityConfig(IActivity activity);
    }
}
