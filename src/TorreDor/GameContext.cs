/*
 * Game context whose async init binds models, commands, signals and mediators. Its sync init then
 * reinjects them and sets up the round, phases, board, neighbor map, items, colors, connections,
 * boosts and game, in the listed order.
 */

namespace TorreDor {

	public class GameContext : Hex4Context {

		public GameContext (IContextView view) : base(view) {
		}

		protected override void BindAsyncInitCommands () {
			BindAsyncInitContextSignal().
				To<BindGameModels>().
				To<BindGameCommands>().
				To<BindGameSignals>().
				To<BindGameMediators>();
		}
		
		protected override void BindSyncInitCommands () {
			BindSyncInitContextSignal().
				To<InitLevelTutorial>().
				To<ReinjectGameMediators>().
				To<ReinjectModels>().
				To<BindCrossContextToGame>().
				To<InitRound>().
				To<InitCompanion>().
				To<InitGamePhases>().
				To<InitBoard>().
				To<InitNeighborMap>().
				To<InitAllBoardItems>().
				To<InitRandomColors>().
				To<InitConnections>().
				To<InitBoostInfo>().
				To<InitGame>();
		}
	}

}
