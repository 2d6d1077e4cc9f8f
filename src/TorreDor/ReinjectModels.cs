/*
 * Reinjects the game models after InitLevelTutorial has bound the round's level and tutorial. The
 * game context lives on from round to round, so its singletons were made for an earlier round:
 * reinjecting gives them the new bindings and runs their [PostConstruct] reset again (a new entity
 * repository, a fresh round, score, objectives, boss, ...). The entity cache goes first, because
 * the systems reinjected after it fetch their collections from its new repository. A model not
 * made yet is made here. Models the context does not bind are skipped.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class ReinjectModels : Command
    {
        public override void Execute()
        {
            Reinject<IEntityCache>();
            Reinject<IGamePhases>();
            Reinject<IBoard>();
            Reinject<ILayerMap>();
            Reinject<ICurrentMove>();
            Reinject<IScore>();
            Reinject<IObjectives>();
            Reinject<IRound>();
            Reinject<IViralSpread>();
            Reinject<IClimber>();
            Reinject<IColorSweeps>();
            Reinject<ICompanion>();
            Reinject<IDropping>();
            Reinject<IItemHelper>();
            Reinject<IAnimationHelper>();
            Reinject<IHint>();
            Reinject<IItemFactory>();
            Reinject<ILastHurrah>();
            Reinject<IOverlayText>();
            Reinject<IBoss>();
            Reinject<IBoost>();
            Reinject<IConnections>();
            Reinject<IAdaptiveColorSpawning>();
            Reinject<IFindPossibleMovesHelper>();
            Reinject<IFindCombosHelper>();
            Reinject<IPassiveSkillDataPerRound_Game>();

            Reinject<RecycleSystem>();
            Reinject<ReloadAfterSwap>();
            Reinject<ReloadBeforeHandleItemSystem>();
        }

        private void Reinject<T>()
        {
            if (injectionBinder.GetBinding<T>() != null)
            {
                injectionBinder.injector.Inject(injectionBinder.GetInstance<T>());
            }
        }
    }
}
