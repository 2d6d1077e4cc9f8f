/*
 * One level's design as the game and the level editor read and change it: board size and layout
 * layers, moves, goals, star thresholds, spawning rules, boss and companion. Layer cells and block
 * edges are one-character strings addressed by grid column x and row y. Serialize gives the level
 * in the shape the level files store, which Level.Update reads back.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ILevel
    {
        int levelNum { get; set; }
        string id { get; set; }
        string name { get; set; }

        int width { get; }
        int height { get; }

        int maxMoves { get; set; }
        int energy { get; set; }

        bool movesOver { get; set; }
        int minScoreWinningCondition { get; set; }
        IDictionary<ItemTypeId, int> typeWinningConditions { get; }
        IList<ColorWinningCondition> colorWinningConditions { get; }
        IDictionary<CompanionTypeId, int> skillWinningConditions { get; }
        IList<int> starThresholds { get; set; }

        IList<ColorId> colorSpawningOrder { get; }
        int acsMin { get; set; }
        int acsMax { get; set; }
        IDictionary<string, int> itemSpawnPercentages { get; }
        IDictionary<string, int> itemSpawnMin { get; }
        IDictionary<string, int> itemSpawnMax { get; }
        IDictionary<string, int> itemTotalSpawnMin { get; }
        IDictionary<string, int> itemTotalSpawnMax { get; }
        IDictionary<ItemTypeId, int> ensureItems { get; }
        IList<ItemTypeId> preventItems { get; }
        bool superMergingEnabled { get; set; }

        string bossName { get; set; }
        string spawningSetName { get; set; }
        bool hasBoss { get; }

        CompanionTypeId companionType { get; set; }
        int companionRequiredCharge { get; set; }

        string tutorialString { get; }

        string GetFromLayer(string layerId, string matrixId, int x, int y);
        void SetToLayer(string layerId, string matrixId, int x, int y, string value);
        LevelMatrix GetMatrix(string layerId, string matrixId);

        string GetFromBlockEdge(int x, int y);
        void SetToBlockEdge(int x, int y, string value);
        bool HaveBlockEdgeDir(int index, int dir);

        int GetStarsForScore(int score);
        bool IsObjectiveType(ItemTypeId typeId);

        ILevel Clone();
        IDictionary<string, object> Serialize();
    }
}
