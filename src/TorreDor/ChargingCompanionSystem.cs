/*
 * Adds one unit of charge to the companion for each entity carrying both Charging and Charge, then
 * removes both markers. When that charge moves the companion into Ready, it plays the charged
 * sound. It also plays the skill animation unless the current state is "aseru".
 */
using Entitas;

namespace TorreDor
{
    public class ChargingCompanionSystem : Hex4System
    {
        [Inject]
        public IObjectives objectives { get; set; }
        [Inject]
        public ICompanion companion { get; set; }
        [Inject]
        public IAudioService audioService { get; set; }
        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

        protected override int[] GetTypeIds()
        {
            return new int[2] { CId.Charging, CId.Charge };
        }

        protected override void Process(Entity item)
        {
            // Captured before charging, so the effects fire only on the transition into Ready and
            // not when the companion is already Ready.
            CompanionState state = companion.state;
            companion.Charge(1f);
            if (companion.state == CompanionState.Ready && state != CompanionState.Ready)
            {
                if (companion.currentState != "aseru")
                {
                    setCompanionCharacterAnimation.Dispatch("skill", true);
                }
                audioService.Play(AudioId.CompanionCharged, true);
            }
            item.RemoveComponent(CId.Charge);
            item.RemoveComponent(CId.Charging);
        }
    }
}
