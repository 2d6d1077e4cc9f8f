/*
 * A headless game context whose init signal binds game models, commands, cross-context links,
 * signals and mediators. It then runs round, companion, phase, board, neighbor map, item, color
 * and connection setup before InitGame.
 */
using strange.extensions.context.api;

namespace TorreDor {
    public class HeadlessGameContext : Hex4Context, IHeadlessHex4Context
    {
        public HeadlessGameContext(IContextView view) : base(view)
        {

        }

		protected override void BindAsyncInitCommands () {
			// The order matters. Bindings come before the Init commands that use them, the board
			// exists before its neighbor map and items, and InitGame runs last.
			BindAsyncInitContextSignal()
			.To<BindGameModels>()
            .To<BindGameCommands>()
            .To<BindCrossContextToGame>()
			.To<BindGameSignals>()
			.To<BindGameMediators>()
			.To<InitRound>()
            .To<InitCompanion>()
            .To<InitGamePhases>()
            .To<InitBoard>()
			.To<InitNeighborMap>()
            .To<InitAllBoardItems>()
            .To<InitRandomColors>()
            .To<InitConnections>()
			.To<InitGame>();
		}

        protected override void BindSyncInitCommands()
        {
            BindSyncInitContextSignal();
        }
    }
}
