/*
 * View side of the recipe animation popup. OnCancel returns at once when LockUI(0.4f) fails.
 * Otherwise, through DelayInvoke with a 0.2 delay, it destroys the children of avatarContainer and
 * then invokes onCancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace TorreDor
{
    public class MypageRecipeAniView : WireableView, IMypageRecipeAniView
    {
        public GameObject avatarContainer;

        public event Action onCancel;

        public void AddAnimation(int avatarID, List<int> items, IAvatarAnimation ani)
        {
        }

        GameObject GetPrefab(string path, string prefabname)
        {
            return Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal(path + prefabname) as GameObject);
        }

        public void OnCancel()
        {
            if (!LockUI(0.4f)) return;

            this.StartCoroutine(DelayInvoke(() =>
            {
                NGUITools.DestroyChildren(avatarContainer.transform);
                onCancel.Invoke();
            }, 0.2f));
        }

        void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
        }
    }
}
