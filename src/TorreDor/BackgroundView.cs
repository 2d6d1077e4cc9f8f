/*
 * Drives the scene backdrop: it loads a background sprite by path, fades the sprite material's
 * color toward a requested color, and toggles an editor backdrop and a last-hurrah animation
 * object. The editor backdrop starts hidden in Awake and is shown only through SwitchToEditorMode.
 * SetBackground swaps the sprite and unloads the old asset, logging level-range details when an
 * event level has no background. The color fade runs as a coroutine that writes the material color
 * once per frame.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;
using calmefen;
using Alsanor.Utils;
using Alsanor.Utils.Math;
using System.Collections;

namespace TorreDor
{
    public class BackgroundView : MediatableView, IBackgroundView
    {
        public GameObject editorBackground;
        public SpriteRenderer spriteRenderer;
        public GameObject lastHurrahBackgroundAnimation;

        /// <summary>
        /// Overrides Awake without calling the base, and only hides the editor backdrop.
        /// </summary>
        protected override void Awake()
        {
            editorBackground.SetActive(false);
        }
        public void SwitchToEditorMode(bool activated)
        {
            editorBackground.SetActive(activated);
        }
        public void SetBackground(string path)
        {
            var oldSprite = spriteRenderer.sprite;
            // The result may be null; the null sprite is still assigned below, so the renderer
            // then shows no background.
            var newSprite = calmefen.ResourcesEx.LoadResourcesOrLocal<Sprite>(path);

            if (newSprite == null &&
                 LevelType.IsEventLevel(ModelInstance.Instance.levelListService.currentLevelIndex))
            {
                // The values computed here feed only the error log. A negative count falls back to
                // EVENT_AREAR_MAX_LEVEL; otherwise the limit is the start level plus one block of
                // EVENT_LEVEL_COUNT levels for each shown map.
                var maxShowMapCount = ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount();
                int maxLevelIndex = maxShowMapCount >= 0 ? LevelType.EVENT_AREAR_START_LEVEL + LevelType.EVENT_LEVEL_COUNT * maxShowMapCount : LevelType.EVENT_AREAR_MAX_LEVEL;
                bool canNextLevel = ModelInstance.Instance.levelListService.currentLevelIndex + 1 < maxLevelIndex;
                int currentLevelIndex = ModelInstance.Instance.levelListService.currentLevelIndex;
                Debug.LogError($"Event level has no background  current Level Index is {currentLevelIndex} canNextLevel {canNextLevel} maxLevelIndex {maxLevelIndex} maxShowEventMapCout  {maxShowMapCount} EVENT_AREAR_START_LEVEL {LevelType.EVENT_AREAR_START_LEVEL} EVENT_LEVEL_COUNT {LevelType.EVENT_LEVEL_COUNT} EVENT_AREAR_MAX_LEVEL {LevelType.EVENT_AREAR_MAX_LEVEL}");
            }

            spriteRenderer.sprite = newSprite;
            // The old sprite is unloaded only when it was actually replaced, so reloading the same
            // path keeps the asset the renderer is still using.
            if (newSprite != oldSprite)
            {
                Resources.UnloadAsset(oldSprite);
            }

        }

        public void SetBackgroundColor(Vector4<float> color)
        {
            StartCoroutine(TweenBackgroundColor(spriteRenderer.material.color, new UnityEngine.Color(color.r, color.g, color.b, color.a)));
        }

        public void SetLastHurrahBackgroundAnimation(bool active)
        {
            // The Unity object test skips the call when no animation object is assigned, and the
            // animation is never toggled while the level editor is active.
            if (lastHurrahBackgroundAnimation && !EditorLoader.isActive)
            {
                lastHurrahBackgroundAnimation.SetActive(active);
            }
        }

        /// <summary>
        /// Adds 0.05 to the blend factor on each frame, so the fade takes about 20 frames
        /// regardless of frame time, and Color.Lerp clamps any overshoot past 1.
        /// </summary>
        IEnumerator TweenBackgroundColor(Color startColor, Color targetColor)
        {
            float progress = 0.0f;

            while (progress < 1.0f)
            {
                progress += 0.05f;
                spriteRenderer.material.color = Color.Lerp(startColor, targetColor, progress);
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }
        void OnDisable()
        {
        }
    }
}
