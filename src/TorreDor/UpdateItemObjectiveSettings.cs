/*
 * Recomputes the current level's per-type winning conditions from its layer matrices. Execute runs
 * one update per objective type, and runs dirt only when autofill is set. An explicit objective is
 * kept only if it is already set above zero, or always for background fields, and its value
 * becomes the summed hitpoints of matching cells. The boss objective depends only on a '$' item
 * being present and a boss name being set.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
    /*
     * Designer provides no low-level API for setting "additional objectives" without providing per-objective items/codes.
     * This autoadds per-item objectives automatically if any such items are on the level
     */
    public class UpdateItemObjectiveSettings : Command
    {
        [Inject] public bool autofill { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public IGameConfig gameConfig { get; set; }

        public override void Execute()
        {
            UpdateBossObjective();
            UpdateBackgroundFieldObjective();
            UpdateCreatorObjective();
            UpdateLayeredObjective();
            UpdateCagedObjective();
            UpdateTapeObjective();
            if (autofill)
            {
                UpdateDirtObjective();
            }
        }

        void UpdateBossObjective()
        {
            // The number of '$' cells in the items type matrix.
            var boardSize = GetMatrix("items").GetCountOf('$');
            ILevel level = levelList.level;
            IDictionary<ItemTypeId, int> typeWinningConditions = level.typeWinningConditions;
            if (boardSize == 0 || string.IsNullOrEmpty(level.bossName))
            {
                typeWinningConditions.Remove(ItemTypeId.Boss);
            }
            else
            {
                BossData bossData = gameConfig.GetBoss(level.bossName);
                // The value is a presence flag, not a count: 1 when config knows the boss, 0
                // otherwise, even with several '$' cells.
                typeWinningConditions[ItemTypeId.Boss] = bossData != null ? 1 : 0;
            }
        }

        void UpdateBackgroundFieldObjective()
        {
            // Background fields "X" become an objective whenever any are present, even if none was
            // set before.
            UpdateExplicitObjective(ItemTypeId.BackgroundField, "fields", "X", isAlwaysObjectiveWhenPresent: true);
        }

        void UpdateCreatorObjective()
        {
            UpdateExplicitObjective(ItemTypeId.Creator, "fields", "C");
        }

        void UpdateLayeredObjective()
        {
            UpdateExplicitObjective(ItemTypeId.Layered, "items", "=");
        }

        void UpdateCagedObjective()
        {
            UpdateExplicitObjective(ItemTypeId.Caged, "covers", "#");
        }

        void UpdateTapeObjective()
        {
            UpdateExplicitObjective(ItemTypeId.Tape, "covers", "J");
        }

        void UpdateDirtObjective()
        {
            UpdateExplicitObjective(ItemTypeId.Dirt, "items", "d");
        }

        void UpdateExplicitObjective(ItemTypeId typeId, string layerId, string configString, bool isAlwaysObjectiveWhenPresent = false)
        {
            UpdateExplicitObjective(levelList.level, typeId, layerId, configString, isAlwaysObjectiveWhenPresent);
        }

        LevelMatrix GetMatrix(string layerId)
        {
            return levelList.level.GetMatrix(layerId, "types");
        }

        /// <summary>
        /// Public and static so it can be applied to any level, not only the current one.
        /// </summary>
        public static void UpdateExplicitObjective(ILevel level, ItemTypeId typeId, string layerId, string configString, bool isAlwaysObjectiveWhenPresent = false)
        {
            if (level == null)
            {
                Log.Warning("Level not set !");
                return;
            }
            
            IDictionary<ItemTypeId, int> objectives = level.typeWinningConditions;
            int currentObjectiveValue;
            // An absent entry leaves currentObjectiveValue at 0.
            objectives.TryGetValue(typeId, out currentObjectiveValue);

            // Only the first character of configString is matched against the matrix.
            char type = configString[0];

            if (currentObjectiveValue > 0 || isAlwaysObjectiveWhenPresent)
            {
                LevelMatrix matrix = level.GetMatrix(layerId, "types");
                LevelMatrix hitpoints = level.GetMatrix(layerId, "hitpoints");
                int totalCount = 0;
                for (int y = 0; y < matrix.height; y++)
                {
                    for (int x = 0; x < matrix.width; x++)
                    {
                        if (matrix.Get(x, y) == type)
                        {
                            char hitpointChar = hitpoints.Get(x, y);
                            // Only hitpoints '1' to '9' count, by their digit value; '0', letters
                            // such as 'A' and other characters add nothing. Example: two "=" cells
                            // with hitpoints '3' and '2' give 5.
                            if (hitpointChar > '0' && hitpointChar <= '9')
                            {
                                totalCount += hitpointChar - '0';
                            }
                        }
                    }
                }

                // With no countable cells the objective is removed rather than stored as 0.
                if (totalCount == 0)
                {
                    objectives.Remove(typeId);
                    return;
                }

                objectives[typeId] = totalCount;
            }
            else
            {
                // Objectives that are unset or 0 are removed, so none is created for a type that
                // was not already chosen.
                objectives.Remove(typeId);
            }
        }
    }
}
