/*
 * Contract for the level list: the levels in levelNum order, the current level and where the
 * player is (challenge, event map, serial levels), the editor's edits and the level data reads.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ILevelList : IUpdateable
    {
        int currentLevelIndex { get; set; }
        int currentChallengeID { get; set; }
        int currentChallengeMapID { get; set; }
        List<int> serialLevelLevels { get; set; }
        bool isInEventMap { get; set; }
        int initTreasureBoxCount { get; set; }
        Dictionary<int, LongChallengeLevelView> longchallengeOpenedLevelIDs { get; set; }
        List<int> eventLevelOnline { get; set; }

        IList<ILevel> levels { get; }
        ILevel level { get; }

        void SetLevel(ILevel levelData);
        void UpdateLevelUnit(JSONNode data);
        void Delete(int index);
        int MoveBy(int index, int steps);
        IDictionary<string, object> Serialize();
    }
}
