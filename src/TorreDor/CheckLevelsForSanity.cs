/*
 * Checks every loaded level against the game configuration. When the config cannot resolve a
 * level's boss or spawning-set name, the name is replaced with the config's first entry and the
 * replacement is logged. Execute walks the level list in order, runs both checks on each level and
 * changes the level objects in place.
 */
using System;
using strange.extensions.command.impl;
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor {
    public class CheckLevelsForSanity : Command
    {
        [Inject]
        public ILevelList levels { get; set; }
        
        [Inject]
        public IGameConfig gameConfig { get; set; }
       
        public override void Execute()
        {
            for (int i = 0, max = levels.levels.Count; i < max; i++)
            {
                ILevel level = levels.levels[i];

                // If either check throws, the error is logged and the loop moves on, so one broken
                // level does not stop the others. When CheckBoss throws, CheckSpawningSet is
                // skipped for that level.
                try
                {
                    CheckBoss(level, i);
                    CheckSpawningSet(level, i);
                }
                catch (Exception e)
                {
                    Log.Info("CHECK LEVELS FAILED FOR " + level.name + " (" + level.id + "), EXCEPTION = " + e.Message);
                }
            }
        }

        private void CheckBoss(ILevel level, int number)
        {
            // An empty name or "0" is treated as no boss and skipped. If the config has no bosses,
            // the warning is still logged but the name stays as it was.
            if (!string.IsNullOrEmpty (level.bossName) && level.bossName != "0" && gameConfig.GetBoss (level.bossName) == null)
            {
                Warn(number, "The boss " + level.bossName + " isn't present in the game.json. Using default value.");
                if (gameConfig.bosses.Count > 0)
                {
                    level.bossName = gameConfig.bosses[0].name;
                }
            }
        }
        
        private void CheckSpawningSet(ILevel level, int number)
        {
            if (gameConfig.GetSpawiningSet(level.spawningSetName) == null)
            {
                Warn(number, "The spawning set " + level.spawningSetName + " isn't present in the game.json. Using default value.");
                if (gameConfig.availableSpawningSets.Count > 0)
                {
                    level.spawningSetName = gameConfig.availableSpawningSets[0];
                }
            }
        }

        private void Warn(int num, string msg)
        {
            Log.Error("Level " + num + " is invalid. " + msg, "");
        }
    }
}
