/*
 * View contract for the activity reward screen. It raises onClose, and raises onGetAward with the
 * chosen NewActivityItemConfig. RefreshItems fills it from a config list, localization, a reward
 * dictionary and mission data.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{

	public interface IActivityRewardView : IWireableView, IMediatableView
	{
		event Action onClose;

		event Action<NewActivityItemConfig> onGetAward;

		void RefreshItems(List<NewActivityItemConfig>configlist, ILocalizationService local, IRewardDic rewdic, ActivityRewardMissionData missionData);
		void DelayDestotyTrbGrid();
	}
}
