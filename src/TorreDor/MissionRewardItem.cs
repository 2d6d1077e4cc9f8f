/*
 * Fills one row of the bulk award list: the mission name as description, an "x"-prefixed amount
 * from GetMissionRewardNum, and the reward icon on both icon sprites.
 */
using UnityEngine;

namespace TorreDor
{
	public class MissionRewardItem : MonoBehaviour
	{
		public UISprite itemIcon;

		public UISprite itemIconS;

		public UILabel num;

		public UILabel desc;

		public void SetRewardInfo(IReward reward, string descStr, IMissionConfig missionConfig)
		{
			this.desc.text = descStr;
            this.num.text = "x" + reward.GetMissionRewardNum(missionConfig);
			this.itemIcon.spriteName = reward.icon;
			this.itemIconS.spriteName = reward.icon;
		}
	}
}
