/*
 * The companion's charge meter. SetProgress fills the bars and sets the character's mood from the
 * charge: idle below half, idle_50 from half, idle_75 from three quarters, loaded when full. A
 * change of mood is reported through characterAnimationStateChanged, except while quiet (the game
 * is paused, won or lost), when it is only remembered in currentCharacterState.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class CompanionProgressView : MonoBehaviour
    {
        public CompanionProgressBarsView progressBars;

        public event Action<CharacterState> characterAnimationStateChanged;

        public bool quiet { get; set; }

        public CharacterState currentCharacterState { get; private set; }

        public void SetProgress(float progress)
        {
            if (progressBars != null)
            {
                progressBars.SetProgress(progress);
            }
            CharacterState state = CharacterState.idle;
            if (progress >= 1f)
            {
                state = CharacterState.loaded;
            }
            else if (progress >= 0.75f)
            {
                state = CharacterState.idle_75;
            }
            else if (progress >= 0.5f)
            {
                state = CharacterState.idle_50;
            }
            if (state == currentCharacterState)
            {
                return;
            }
            currentCharacterState = state;
            if (!quiet && characterAnimationStateChanged != null)
            {
                characterAnimationStateChanged(state);
            }
        }
    }
}
