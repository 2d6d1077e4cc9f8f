/*
 * Reinjects the live game mediators after InitLevelTutorial has bound the round's level and
 * tutorial. The game views are mediated once (InitGame), so from the second round on their
 * mediators still hold the earlier round's level, tutorial and models. These are the mediator
 * types BindGameMediators registers; the cache gives the one most recently made of each, and a
 * type with no live mediator (the first round) is skipped.
 */
using System;
using strange.extensions.command.impl;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class ReinjectGameMediators : Command
    {
        private static readonly Type[] GAME_MEDIATORS =
        {
            typeof(GameContextMediator),
            typeof(BoardMediator),
            typeof(CompanionMediator),
            typeof(BoostsMediator),
            typeof(BoostButtonMediator),
            typeof(BoostBubbleMediator),
            typeof(TutorialUIMediator),
            typeof(TutorialMediator),
            typeof(CharacterMediator),
            typeof(ArrowMediator)
        };

        [Inject]
        public IMediatorCache mediatorCache { get; set; }

        public override void Execute()
        {
            foreach (Type mediatorType in GAME_MEDIATORS)
            {
                IMediator mediator = mediatorCache.GetMediator(mediatorType);
                if (mediator != null)
                {
                    injectionBinder.injector.Inject(mediator);
                }
            }
        }
    }
}
