/*
 * Counts each PlaySound component's delay down by the ticker delta. Once the delay reaches zero or
 * below, it plays the audio id and removes the component so the sound plays once. For example, a
 * delay of 1.2 with deltas of 0.5 plays on the third tick.
 */
using Entitas;
using Alsanor.Utils;

namespace TorreDor
{
    /// <summary>
    /// Play a sound effect
    /// </summary>
	public class PlaySoundSystem : Hex4System
    {
        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public ITimeTicker timeTicker { get; set; }

        protected override int[] GetTypeIds()
        {
            return new[] { CId.PlaySound };
        }

        protected override void Process(Entity item)
        {
            var playSound = item.GetComponent<PlaySound>(CId.PlaySound);


            playSound.delay -= timeTicker.delta;
            // A PlaySound with no delay set plays on the first tick it is processed.
            if (playSound.delay > 0f)
            {
                return;
            }

            audioService.Play(playSound.audioId, true);
            item.RemoveComponent(CId.PlaySound);
        }
    }
}
