/*
 * Runs down the DelayFinishingPhase delay by the ticker delta. It removes the component once the
 * remainder drops below settings.phaseCrossDuration, not below zero. For example, with a delay of
 * 1.0 and a cross duration of 0.3, removal happens as soon as less than 0.3 remains.
 */
using Entitas;
using strange.extensions.injector;

namespace TorreDor
{
    public class DelayingFinishingPhaseSystem : Hex4System
    {
        [Inject]
        public ITimeTicker timeTicker { get; set; }
        [Inject]
        public ISettings settings { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.DelayFinishingPhase };
        }

        protected override void Process(Entity item)
        {
            Delay delay = item.GetComponent<Delay>(CId.DelayFinishingPhase);
            delay.delay -= timeTicker.delta;
            if (delay.delay < settings.phaseCrossDuration)
            {
                item.RemoveComponent(CId.DelayFinishingPhase);
            }
        }


    }
}
