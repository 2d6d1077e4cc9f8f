/*
 * One invite reward on the share screen. Set shows the reward (icon and count), what it takes (the
 * award's num) and whether it is done, to be taken or not yet reached; index is its place in the
 * list, by which a press on its button asks the ShareView above it for the reward (an invite-count
 * reward when it is one of the view's numAwards, else a friend-level reward).
 */
using UnityEngine;

namespace TorreDor
{
    public class ShareAwardView : MonoBehaviour
    {
        public UISprite icon;
        public UILabel numLabel;
        public UILabel needLabel;
        public GameObject getButton;
        public GameObject finishMark;

        [HideInInspector]
        public int index;

        public void Set(ShareAward award, int index)
        {
            this.index = index;
            if (award.award != null)
            {
                icon.spriteName = award.award.icon;
                numLabel.text = "x" + award.award.num;
            }
            needLabel.text = award.num.ToString();
            getButton.SetActive(award.state == ShareAward.State.Avilable);
            finishMark.SetActive(award.state == ShareAward.State.Finish);
        }

        public void OnClick()
        {
            ShareView shareView = GetComponentInParent<ShareView>();
            if (shareView != null && System.Array.IndexOf(shareView.numAwards, this) >= 0)
            {
                shareView.OnClidkNumAward(this);
            }
            else if (shareView != null)
            {
                shareView.OnClickLevelAward(this);
            }
        }
    }
}
