/*
 * First step of GameContext's sync init, run again for every round the context plays: binds
 * ILevel to the level list's current level and ITutorial to the tutorial named after that level
 * (the empty tutorial when the tutorial list has none), replacing the previous round's bindings.
 * The models and mediators made for an earlier round are reinjected with them right after.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class InitLevelTutorial : Command
    {
        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public ITutorialList tutorialList { get; set; }

        public override void Execute()
        {
            ILevel level = levelList.level;

            injectionBinder.Unbind<ILevel>();
            injectionBinder.Bind<ILevel>().ToValue(level);

            injectionBinder.Unbind<ITutorial>();
            injectionBinder.Bind<ITutorial>().ToValue(tutorialList.GetTutorial(level.name));
        }
    }
}
