/*
 * Keeps, for each level index, a comma-separated string of Facebook ids recorded as helpers,
 * stored in the levelHelpers list shared on FacebookService. AddHelper finds or creates the entry
 * for a level and appends an id once. GetHelperForLevel turns the stored ids back into
 * FacebookUser objects found in usersPlayingGame. Update does nothing.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
    public class FacebookCompanionPrechargeSubService : FacebookSubService
    {
        public List<LevelHelper> levelHelpers
        {
            get { return _facebookService.levelHelpers; }
        }

        public FacebookCompanionPrechargeSubService(FacebookService facebookService) : base(facebookService)
        {
        }

        public override void Update(float currentTime)
        {
        }

        public void AddHelper(int levelIndex, string facebookId)
        {
            LevelHelper levelHelper = GetLevelHelper(levelIndex);
            if (levelHelper == null)
            {
                levelHelper = new LevelHelper
                {
                    levelIndex = levelIndex
                };
                levelHelpers.Add(levelHelper);
            }

            // Adds only while levelHelper.Count() is below 5; further ids are dropped without
            // notice.
            if (levelHelper.Count() < 5)
            {
                // Duplicate check against the split list. Example: an empty users string gets "a"
                // with no comma, then becomes "a,b"; adding "a" again changes nothing.
                if (System.Array.IndexOf(levelHelper.users.Split(','), facebookId) < 0)
                {
                    if (levelHelper.users.Length > 0)
                    {
                        levelHelper.users += ",";
                    }

                    levelHelper.users += facebookId;
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with this level index, or null.
        /// </summary>
        private LevelHelper GetLevelHelper(int levelIndex)
        {
            foreach (LevelHelper helper in levelHelpers)
            {
                if (helper.levelIndex == levelIndex)
                {
                    return helper;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list for an unknown level; ids with no matching user in
        /// usersPlayingGame are left out, and the order follows the stored id list.
        /// </summary>
        public List<FacebookUser> GetHelperForLevel(int levelIndex)
        {
            List<FacebookUser> helper = new List<FacebookUser>();
            var levelHelper = GetLevelHelper(levelIndex);
            if (levelHelper != null)
            {
                var helperList = levelHelper.UserList();
                helper = new List<FacebookUser>(helperList.Count);
                foreach (var id in helperList)
                {
                    for (int i = 0; i < _facebookService.usersPlayingGame.Count; i++)
                    {
                        if (_facebookService.usersPlayingGame[i].facebookId == id)
                            helper.Add(_facebookService.usersPlayingGame[i]);
                    }
                }
            }

            return helper;
        }
    }
}
