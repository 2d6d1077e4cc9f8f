/*
 * Mutable state of one round: move counts, objective hitpoints and progress, combo and special
 * lengths, game mode, color spawn weights and order, and excluded colors. GetRandomColor takes an
 * ignorePercentages flag defaulting to false. GetRandomItem takes its own string-keyed weight
 * table instead of the round's color weights.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IRound
    {
        bool isUserDrag { get; set; }
        bool isPipeMove { get; set; }
        bool createPossibleMove { get; set; }
        int maxMoves { get; set; }
        int moves { get; set; }

        bool lockByAddMoves { get; set; }

        int initialObjectiveHitpoints { get; set; }
        int objectiveHitpoints { get; set; }
        float progress { get; set; }
        int comboMinLength { get; set; }
        /// <summary>
        /// Can only be read, unlike comboMinLength.
        /// </summary>
        int specialMinLength { get; }
        int cascades { get; set; }
        GameMode gameMode { get; set; }
        PhaseType pausedPhase { get; set; }
        bool showHint { get; set; }

        int illegalMoves { get; set; }

        IDictionary<ColorId, int> colorSpawnPercentages { get; set; }
        IList<ColorId> colorOrder { get; set; }
        LastActionType lastActionType { get; set; }

        /// <summary>
        /// Special lengths are stored per ItemTypeId and read back through GetSpecialLength.
        /// </summary>
        void AddSpecialLength(ItemTypeId typeId, int length);
        int GetSpecialLength(ItemTypeId typeId);

        /// <summary>
        /// Extra winning-condition amounts are added per ItemTypeId and read back through
        /// GetExtraWinningCondition.
        /// </summary>
        void AddToWinningCondition(ItemTypeId itemId, int amount);

        int GetExtraWinningCondition(ItemTypeId itemId);

        ColorId GetRandomColor(bool ignorePercentages = false);

        string GetRandomItem(IDictionary<string, int> spawnPercentages);

        void AddExcludesColor(ColorId id);

        void RemoveExcludeColor(ColorId id);

        void ClearExcludedColors();

        void Init();
    }
}
