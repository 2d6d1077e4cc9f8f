/*
 * Plays a timed chain of merge steps on one item. Elapsed time builds up in DelayedMerging, and
 * every step whose time has passed is applied in the same call. Each step reinitialises the item
 * as the step's type at its board position, keeping its MovePath and companion flag, and queues an
 * Appear event. Once the chain runs out, the component is removed.
 */
namespace TorreDor
{
    using Entitas;
    using strange.extensions.injector;

    class DelayedMergingSystem : Hex4System
    {
        [Inject]
        public ITimeTicker timeTicker { get; set; }

        [Inject]
        public InitItemSignal initItem { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.DelayedMerging };
        }

        protected override void Process(Entity item)
        {
            DelayedMerging delayedMerging = item.GetComponent<DelayedMerging>(CId.DelayedMerging);
            MergeStep currentStep = delayedMerging.currentStep;
            delayedMerging.currentTime += timeTicker.delta;
            // With steps at 0.1, 0.25 and 0.5 and a current time of 0.3, the first two run this
            // call and the loop stops at the third.
            while (currentStep != null)
            {
                if (!(delayedMerging.currentTime >= currentStep.time))
                {
                    break;
                }
                BoardPosition boardPosition = item.GetComponent<BoardPosition>(CId.BoardPosition);
                // The path and the companion flag are captured before the dispatch and put back
                // afterwards, so the reinitialised item keeps them.
                MovePath path = item.GetComponent<MovePath>(CId.MovePath);
                bool addOpportunity = false;
                if (item.HasComponent(CId.Companion_Skill_Add))
                {
                    addOpportunity = true;
                }
                initItem.Dispatch(item, currentStep.typeId,boardPosition.index, new InitItemOptionsVO() {initFromLevelData = false});
                item.AddComponent(CId.MovePath, path);
                if (addOpportunity)
                {
                    addOpportunity = false;
                    item.AddComponent(CId.Companion_Skill_Add);
                }
                ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
                ItemEvents.Event itemEvent = new ItemEvents.Event(){id = ItemEventId.Appear};
                itemEvents.events.Add(itemEvent);
                // A step typed "o" sends the item to recycling instead of playing the merge sound.
                if (currentStep.typeId == "o")
                {
                    item.AddComponent(CId.Recycle);
                }
                else
                {
                    audioService.Play(AudioId.MergeSupergems);

                }
                currentStep = delayedMerging.AdvanceToNextStep();
            }
            // When the loop ends on a step still in the future, the component stays and is checked
            // again on the next tick.
            if (currentStep == null)
            {
                item.RemoveComponent(CId.DelayedMerging);
            }
        }

    }
}
