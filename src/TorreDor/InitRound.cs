/*
 * Sets up the round for the current level. A context that has not bound the level yet (the
 * headless game) gets ILevel bound to the level list's current level and ITutorial to that level's
 * tutorial here; GameContext binds both earlier, in InitLevelTutorial. The round is fetched only
 * after that, since Round injects the level. It takes the level's move limit (plus the moves of
 * the passive skills), the combo lengths from the settings, the level's colour spawning order
 * with an equal share for each colour (the board's adaptive spawning refines this later) and
 * starts in StartUp mode, which the first InitInput turns into Running; the companion waits, and the
 * same InitInput sets it charging.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class InitRound : Command
    {
        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public ITutorialList tutorialList { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillData { get; set; }

        public override void Execute()
        {
            if (injectionBinder.GetBinding<ILevel>() == null)
            {
                injectionBinder.Bind<ILevel>().ToValue(levelList.level);
            }
            ILevel level = injectionBinder.GetInstance<ILevel>();

            if (injectionBinder.GetBinding<ITutorial>() == null)
            {
                injectionBinder.Bind<ITutorial>().ToValue(tutorialList.GetTutorial(level.name));
            }

            IRound round = injectionBinder.GetInstance<IRound>();
            round.Init();

            round.maxMoves = level.maxMoves;

            round.comboMinLength = settings.comboMinLength;
            round.AddSpecialLength(ItemTypeId.Bullet, settings.comboBulletLength);
            round.AddSpecialLength(ItemTypeId.Bomb, settings.comboBombLength);
            round.AddSpecialLength(ItemTypeId.Rainbow, settings.comboRainbowLength);

            round.colorOrder = new List<ColorId>(level.colorSpawningOrder);
            round.colorSpawnPercentages = GetEqualPercentages(round.colorOrder);

            round.gameMode = GameMode.StartUp;
            injectionBinder.GetInstance<ICompanion>().state = CompanionState.Waiting;

            passiveSkillData.InitRound(round);
        }

        // Every colour of the order gets the same share, e.g. 25 each for four colours.
        private IDictionary<ColorId, int> GetEqualPercentages(IList<ColorId> order)
        {
            var percentages = new Dictionary<ColorId, int>();
            for (int i = 0; i < order.Count; i++)
            {
                percentages[order[i]] = 100 / order.Count;
            }
            return percentages;
        }
    }
}
