/*
 * Loads the unlock animation prefab named by avatarName under avatarNode when refreshed, and
 * removes GAF movies from its object when destroyed. The cancel button reaches onCancel only after
 * a 0.2 delay.
 */
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;

namespace TorreDor
{
    public class AvatarUnlockView : WireableView, IAvatarUnlockView
    {
        public event System.Action onCancel;

        public string avatarName { get; set; }

        public Transform avatarNode;

        GAFMovieClip avatarAnim = null;

        public float delayTime = 3f;

        public override void Refresh()
        {
            LoadAvatarAnim();
        }

        private void LoadAvatarAnim()
        {
            // An empty name, a missing resource or a failed instantiate all end loading silently,
            // with no animation shown.
            if (string.IsNullOrEmpty(avatarName))
            {
                return;
            }

            var prefab = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/Avatar_Unlock/" + avatarName) as GameObject;
            if (prefab == null)
            {
                return;
            }

            var unlockAnimation = Instantiate(prefab);
            if (unlockAnimation == null)
            {
                return;
            }

            unlockAnimation.transform.SetParent(avatarNode);
            // Unit scale and zero local position seat the copy at avatarNode's origin after
            // reparenting.
            unlockAnimation.transform.localScale = Vector3.one;
            unlockAnimation.transform.localPosition = Vector3.zero;
        }

        private void Replay(IGAFMovieClip mc_param)
        {
            avatarAnim.gotoAndPlay(17);
        }

        private void UnloadAvatarAnim()
        {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }

        private void OnDestroy()
        {
            UnloadAvatarAnim();
        }

        public void SetLabel(bool isJp)
        {
        }

        public void OnCancel()
        {
            // When LockUI(0.4f) returns false, the click is dropped and onCancel is not raised.
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }
    }
}
