/*
 * One row of the friends ranking. Init shows the friend's rank, name, stars and level, picture and
 * banner. The player's own row (data.is_local) shows the switch for receiving hearts instead of
 * the send and delete buttons. RefreshCD runs the heart cooldown: the send button is off and the
 * time left is shown until send_interval hours after lastSendTime. PlayFriendPointAni plays the
 * friend point animation after a heart was sent and starts the cooldown anew. The buttons pass the
 * row to the RankView above it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class RankItemView : Alsanor.Strange.Mediators.MediatableView, IRankItemView
    {
        public UILabel rankLabel;
        public UILabel nameLabel;
        public UILabel starsLabel;
        public UILabel levelLabel;
        public UILabel cdLabel;
        public UI2DSprite picture;
        public UITexture bannerSprite;
        public GameObject sendButton;
        public GameObject deleteButton;
        public UISprite yes_receive;
        public UISprite not_receive;
        public Animation friendPointAni;

        public FriendData data { get; set; }

        public IUser user { get; set; }

        public void Init(FriendData friend, IImageCachingService imageCache, IUser user, bool isLoginFacebook, string send_cd_time, int send_interval)
        {
            data = friend;
            this.user = user;
            rankLabel.text = friend.rank.ToString();
            nameLabel.text = friend.name;
            starsLabel.text = friend.stars.ToString();
            levelLabel.text = friend.level.ToString();

            Sprite head = friend.head;
            if (head == null && isLoginFacebook && !string.IsNullOrEmpty(friend.fb_id) && imageCache != null)
            {
                head = imageCache.GetImage("fb" + friend.fb_id);
            }
            picture.sprite2D = head;
            if (!string.IsNullOrEmpty(friend.banner))
            {
                bannerSprite.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>("RankBanner/" + friend.banner);
            }

            bool isLocal = friend.is_local;
            sendButton.SetActive(!isLocal);
            deleteButton.SetActive(!isLocal);
            cdLabel.gameObject.SetActive(false);
            yes_receive.gameObject.SetActive(isLocal && user.recieve_heart == 1);
            not_receive.gameObject.SetActive(isLocal && user.recieve_heart != 1);
        }

        public IEnumerator RefreshCD(DateTime lastSendTime, int send_interval)
        {
            if (data != null && data.is_local)
            {
                yield break;
            }
            DateTime ready = lastSendTime.AddHours(send_interval);
            while (true)
            {
                TimeSpan left = ready - DateTime.Now;
                if (left <= TimeSpan.Zero)
                {
                    sendButton.SetActive(true);
                    cdLabel.gameObject.SetActive(false);
                    yield break;
                }
                sendButton.SetActive(false);
                cdLabel.gameObject.SetActive(true);
                cdLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
                yield return new WaitForSeconds(1f);
            }
        }

        public void PlayFriendPointAni(int send_interval)
        {
            if (friendPointAni != null)
            {
                friendPointAni.Play();
            }
            StopAllCoroutines();
            StartCoroutine(RefreshCD(DateTime.Now, send_interval));
        }

        public void OnSendHeart()
        {
            RankView rankView = GetComponentInParent<RankView>();
            if (rankView != null)
            {
                rankView.OnSendHeart(this);
            }
        }

        public void OnDeleteFriend()
        {
            RankView rankView = GetComponentInParent<RankView>();
            if (rankView != null)
            {
                rankView.OnDeleteFriend(this);
            }
        }

        public void OnReceiveHeart()
        {
            RankView rankView = GetComponentInParent<RankView>();
            if (rankView != null)
            {
                rankView.OnRecieveHeart(this);
            }
        }
    }
}
