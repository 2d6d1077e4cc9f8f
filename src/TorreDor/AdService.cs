/*
 * The ads component (AdService.Instance). There is no ad network: a video ad is always ready and
 * finishes at once through onFinishVedio; the offer wall is never ready.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AdService : MonoBehaviour
    {
        public static AdService Instance { get; private set; }

        public event Action onFinishVedio;

        public event Action onFinishOfferWall;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public bool IsAdReady()
        {
            return true;
        }

        /// <summary>
        /// Plays nothing; the watched-to-the-end callback runs at once.
        /// </summary>
        public void PlayAd(string placement)
        {
            Debug.Log("AdService.PlayAd " + placement);
            if (onFinishVedio != null)
                onFinishVedio();
        }

        public bool IsOfferWallReady()
        {
            return false;
        }

        public void ShowOfferWall()
        {
            if (onFinishOfferWall != null)
                onFinishOfferWall();
        }
    }
}
