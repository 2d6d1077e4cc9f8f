/*
 * Handles move end for the bomb companion by running only the base move-end logic.
 */
namespace TorreDor
{
    class MoveEndBombCompanion : MoveEndCompanion
    {
        [Inject]
        public IRound round { get; set; }

        override public void Execute()
        {
            base.Execute();
        }
    }
}
