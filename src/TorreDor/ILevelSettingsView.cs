/*
 * The level editor's settings form for the current level: its name, number, companion, moves and
 * star thresholds, the boss and spawning set, and tables (rows of an icon and a number, by index)
 * for spawn ratios and limits, colour, item and skill goals and the colour spawning order.
 * Reset empties the form before it is filled again.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelSettingsView : IWireableView, IMediatableView
    {
        event Action onClose;
        event Action onCalculateMasteryValues;
        event Action onCalculateObjectiveValues;

        string title { get; set; }
        string levelNum { get; set; }
        bool copyLevel { get; set; }
        int selectedCompanion { get; set; }
        int companionCharge { get; set; }
        int moves { get; set; }
        int acsMin { get; set; }
        int acsMax { get; set; }
        int amountClimbers { get; set; }
        IList<int> starThresholds { get; set; }
        List<string> availableBossNames { set; }
        string selectedBossName { get; set; }
        List<string> availableSpawningSetNames { set; }
        string selectedSpawningSetName { get; set; }
        bool combinedColors { get; set; }
        int minScore { get; set; }
        bool movesOver { get; set; }
        bool merging { get; set; }
        bool bombs { get; set; }
        bool bullets { get; set; }
        bool rainbows { get; set; }

        void Reset();
        void SetElementBottleShow(int index);

        void AddDirtSpawnRatio(int index, string spriteId, int ratio, string key);
        void AddMinSpawnRatio(int index, string spriteId, int amount, string key);
        void AddMaxSpawnRatio(int index, string spriteId, int amount, string key);
        void AddTotalMinSpawnRation(int index, string spriteId, int amount, string key);
        void AddTotalMaxSpawnRatio(int index, string spriteId, int amount, string key);
        void AddColorObjective(int index, string spriteId, int amount, ColorId color);
        void AddItemObjective(int index, string spriteId, int amount, ItemTypeId type);
        void AddSkillObjective(int index, string skillName, int amount);
        void AddColorOrder(int index, string spriteId, int order, ColorId color);

        int GetDirtSpawnRatio(int index);
        int GetSpawnItemMin(int index);
        int GetSpawnItemMax(int index);
        int GetSpawnTotalItemMin(int index);
        int GetSpawnTotalItemMax(int index);
        int GetColorObjective(int index);
        int GetItemObjective(int index);
        int GetSkillObjective(int index);
        int GetColorOrder(int index);
    }
}
