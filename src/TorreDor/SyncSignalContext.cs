/*
 * Signal context for a level id. Its sync init sets up the tutorial, reinjects models and binds
 * cross-context links, then binds game signals, commands and mediators synchronously, whereas
 * GameContext binds these in its async init.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;

namespace TorreDor {
	class SyncSignalContext: Hex4Context {

		public SyncSignalContext(IContextView view, LevelId levelId) : base(view) {
			MarkAsSignalContext ();
			this._levelId = levelId;
		}
		
        protected override void BindSyncInitCommands() {
			BindSyncInitContextSignal().
				To<InitLevelTutorial>().
				To<ReinjectModels>().
				To<BindCrossContextToGame>().
				To<BindGameSignals>().
				To<BindGameCommands>().
				To<BindGameMediators>();
        }
    }

}
