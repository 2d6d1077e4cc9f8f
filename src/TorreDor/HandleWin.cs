/*
 * Ends a round as a win. It copies objective colour counts into the victory view, signals turn end
 * and reports success to the mission tracker. It then enters the Winning phase with the Game!Won
 * view event.
 */
namespace TorreDor
{
    public class HandleWin : HandleScreenFlow
    {
        [Inject]
        public TurnEndSignal turnEndSignal { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public ILevel level { get; set; }

        public override void Execute()
        {
            foreach (var colorId in objectives.colors.Keys)
            {
                uiState.victoryView.AddColorCount(colorId, objectives.colors[colorId]);
            }
            turnEndSignal.Dispatch();
            // A tracker exception is only logged, so the Winning phase is still entered.
            try
            {
                EvleRix.Data.PitayaData.Mission(level.levelNum.ToString(), "success", "");
            }
            catch
            {
                UnityEngine.Debug.Log("Pitaya.Mission error");
            }
            SwitchToPhase(PhaseType.Winning, GAME_SCREEN_ID, "Won");
        }
    }
}
