/*
 * Companion activation command whose Execute leaves board, phase and companion state unchanged.
 */
namespace TorreDor {

    internal class BoostActivateMatchoCompanion : BoostActivateCompanion
    {

        [Inject]
        public ISettings settings { get; set; }

        public override void Execute()
        {
            
        }
    }
}
