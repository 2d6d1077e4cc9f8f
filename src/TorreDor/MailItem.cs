/*
 * Fills one mailbox row from a MailData. The mail id, sender id and time are copied onto the
 * component, one action button is chosen by mail type, and then either a reward icon with its
 * count or the sender's picture is shown, followed by the date, name and description. A picture
 * comes from an atlas sprite, a loaded texture, a cached friend image, or a DHead prefab
 * instantiated under DynRoot, which is emptied before a new head goes in. CountDown treats time as
 * a counter and passes the row to its MailView once it runs out.
 */
using UnityEngine;
using calmefen;
using Spine.Unity;


namespace TorreDor
{
    public class MailItem : MonoBehaviour
    {
        public GameObject receiveHeartBtn;
        public GameObject sendHeartBtn;

        public UILabel time_label;
        public UILabel name_label;
        public UILabel desc_label;
        public UILabel reward_num;
        public MailView target;
        public UI2DSprite fb_picture;
        public UITexture localPicture;
        public UISprite rewardPic;
        public UISprite reward_bg;
        public UITexture rewardTexture;
        public UITexture headTexture;
        public GameObject rewardNode;
        public GameObject friendAddBtn;
        public Transform DynRoot;


        [HideInInspector]
        public string mid;
        [HideInInspector]
        public string uid;
        [HideInInspector]
        public int time;
        [HideInInspector]
        public MailData mailData;

        /// <summary>
        /// Resets only the data fields; labels, textures and DynRoot children keep whatever the
        /// last Init set.
        /// </summary>
        public void Clear()
        {
            mailData = null;
            time = 0;
            uid = "";
            mid = "";
        }

        /// <summary>
        /// All four controls are hidden first, and then at most one is shown. An unrecognised type,
        /// including null, leaves the row with no button.
        /// </summary>
        private void SetBtnState(string type)
        {
            receiveHeartBtn.SetActive(false);
            sendHeartBtn.SetActive(false);
            rewardNode.SetActive(false);
            friendAddBtn.SetActive(false);
            if (type == "ask_heart")
            {
                sendHeartBtn.SetActive(true);
            }
            else if (type == "heart")
            {
                receiveHeartBtn.SetActive(true);
            }
            else if (type == "reward")
            {
                rewardNode.SetActive(true);
            }
            else if (type == "friend")
            {
                friendAddBtn.SetActive(true);
            }
        }

        public void Init(MailData data, IImageCachingService imageCache, IUser user)
        {
            mailData = data;
            this.mid = data.mid;
            this.time = data.time;
            this.uid = data.sender;
            SetBtnState(data.type);

            // For reward mail, the friend picture, the local head texture and any spawned dynamic
            // head are cleared, so nothing from a previous Init shows through.
            if (data.reward != null)
            {
                fb_picture.sprite2D = null;

                localPicture.mainTexture = null;
                NGUITools.DestroyChildren(DynRoot);
                // An icon found in rewardPic's atlas takes priority. Otherwise the icon name
                // selects a DynHead prefab, an avatar head or banner texture, or a generic reward
                // texture, and the last two are loaded from mail_texture/.
                if (HasSprite(data.reward.icon))
                {
                    rewardPic.spriteName = data.reward.icon;

                    rewardTexture.mainTexture = null;
                    headTexture.mainTexture = null;
                }
                else
                {
                    rewardPic.spriteName = "";

                    if (data.reward.icon.StartsWith("DynHead"))
                    {
                        int headId = 0;
                        // Takes the text after the first underscore as the head id. For example,
                        // "DynHead_10005" gives 10005, and 10005 % 10000 = 5 loads
                        // Prefabs/DHead/DHead_5. A failed parse gives 0, which is raised to 1.
                        int.TryParse(data.reward.icon.Split('_')[1], out headId);
                        if (headId == 0)
                        {
                            headId = 1;
                        }
                        AddAvatarMaxTo(headId % 10000, DynRoot);
                    }
                    else if (RewardHelper.IsAvatarHead(data.reward.type) || RewardHelper.IsAvatarBanner(data.reward.type))
                    {
                        headTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/" + data.reward.icon);
                        rewardTexture.mainTexture = null;
                        reward_bg.spriteName = "";
                    }
                    else
                    {
                        rewardTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/" + data.reward.icon);
                        headTexture.mainTexture = null;
                    }
                }
                // A positive count on the mail overrides the reward's own count. For example, num
                // 3 shows "X 3" whatever reward.num holds.
                if (data.num > 0)
                {
                    reward_num.text = "X " + data.num;
                }
                else
                {
                    reward_num.text = "X " + data.reward.num;
                }
            }
            else
            {
                rewardTexture.mainTexture = null;
                rewardPic.spriteName = "";
                // For non-reward mail, the sender's picture is looked up in the image cache under
                // "fb" plus the sender id. A hit clears the local head texture and any dynamic
                // head.
                var tfriend = imageCache.GetImage("fb" + data.sender);
                if (tfriend != null)
                {
                    fb_picture.sprite2D = tfriend;
                    localPicture.mainTexture = null;
                    NGUITools.DestroyChildren(DynRoot);
                }
                else
                {
                    fb_picture.sprite2D = null;
                    if (data.avatar != null && data.avatar != "")
                    {
                        int avatarValue = 0;
                        // Avatar values below 10000 load the static texture head_<avatar>, while
                        // 10000 and above spawn a dynamic head; for example, 10023 gives DHead_23.
                        // An unparsable or zero value becomes 1 and takes the texture path. A null
                        // or empty avatar changes nothing here, so the earlier local picture and
                        // DynRoot children stay.
                        int.TryParse(data.avatar, out avatarValue);
                        if (avatarValue == 0)
                        {
                            avatarValue = 1;
                        }
                        if (avatarValue < 10000)
                        {
                            NGUITools.DestroyChildren(DynRoot);
                            localPicture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/head_" + avatarValue);
                        }
                        else
                        {
                            localPicture.mainTexture = null;
                            NGUITools.DestroyChildren(DynRoot);
                            AddAvatarMaxTo(avatarValue % 10000, DynRoot);
                        }
                    }
                }
            }
            // The stored time is read as Unix seconds to build the date label.
            var datetime_mail_time = DateTimeUtil.DateTimeFromUnixTimestampSeconds(this.time);
            time_label.text = DateTimeUtil.GetDateString(datetime_mail_time);
            name_label.text = data.showName;
            desc_label.text = data.desc;
        }

        private void AddAvatarMaxTo(int head_id, Transform parent)
        {
            string headDynPath = "Prefabs/DHead/DHead_" + head_id.ToString();
            var newHeadDynObj = GameObject.Instantiate(ResourcesEx.LoadResourcesOrLocal(headDynPath) as GameObject);
            // The new head is parented under the given transform with its local position and scale
            // reset, and is named by its id.
            newHeadDynObj.transform.SetParent(parent);
            newHeadDynObj.transform.localPosition = Vector3.zero;
            newHeadDynObj.transform.localScale = Vector3.one;
            newHeadDynObj.gameObject.SetActive(true);
            newHeadDynObj.name = head_id.ToString();
            // Puts the head's mesh on the HUD sorting layer at order 12 and loops icon_animation
            // on track 0. If the SkeletonAnimation or MeshRenderer is missing, the access throws
            // and is only logged, and the head stays in place without animation.
            try
            {
                var skeletion = newHeadDynObj.GetComponent<SkeletonAnimation>();
                var mesh = newHeadDynObj.GetComponent<MeshRenderer>();
                mesh.sortingLayerName = "HUD";
                mesh.sortingOrder = 12;
                skeletion.state.SetAnimation(0, "icon_animation", true);
            }
            catch (System.Exception)
            {
                Log.Error("DynHead spine animation " + headDynPath, "");
            }
        }

        private bool HasSprite(string spriteName)
        {
            // True when rewardPic's atlas holds a sprite with exactly this name.
            var sprite = rewardPic.atlas.GetSprite(spriteName);
            if (sprite != null)
            {
                return true;
            }
            return false;

        }

        void CountDown()
        {

            // The first check reports a row that is already at or below zero without decrementing
            // it. The second check reports as soon as a decrement reaches zero; for example, time
            // 1 becomes 0 and TiemOut runs on this same call. CancelInvoke stops every pending
            // Invoke on this component, so no further calls arrive.
            if (time <= 0)
            {
                this.CancelInvoke();
                target.TiemOut(this);
                return;
            }
            time--;
            if (time <= 0)
            {
                this.CancelInvoke();
                target.TiemOut(this);
            }

        }
    }
}
