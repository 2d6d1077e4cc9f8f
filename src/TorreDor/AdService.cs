/*
 * The ads component (AdService.Instance). There is no ad network: a video ad is always ready and
 * finishes at once through onFinishVedio; the offer wall is Tapjoy's "offerwall" placement, asked
 * for at start and again after each close, which raises onFinishOfferWall.
 */
using System;
using TapjoyUnity;
using UnityEngine;

namespace TorreDor
{
    public class AdService : MonoBehaviour
    {
        public static AdService Instance { get; private set; }

        public event Action onFinishVedio;

        public event Action onFinishOfferWall;

        private TJPlacement offerWall;

        void Awake()
        {
            Instance = this;
            TJPlacement.OnContentDismiss += OnOfferWallDismiss;
            offerWall = TJPlacement.CreatePlacement("offerwall");
            offerWall.RequestContent();
        }

        void OnDestroy()
        {
            TJPlacement.OnContentDismiss -= OnOfferWallDismiss;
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
            return offerWall.IsContentReady();
        }

        public void ShowOfferWall()
        {
            offerWall.ShowContent();
        }

        void OnOfferWallDismiss(TJPlacement placement)
        {
            if (onFinishOfferWall != null)
                onFinishOfferWall();
            offerWall.RequestContent();
        }
    }
}
