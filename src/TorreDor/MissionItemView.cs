/*
 * Shows one mission row and forwards its buttons. SetMissionInfo unpacks the stored mission value
 * as state = value / 1000 and progress = value % 1000, so 2007 is state 2 with progress 7. It then
 * switches sprites, labels and buttons on that state. Rows with goal type 17 have no progress bar
 * and show a link button while in state 0; other rows show progress against goalPara1. The owner
 * sets the getAward and LinkTo callbacks, which receive the config and reward stored by the last
 * SetMissionInfo call.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor
{
	public class MissionItemView : MonoBehaviour
	{
		public UISprite itemIcon;

		public UILabel num;

		public UILabel desc;

		public UILabel goalLabel;

		public UILabel getLabel;

        public UILabel completeLabel;

		public UISprite overSprite;

		public UISprite itemBg;

        public UISprite iconBg;

		public UISprite progress;

		public GameObject getBt;

        public UISprite corner;
        public GameObject LinkBt;

        public System.Action<IMissionConfig, IReward> getAward;

        public System.Action<IMissionConfig> LinkTo;

		private IReward reward;

		private IMissionConfig missionConfigs;

		public void SetMissionInfo(IMissionConfig missionConfigs, int missionData, IReward reward, string goal_title)
		{
            if (missionConfigs.goalType != 17)
            {
                LinkBt.SetActive(false);
                corner.gameObject.SetActive(false);
                // Negative values are treated as 0, which means state 0 with no progress.
                missionData = ((missionData < 0) ? 0 : missionData);
                this.reward = reward;
                this.missionConfigs = missionConfigs;
                int missionState = missionData / 1000;
                int progressCount = missionData % 1000;
                desc.text = missionConfigs.missionName;
                this.num.text = "x" + reward.GetMissionRewardNum(missionConfigs);
                itemIcon.spriteName = reward.icon;
                // For example, progress 7 with goalPara1 10 shows "7/10" and fills the bar to 0.7.
                goalLabel.text = string.Concat(progressCount, "/", missionConfigs.goalPara1);
                progress.fillAmount = (float)progressCount / (float)missionConfigs.goalPara1;
                // The bar shows only in state 0; any non-zero state shows the over sprite and the
                // get button instead.
                progress.transform.parent.gameObject.SetActive(missionState == 0);
                overSprite.gameObject.SetActive(missionState != 0);
                getBt.gameObject.SetActive(missionState != 0);
                getLabel.text = ModelInstance.Instance.localizationService.GetText("mission_getbutton");
                completeLabel.text = ModelInstance.Instance.localizationService.GetText("mission_already_get");
                // State 1 shows the get label; state 0 and states 2 and up show the already-got
                // label.
                if (missionState == 1)
                {
                    completeLabel.gameObject.SetActive(false);
                    getLabel.gameObject.SetActive(true);
                }
                else
                {
                    getLabel.gameObject.SetActive(false);
                    completeLabel.gameObject.SetActive(true);
                }
                // The collider is enabled only in state 1, so the gray button of other states
                // cannot be pressed.
                getBt.GetComponentInChildren<BoxCollider>().enabled = (missionState == 1);
                getBt.GetComponent<UISprite>().spriteName = ((missionState == 1) ? "common_button_pink" : "common_button_gray");
                itemBg.spriteName = ((missionState == 0) ? "activityrewardItemBg" : "activityrewardItemBg1");
            }
            else
            {
                missionData = ((missionData < 0) ? 0 : missionData);
                this.reward = reward;
                this.missionConfigs = missionConfigs;
                int missionState = missionData / 1000;
                int progressCount = missionData % 1000;
                desc.text = missionConfigs.missionName;
                this.num.text = "x" + reward.GetMissionRewardNum(missionConfigs);
                itemIcon.spriteName = reward.icon;
                progress.transform.parent.gameObject.SetActive(false);
                overSprite.gameObject.SetActive(missionState!=0);
                // State 1 shows the get button and state 0 the link button; states 2 and up show
                // neither.
                getBt.gameObject.SetActive(missionState==1);
                LinkBt.SetActive(missionState==0);
                corner.gameObject.SetActive(true);
                itemBg.spriteName = ((missionState == 0) ? "friend_text_bg" : "friend_text_bg0");
                getBt.GetComponent<UISprite>().spriteName = ((missionState == 1) ? "common_button_pink" : "common_button_gray");
                iconBg.spriteName = "bg_orange";
            }
		}

		public void OnGetAward()
		{
			if(getAward != null)
            {
                DefaultButton.audioService.Play(AudioId.NeutralButtonReal);

                // The click sound plays before the lock check, so it is heard even when a locked
                // press is dropped.
                if (!NGUIMask.CurrentInstance.LockUI(1f))
                {
                    return;
                }
                StartCoroutine(DelayInvoke());
            }
		}
        private IEnumerator DelayInvoke()
        {
            // The award callback fires 0.4 seconds after the press, with whatever mission and
            // reward were last set on this row.
            yield return new WaitForSeconds(0.4f);
            getAward(missionConfigs, reward);
        }

        public void OnGoToLink()
        {
            if (LinkTo != null)
            {
                DefaultButton.audioService.Play(AudioId.NeutralButtonReal);
                LinkTo(missionConfigs);
            }
        }
	}
}
