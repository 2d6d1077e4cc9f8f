/*
 * Drives the mission panel. It builds rows for daily and united missions and one tab for each
 * enabled purchase, spending or collection activity, then fills the content area for whichever tab
 * is selected. Claims grey out or hide their rows and raise events, and outside code uses those
 * events to grant rewards and recount. SetMissionList must run before InitTabs, because the tab
 * counters and every row builder read the mission data, reward dictionary and localization service
 * it stores. OnMission toggles the panel with one clip played forward or backward, and the claim
 * handlers find rows through three id-keyed dictionaries that the builders fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class MissionView : WireableView, IMissionView
	{
		/// <summary>
		/// Set from outside and read only by SetMissionList, which hands it to rows whose stored
		/// value is 1000 or more.
		/// </summary>
		public string timeTitleStr
		{
			private get;
			set;
		}

		/// <summary>
		/// Row text that SetMissionList hands to missions whose stored value is below 1000.
		/// </summary>
		public string progressStr
		{
			private get;
			set;
		}

		public string missionAwardStr
		{
			private get;
			set;
		}

		/// <summary>
		/// Keeps the backdrop hidden until OnMission opens the panel.
		/// </summary>
		private void Start()
		{
			this.bg.SetActive(false);
		}

		/// <summary>
		/// Runs on every open. It shows the daily list, then sets doFresh to false, overriding the
		/// true that ShowDailyList just set, so FixedUpdate does not refresh the countdown until
		/// ShowDailyList runs again.
		/// </summary>
		private void Init()
		{
			this.ShowDailyList();
			this.missionNode.SetActive(true);
			this.doFresh = false;
			this.lastFreshTime = 0f;
		}

		/// <summary>
		/// Runs on close. It unhooks TabOnClick from each tab before destroying the tab objects, so
		/// no handler outlives its tab, and zeroes the row counters. Stopping countdown refreshes
		/// and raising onCancel happen only when the 0.4 s UI lock is granted.
		/// </summary>
		private void Clear()
		{
			foreach (PayCheckTab tab in this.payCheckTabs)
			{
				tab.onClick -= new Action<PayCheckTab>(this.TabOnClick);
			}
			this.payCheckTabs.Clear();
			NGUITools.DestroyChildren(this.tabGrid.transform);
			this.normalMissionNum = 0;
			this.dailyMissionNum = 0;
			if (!this.LockUI(0.4f))
			{
				return;
			}
			this.doFresh = false;
			this.onCancel();
		}

		/// <summary>
		/// Closes the panel only while it is open and the 0.4 s lock is granted; opening is left to
		/// OnMission.
		/// </summary>
		public void OnEsc()
		{
			if (!this.LockUI(0.4f))
			{
				return;
			}
			if (this.isOpen)
			{
				// Plays the opening clip backwards: a speed of -1 starting at the clip's full
				// length runs it once from the last frame to the first.
				this.animationController["Mission"].speed = -1f;
				this.animationController["Mission"].time = this.animationController["Mission"].length;
				this.animationController.wrapMode = WrapMode.Once;
				this.animationController.Play("Mission");
				this.isOpen = false;
				this.Clear();
				// The backdrop hides after 0.5 s and the map is re-enabled after 0.3 s, so both
				// happen during or just after the reverse clip.
				base.StartCoroutine(base.DelayInvoke(delegate
				{
					this.bg.SetActive(false);
				}, 0.5f));
				Loom.QueueOnMainThread(delegate
				{
					this.onEnableMap(true);
				}, 0.3f);
				// Restores the narrow shader clip band that InitTabs replaced.
				this.ResetClip();
			}
		}

		/// <summary>
		/// Switches the content area to the list for the clicked tab, and ignores a click on the
		/// tab already selected. Every switch first destroys the rows in normalGrid, so each
		/// non-daily tab rebuilds its rows from current data; daily rows live in dailyGrid and are
		/// only shown or hidden.
		/// </summary>
		public void TabOnClick(PayCheckTab tab)
		{
			if (this.currentTab == tab)
			{
				return;
			}
			NGUITools.DestroyChildren(this.normalGrid.transform);
			switch (tab.tabType)
			{
			case EPayTabType.DailyMission:
				this.dailyGrid.gameObject.SetActive(true);
				this.normalGrid.gameObject.SetActive(false);
				// Daily missions show the reset countdown; every other tab shows costCheckLabel
				// instead.
				this.ShowTimeLabel(true);
				this.scrollView.ResetPosition();
				break;
			case EPayTabType.PaySingle:
				this.dailyGrid.gameObject.SetActive(false);
				this.normalGrid.gameObject.SetActive(true);
				this.ShowSinglePayCheck();
				this.costCheckLabel.text = this.localService.GetText("single_paycheck_tips", new object[0]);
				this.ShowTimeLabel(false);
				break;
			case EPayTabType.PayTotal:
				this.dailyGrid.gameObject.SetActive(false);
				this.normalGrid.gameObject.SetActive(true);
				this.ShowTotalPayCheck();
				this.costCheckLabel.text = this.localService.GetText("total_paycheck_tips", new object[0]);
				this.ShowTimeLabel(false);
				break;
			case EPayTabType.CostTotal:
				this.dailyGrid.gameObject.SetActive(false);
				this.normalGrid.gameObject.SetActive(true);
				this.ShowTotalCostCheck(tab);
				this.ShowTimeLabel(false);
				break;
			case EPayTabType.TotalCollect:
				this.dailyGrid.gameObject.SetActive(false);
				this.normalGrid.gameObject.SetActive(true);
				this.ShowTotalCollect();
				this.ShowTimeLabel(false);
				break;
			}
			// Selection state moves last, after the new content has been built.
			this.SwitchTab(tab);
		}

		/// <summary>
		/// Builds one row for each item of type 1 under the single-charge control id.
		/// </summary>
		private void ShowSinglePayCheck()
		{
			foreach (PayCheckItemConfig current in this.payCheckConfigList.GetItemDataByType(1, this.activityConfig.chargeSingleControlId))
			{
				int missionData = this.payCheckMissionData.GetMissionData(current.id);
				GameObject gameObject = NGUITools.AddChild(this.normalGrid.gameObject, this.payCheckPrefab);
                // The row name is the config id plus a band offset chosen from the stored value:
                // below 1000000 adds 2000, below 2000000 adds 1000, otherwise 3000. For id 7 with
                // value 1500000 the name is "1007".
                gameObject.name = (current.id + ((missionData < 1000000) ? 2000 : ((missionData < 2000000) ? 1000 : 3000))).ToString();
                // Uses the indexer, so a repeated id points at the newest row; the claim handler
                // finds rows only through this dictionary.
                this.paycheckMissionDic[current.id] = gameObject;
				PayCheckMissionItemView rowView = gameObject.GetComponent<PayCheckMissionItemView>();
				// The row calls back into OnGetPayCheckAward when it is claimed.
				rowView.getAward = new Action<PayCheckItemConfig, List<IReward>>(this.OnGetPayCheckAward);
				current.tipstring = this.localService.GetText(current.tips, new object[0]);
				List<IReward> rewards = new List<IReward>();
				// Each mail id is resolved to its mail and then to the reward named by that mail's
				// reward_id, so the reward list follows the order of mailIds.
				foreach (string mailId in current.mailIds)
				{
					rewards.Add(this.rewardDic.GetItemByID(ModelInstance.Instance.localMailDic.GetMailByID(mailId).reward_id));
				}
				rowView.SetMissionInfo(current, missionData, rewards);
			}
			this.normalGrid.Reposition();
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Same row building as ShowSinglePayCheck, for type 2 items under the total-charge control
		/// id.
		/// </summary>
		private void ShowTotalPayCheck()
		{
			foreach (PayCheckItemConfig current in this.payCheckConfigList.GetItemDataByType(2, this.activityConfig.chargeTotalControlId))
			{
				int missionData = this.payCheckMissionData.GetMissionData(current.id);
				GameObject gameObject = NGUITools.AddChild(this.normalGrid.gameObject, this.payCheckPrefab);
                gameObject.name = (current.id + ((missionData < 1000000) ? 2000 : ((missionData < 2000000) ? 1000 : 3000))).ToString();
                this.paycheckMissionDic[current.id] = gameObject;
				PayCheckMissionItemView rowView = gameObject.GetComponent<PayCheckMissionItemView>();
				rowView.getAward = new Action<PayCheckItemConfig, List<IReward>>(this.OnGetPayCheckAward);
				current.tipstring = this.localService.GetText(current.tips, new object[0]);
				List<IReward> rewards = new List<IReward>();
				foreach (string mailId in current.mailIds)
				{
					rewards.Add(this.rewardDic.GetItemByID(ModelInstance.Instance.localMailDic.GetMailByID(mailId).reward_id));
				}
				rowView.SetMissionInfo(current, missionData, rewards);
			}
			this.normalGrid.Reposition();
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Builds rows only for the cost group whose key equals the tab's costTypeId, and the tips
		/// key ends in that id, so id 3 reads "cost_paycheck_tips_3". If no group matches, the grid
		/// stays empty and the label keeps its previous text.
		/// </summary>
		private void ShowTotalCostCheck(PayCheckTab tab)
		{
			foreach (KeyValuePair<int, List<PayCheckItemConfig>> current in this.payCheckConfigList.GetItemDataCostType())
			{
				if (current.Key == tab.costTypeId)
				{
					foreach (PayCheckItemConfig itemConfig in current.Value)
					{
						int missionData = this.payCheckMissionData.GetMissionData(itemConfig.id);
						GameObject gameObject = NGUITools.AddChild(this.normalGrid.gameObject, this.payCheckPrefab);
                        gameObject.name = (itemConfig.id + ((missionData < 1000000) ? 2000 : ((missionData < 2000000) ? 1000 : 3000))).ToString();
                        this.paycheckMissionDic[itemConfig.id] = gameObject;
						PayCheckMissionItemView rowView = gameObject.GetComponent<PayCheckMissionItemView>();
						rowView.getAward = new Action<PayCheckItemConfig, List<IReward>>(this.OnGetPayCheckAward);
						itemConfig.tipstring = this.localService.GetText(itemConfig.tips, new object[0]);
						List<IReward> rewards = new List<IReward>();
						foreach (string mailId in itemConfig.mailIds)
						{
							rewards.Add(this.rewardDic.GetItemByID(ModelInstance.Instance.localMailDic.GetMailByID(mailId).reward_id));
						}
						rowView.SetMissionInfo(itemConfig, missionData, rewards);
					}
					this.costCheckLabel.text = this.localService.GetText("cost_paycheck_tips_" + tab.costTypeId, new object[0]);
				}
			}
			this.normalGrid.Reposition();
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Lists collection items in config order but stops after the first item whose stored value
		/// is below 2000000, and that item is included. For values 2500000, 2100000, 1500000 and
		/// 900000, three rows appear.
		/// </summary>
		private void ShowTotalCollect()
		{
			List<TotalCollectItemConfig> configByControlId = this.totalCollectConfigList.GetConfigByControlId(this.activityConfig.totalCollectControlId);
			bool isFirstNoIOS = true;
			foreach (TotalCollectItemConfig current in configByControlId)
			{
				int missionData = this.totalCollectMissionData.GetMissionData(current.id);
				GameObject gameObject = NGUITools.AddChild(this.normalGrid.gameObject, this.totalCollectPrefab);
                gameObject.name = (current.id + ((missionData < 1000000) ? 2000 : ((missionData < 2000000) ? 1000 : 3000))).ToString();
                this.totalCollectMissionDic[current.id] = gameObject;
				TotalCollectMissionItemView rowView = gameObject.GetComponent<TotalCollectMissionItemView>();
				// Claiming opens the chest picker through OnGetPayCheckAward_Collect; a diamond
				// spend goes to OnAddDiamondCollect.
				rowView.getAward = new Action<TotalCollectItemConfig, IReward>(this.OnGetPayCheckAward_Collect);
				rowView.addDiamond = new Action<TotalCollectItemConfig, int>(this.OnAddDiamondCollect);
				// The tip text is formatted with the item price as its only argument.
				current.tipstring = this.localService.GetText(current.tips, new object[]
				{
					current.price
				});
				IReward itemByID = this.rewardDic.GetItemByID(ModelInstance.Instance.localMailDic.GetMailByID(current.mailId).reward_id);
				rowView.SetMissionInfo(current, missionData, itemByID, isFirstNoIOS);
				if (missionData < 2000000)
				{
					isFirstNoIOS = false;
					break;
				}
			}
			this.costCheckLabel.text = this.localService.GetText("total_collect_tips_" + this.activityConfig.totalCollectControlId, new object[0]);
			this.normalGrid.Reposition();
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Rebuilds the collection rows from scratch, which HideSeke does after a chest claim
		/// changes the stored values.
		/// </summary>
		public void RefreshTotalCollect()
		{
			NGUITools.DestroyChildren(this.normalGrid.transform);
			this.ShowTotalCollect();
		}

		/// <summary>
		/// Needs currentTab to be set, which InitTabs does.
		/// </summary>
		public void RefreshTabNum()
		{
			this.currentTab.RefreshNum();
		}

		/// <summary>
		/// Creates the tab strip. The daily tab always exists and starts selected. Each activity
		/// tab appears only when the activity config enables it and at least one item backs it. Tab
		/// counters come from the data objects that SetMissionList stored, so that call must come
		/// first. Every tab goes into payCheckTabs so that Clear can unhook it.
		/// </summary>
		public void InitTabs(IPayCheckActivityConfigList payConfigList, ITotalCollectActivityConfigList totalCollectList, IActivityConfig activity, ILocalizationService local)
		{
			this.activityConfig = activity;
			this.payCheckConfigList = payConfigList;
			this.totalCollectConfigList = totalCollectList;
			GameObject dailyTabObject = NGUITools.AddChild(this.tabGrid.gameObject, this.tabPrefab);
			PayCheckTab tab = dailyTabObject.GetComponent<PayCheckTab>();
			tab.InitTab(local.GetText("mission_dailytap", new object[0]), this.missionData.GetRewardCount(this.missionConfigs.DailyMissionConfigs), EPayTabType.DailyMission);
			tab.onClick += new Action<PayCheckTab>(this.TabOnClick);
			this.currentTab = tab;
			tab.SetTabState(EPayCheckTabState.Selected);
			this.payCheckTabs.Add(tab);
			if (this.activityConfig.chargeSingle)
			{
				List<PayCheckItemConfig> singleChargeItems = payConfigList.GetItemDataByType(1, this.activityConfig.chargeSingleControlId);
				if (singleChargeItems.Count > 0)
				{
					GameObject singleTabObject = NGUITools.AddChild(this.tabGrid.gameObject, this.tabPrefab);
					tab = singleTabObject.GetComponent<PayCheckTab>();
					tab.InitTab(local.GetText("mission_paycheck_singletap", new object[0]), this.payCheckMissionData.GetRewardCount(singleChargeItems), EPayTabType.PaySingle);
					tab.onClick += new Action<PayCheckTab>(this.TabOnClick);
					tab.SetTabState(EPayCheckTabState.Unselected);
					this.payCheckTabs.Add(tab);
				}
			}
			if (this.activityConfig.chargeTotal)
			{
				List<PayCheckItemConfig> totalChargeItems = payConfigList.GetItemDataByType(2, this.activityConfig.chargeTotalControlId);
				if (totalChargeItems.Count > 0)
				{
					GameObject totalTabObject = NGUITools.AddChild(this.tabGrid.gameObject, this.tabPrefab);
					tab = totalTabObject.GetComponent<PayCheckTab>();
					tab.InitTab(local.GetText("mission_paycheck_totaltap", new object[0]), this.payCheckMissionData.GetRewardCount(totalChargeItems), EPayTabType.PayTotal);
					tab.onClick += new Action<PayCheckTab>(this.TabOnClick);
					tab.SetTabState(EPayCheckTabState.Unselected);
					this.payCheckTabs.Add(tab);
				}
			}
			// costTabNumber counts positions in CostTotalControlIds, not created tabs: for ids [7, 9] where
			// only 9 has items, the single tab reads "mission_costcheck_2".
			int costTabNumber = 1;
			if (this.activityConfig.costTotal)
			{
				Dictionary<int, List<PayCheckItemConfig>> itemDataCostType = payConfigList.GetItemDataCostType();
				if (itemDataCostType.Count > 0)
				{
					foreach (int controlId in this.activityConfig.CostTotalControlIds)
					{
						foreach (KeyValuePair<int, List<PayCheckItemConfig>> costGroup in itemDataCostType)
						{
							if (controlId == costGroup.Key)
							{
								GameObject costTabObject = NGUITools.AddChild(this.tabGrid.gameObject, this.tabPrefab);
								tab = costTabObject.GetComponent<PayCheckTab>();
								tab.InitTab(local.GetText("mission_costcheck_" + costTabNumber, new object[0]), this.payCheckMissionData.GetRewardCount(costGroup.Value), EPayTabType.CostTotal);
								tab.costTypeId = costGroup.Key;
								tab.onClick += new Action<PayCheckTab>(this.TabOnClick);
								tab.SetTabState(EPayCheckTabState.Unselected);
								this.payCheckTabs.Add(tab);
							}
						}
						costTabNumber++;
					}
				}
			}
			// The collection tab also requires the player's maxLevelIndex to reach
			// totalCollectMinLevelId.
			if (this.activityConfig.totalCollect && ModelInstance.Instance.user.maxLevelIndex >= ModelInstance.Instance.acitivtyConfigService.totalCollectMinLevelId)
			{
				List<TotalCollectItemConfig> configByControlId = this.totalCollectConfigList.GetConfigByControlId(this.activityConfig.totalCollectControlId);
				if (configByControlId.Count > 0)
				{
					GameObject collectTabObject = NGUITools.AddChild(this.tabGrid.gameObject, this.tabPrefab);
					tab = collectTabObject.GetComponent<PayCheckTab>();
					tab.InitTab(local.GetText("mission_collect_totaltap", new object[0]), this.totalCollectMissionData.GetRewardCount(configByControlId), EPayTabType.TotalCollect);
					tab.onClick += new Action<PayCheckTab>(this.TabOnClick);
					tab.SetTabState(EPayCheckTabState.Unselected);
					this.payCheckTabs.Add(tab);
				}
			}
			// The next lines turn the scroll panel's clip region into corner points and publish
			// them as the global shader vector clipRange. NGUI's finalClipRegion holds centre x, y
			// and size z, w, from which the topLeft and bottomRight corners are worked out.
			Vector3 topLeft = Vector3.zero;
			Vector3 bottomRight = Vector3.zero;
			topLeft.x = this.scrollView.panel.finalClipRegion.x - this.scrollView.panel.finalClipRegion.z / 2f;
			topLeft.y = this.scrollView.panel.finalClipRegion.y + this.scrollView.panel.finalClipRegion.w / 2f;
			bottomRight.x = this.scrollView.panel.finalClipRegion.x + this.scrollView.panel.finalClipRegion.z / 2f;
			bottomRight.y = this.scrollView.panel.finalClipRegion.y - this.scrollView.panel.finalClipRegion.w / 2f;
			// Both corners shift by the scroll view's local position and by fixed offsets of -100
			// and -180. A region centred at 0,0 with size 600×800 and a local position of 0,0
			// gives (-400, 220, 200, -580).
			Vector4 clipRange = new Vector4(topLeft.x + this.scrollView.transform.localPosition.x - 100f, topLeft.y + this.scrollView.transform.localPosition.y - 180f, bottomRight.x + this.scrollView.transform.localPosition.x - 100f, bottomRight.y + this.scrollView.transform.localPosition.y - 180f);
			// Scales by the root scale and by the scale of the scroll view's fourth ancestor, so
			// the scroll view must have at least four parents above it; a shorter chain throws.
			clipRange = this.scrollView.transform.root.localScale.x * this.scrollView.transform.parent.parent.parent.parent.localScale.x * clipRange;
			Debug.Log("pos = " + clipRange);
			// Both x values move by 2000, so the example above becomes (1600, 220, 2200, -580) at
			// scale 1.
			clipRange = new Vector4(2000f, 0f, 2000f, 0f) + clipRange;
			Shader.SetGlobalVector("clipRange", clipRange);
			this.tabGrid.Reposition();
		}

		/// <summary>
		/// Sets clipRange to the fixed band used while the panel is closed; every close path calls
		/// this.
		/// </summary>
		public void ResetClip()
		{
			Shader.SetGlobalVector("clipRange", new Vector4(1990f, 10f, 2010f, -10f));
		}

		/// <summary>
		/// Toggles the panel after a 0.8 s lock and a 0.2 s main-thread delay. Opening shows the
		/// backdrop, resets the lists through Init, disables the map and raises onMission before
		/// the clip plays forward. Closing mirrors OnEsc but re-enables the map at once instead of
		/// after 0.3 s.
		/// </summary>
		public void OnMission()
		{
			if (!NGUIMask.CurrentInstance.LockUI(0.8f))
			{
				return;
			}
			Loom.QueueOnMainThread(delegate
			{
				if (this.isOpen)
				{
					this.onEnableMap(true);
					this.animationController["Mission"].speed = -1f;
					this.animationController["Mission"].time = this.animationController["Mission"].length;
					this.animationController.wrapMode = WrapMode.Once;
					this.animationController.Play("Mission");
					this.isOpen = false;
					this.Clear();
					base.StartCoroutine(base.DelayInvoke(delegate
					{
						this.bg.SetActive(false);
					}, 0.5f));
					this.ResetClip();
				}
				else
				{
					this.bg.SetActive(true);
					this.Init();
					this.onEnableMap(false);
					this.onMission();
					this.animationController["Mission"].speed = 1f;
					this.animationController["Mission"].time = 0f;
					this.animationController.wrapMode = WrapMode.Once;
					this.animationController.Play("Mission");
					this.isOpen = true;
					this.scrollView.ResetPosition();
				}
			}, 0.2f);
		}

		/// <summary>
		/// Stores the data sources that every later row builder and claim handler read, and
		/// recreates the three row dictionaries. It then rebuilds the daily grid from daily
		/// missions followed by united missions. It must run before InitTabs and before any tab
		/// click.
		/// </summary>
		public void SetMissionList(IMissionConfigList missionConfigs, MissionData missionData, PayCheckMissionData paycheckdata, TotalCollectMissionData collectdata, IRewardDic rewardDic, ILocalizationService localServiceParam)
		{
			this.emptyNode.SetActive(false);
			this.missionDic = new Dictionary<int, GameObject>();
			this.paycheckMissionDic = new Dictionary<int, GameObject>();
			this.totalCollectMissionDic = new Dictionary<int, GameObject>();
			this.freshList = new List<MissionItemView>();
			this.missionConfigs = missionConfigs;
			this.missionData = missionData;
			this.rewardDic = rewardDic;
			this.localService = localServiceParam;
			this.payCheckMissionData = paycheckdata;
			this.totalCollectMissionData = collectdata;
			int missionValue = 0;
			NGUITools.DestroyChildren(this.dailyGrid.transform);
			List<IMissionConfig> missions = new List<IMissionConfig>();
			missions.AddRange(missionConfigs.DailyMissionConfigs);
			missions.AddRange(missionConfigs.UnitedMissions);
			foreach (IMissionConfig mission in missions)
			{
				missionValue = missionData.GetMissionData(mission.id);
				// Missions with goalType 17 are dropped once their value reaches 2000; every other
				// mission always gets a row.
				if (mission.goalType != 17 || missionValue < 2000)
				{
					GameObject rowObject = NGUITools.AddChild(this.dailyGrid.gameObject, this.missionPrefab);
					rowObject.SetActive(true);
					MissionItemView rowView = rowObject.GetComponent<MissionItemView>();
					rowView.getAward = new Action<IMissionConfig, IReward>(this.OnGetAward);
					rowView.LinkTo = new Action<IMissionConfig>(this.OnLinkClick);
					mission.missionName = this.localService.GetText(mission.missionKey, new object[0]);
					// Rows with a value below 1000 get progressStr, and the rest get timeTitleStr.
					rowView.SetMissionInfo(mission, missionValue, rewardDic.GetItemByID(mission.packId), (missionValue < 1000) ? this.progressStr : this.timeTitleStr);
                    // The name is the id plus 2000 below 1000, plus 1000 below 2000, else plus
                    // 3000. goalType 17 rows also get a leading "0", so id 4 at value 1200 becomes
                    // "01004".
                    rowView.name = (mission.id + ((missionValue < 1000) ? 2000 : ((missionValue < 2000) ? 1000 : 3000))).ToString();
					if (mission.goalType == 17)
					{
						rowView.name = "0" + rowView.name;
					}
					this.missionDic[mission.id] = rowObject;
					// Rows with a value of 1000 or more are also collected in freshList.
					if (missionValue >= 1000)
					{
						this.freshList.Add(rowView);
					}
					// dailyMissionNum counts rows built, not rows that can be claimed.
					this.dailyMissionNum++;
				}
			}
			this.dailyGrid.repositionNow = true;
			// The empty placeholder appears only when the daily grid is shown and none of its
			// children is active; the same check runs after a claim and whenever the daily list is
			// shown.
			if (this.dailyGrid.gameObject.activeSelf)
			{
				List<Transform> childList = this.dailyGrid.GetChildList();
				bool noActiveRow = true;
				for (int i = 0; i < childList.Count; i++)
				{
					if (childList[i].gameObject.activeSelf)
					{
						noActiveRow = false;
						break;
					}
				}
				if (noActiveRow)
				{
					this.emptyNode.SetActive(true);
				}
			}
			// Writes the countdown once and starts the 20 s refresh timer from this moment.
			this.FreshTimeLabel();
			this.costCheckLabel.gameObject.SetActive(false);
		}

		private void OnLinkClick(IMissionConfig missionConfig)
		{
			this.onLinkClick(missionConfig);
		}

		/// <summary>
		/// Claim handler for pay and cost rows. It ignores unknown ids and any call while the 1.5 s
		/// lock is held. State 2 is written first. The row's callback is then cleared and its
		/// button collider disabled before the events fire, so a second tap cannot claim the same
		/// item.
		/// </summary>
		private void OnGetPayCheckAward(PayCheckItemConfig itemconfig, List<IReward> rewards)
		{
			int id = itemconfig.id;
			if (!this.paycheckMissionDic.ContainsKey(id))
			{
				return;
			}
			if (!this.LockUI(1.5f))
			{
				return;
			}
			this.payCheckMissionData.SetMissionState(id, 2);
			PayCheckMissionItemView rowView = this.paycheckMissionDic[id].GetComponent<PayCheckMissionItemView>();
			rowView.getAward = null;
            rowView.getBt.GetComponent<BoxCollider>().enabled = false;
			rowView.getBt.GetComponentInChildren<UILabel>().text = this.localService.GetText("mission_already_get", new object[0]);
			rowView.getBt.GetComponent<UISprite>().spriteName = "common_button_gray";
			this.onGetPaycheckAward(itemconfig);
			this.onRefreshMissionNum();
			this.RefreshTabNum();
		}

		/// <summary>
		/// Forwards a diamond spend on a collection row. It then writes the recount from the full
		/// collection list for the active control id into whichever tab is selected.
		/// </summary>
		private void OnAddDiamondCollect(TotalCollectItemConfig itemconfig, int dia)
		{
			int id = itemconfig.id;
			if (!this.totalCollectMissionDic.ContainsKey(id))
			{
				return;
			}
			if (!this.LockUI(1.5f))
			{
				return;
			}
			this.onAddDiamondCollect(itemconfig, dia);
			this.onRefreshMissionNum();
			this.currentTab.SetNum(this.totalCollectMissionData.GetRewardCount(this.totalCollectConfigList.GetConfigByControlId(this.activityConfig.totalCollectControlId)));
		}

		/// <summary>
		/// First of three steps in a collection claim: it remembers the item and its reward and
		/// opens the chest picker. OnSelectCollectBox then plays the chest animation, and HideSeke
		/// finishes the claim when that animation completes.
		/// </summary>
		private void OnGetPayCheckAward_Collect(TotalCollectItemConfig itemconfig, IReward reward)
		{
			int id = itemconfig.id;
			if (!this.totalCollectMissionDic.ContainsKey(id))
			{
				return;
			}
			if (!this.LockUI(1.5f))
			{
				return;
			}
			this.selectBoxItem = itemconfig;
			this.selectReward = reward;
			this.collectBoxPanel.SetActive(true);
		}

		/// <summary>
		/// Completion handler for the chest animation, which unsubscribes itself first so it runs
		/// once per chest. After 0.5 s it marks the remembered item as state 2, greys its button,
		/// raises onGetCollectAward, rebuilds the collection rows and refreshes the tab count. It
		/// needs selectBoxItem to still have a row in totalCollectMissionDic.
		/// </summary>
		private void HideSeke(Spine.AnimationState state, int index, int loopcount)
		{
			this.boxMC.state.Complete -= new Spine.AnimationState.CompleteDelegate(this.HideSeke);
			this.boxMcPanel.SetActive(false);
			Loom.QueueOnMainThread(delegate
			{
				int id = this.selectBoxItem.id;
				this.totalCollectMissionData.SetMissionState(id, 2);
				TotalCollectMissionItemView rowView = this.totalCollectMissionDic[id].GetComponent<TotalCollectMissionItemView>();
				rowView.getAward = null;
				rowView.addDiamond = null;
                rowView.getBt.GetComponent<BoxCollider>().enabled = false;
				rowView.getBt.GetComponentInChildren<UILabel>().text = this.localService.GetText("mission_already_get", new object[0]);
				rowView.getBt.GetComponent<UISprite>().spriteName = "common_button_gray";
				this.onGetCollectAward(this.selectBoxItem);
				this.onRefreshMissionNum();
				this.RefreshTotalCollect();
				this.RefreshTabNum();
			}, 0.5f);
		}

		/// <summary>
		/// Picks the Spine chest animation from the remembered reward's icon name; a null icon or
		/// one outside the list leaves the name empty. The picker closes, the animation plays once
		/// on track 0, and HideSeke is attached to run when it completes.
		/// </summary>
		public void OnSelectCollectBox()
		{
			string animationName = "";
			string icon = this.selectReward.icon;
			if (icon != null)
			{
				if (icon == "hud_c_icon")
				{
					animationName = "chest2_open_coin";
				}
				else if (icon == "avatar_heart_icon")
				{
					animationName = "chest1_open_heart";
				}
				else if (icon == "item_in_10")
				{
					animationName = "chest2_open_magichand";
				}
				else if (icon == "item_in_19")
				{
					animationName = "chest2_open_wakka";
				}
				else if (icon == "item_in_18")
				{
					animationName = "chest2_open_penki";
				}
				else if (icon == "hud_ga_icon")
				{
					animationName = "chest1_open_ticket";
				}
				else if (icon == "hud_revive_icon")
				{
					animationName = "chest1_open_ticket2";
				}
			}
			this.collectBoxPanel.SetActive(false);
			this.boxMcPanel.SetActive(true);
			this.boxMC.state.SetAnimation(0, animationName, false);
			this.boxMC.state.Complete += new Spine.AnimationState.CompleteDelegate(this.HideSeke);
		}

		/// <summary>
		/// Claim handler for daily and united rows, with the same guards as the pay claim. goalType
		/// 17 rows are hidden after the claim, which can leave the grid with no active row, so the
		/// placeholder check follows.
		/// </summary>
		private void OnGetAward(IMissionConfig mission, IReward reward)
		{
			int id = mission.id;
			if (!this.missionDic.ContainsKey(id))
			{
				return;
			}
			if (!this.LockUI(1.5f))
			{
				return;
			}
			this.missionData.SetMissionState(id, 2);
			if (mission.goalType == 17)
			{
				this.missionDic[id].SetActive(false);
			}
			MissionItemView rowView = this.missionDic[id].GetComponent<MissionItemView>();
			rowView.getAward = null;
            rowView.getBt.GetComponent<BoxCollider>().enabled = false;
			rowView.getBt.GetComponent<UISprite>().spriteName = "common_button_gray";
			rowView.getLabel.gameObject.SetActive(false);
			rowView.completeLabel.gameObject.SetActive(true);
			if (this.dailyGrid.gameObject.activeSelf)
			{
				List<Transform> childList = this.dailyGrid.GetChildList();
				bool noActiveRow = true;
				for (int i = 0; i < childList.Count; i++)
				{
					if (childList[i].gameObject.activeSelf)
					{
						noActiveRow = false;
						break;
					}
				}
				if (noActiveRow)
				{
					this.emptyNode.SetActive(true);
				}
			}
			// On this single-claim path onGetAward always receives true as its flag.
			this.onGetAward(reward, true, mission);
			this.onRefreshMissionNum();
			this.RefreshTabNum();
		}

		/// <summary>
		/// Shows exactly one of the two labels.
		/// </summary>
		private void ShowTimeLabel(bool show)
		{
			this.timeLabel.gameObject.SetActive(show);
			this.costCheckLabel.gameObject.SetActive(!show);
		}

		/// <summary>
		/// Shows the countdown to local midnight in hours and minutes, dropping the remaining
		/// seconds: at 14:20 it reads "09:39".
		/// </summary>
		private void FreshTimeLabel()
		{
			this.lastFreshTime = Time.realtimeSinceStartup;
			DateTime now = DateTime.Now;
			this.timeLabel.text = (23 - now.Hour).ToString("D2") + ":" + (59 - now.Minute).ToString("D2");
		}

		/// <summary>
		/// Refreshes at most once every 20 s of real time, and only while doFresh is true.
		/// </summary>
		private void FixedUpdate()
		{
			if (this.doFresh && Time.realtimeSinceStartup - this.lastFreshTime > 20f)
			{
				this.FreshTimeLabel();
			}
		}

		/// <summary>
		/// Claim-all after a 0.4 s lock and a 0.2 s delay. It uses the daily configs when the daily
		/// grid is active, otherwise MissionConfigs. Rows whose value lies in [1000, 2000) are
		/// hidden and counted, and no data state changes here. With no such rows it returns without
		/// raising onGetAllAward. Otherwise it passes 0 when normalGrid is active in the hierarchy
		/// and 1 when it is not.
		/// </summary>
		public void GetAllAward()
		{
			if (!this.LockUI(0.4f))
			{
				return;
			}
			base.StartCoroutine(base.DelayInvoke(delegate
			{
				IList<IMissionConfig> missions;
				if (this.dailyGrid.gameObject.activeSelf)
				{
					missions = this.missionConfigs.DailyMissionConfigs;
				}
				else
				{
					missions = this.missionConfigs.MissionConfigs;
				}
				int missionValue = 0;
				int claimableCount = 0;
				foreach (IMissionConfig mission in missions)
				{
					missionValue = this.missionData.GetMissionData(mission.id);
					if (missionValue >= 1000 && missionValue < 2000)
					{
						if (this.missionDic.ContainsKey(mission.id))
						{
							this.missionDic[mission.id].SetActive(false);
						}
						claimableCount++;
					}
				}
				if (claimableCount == 0)
				{
					return;
				}
				if (this.dailyGrid.gameObject.activeSelf)
				{
					this.dailyGrid.repositionNow = true;
				}
				else
				{
					this.normalGrid.repositionNow = true;
				}
				this.scrollView.ResetPosition();
				if (this.normalGrid.gameObject.activeInHierarchy)
				{
					this.onGetAllAward(0);
				}
				else
				{
					this.onGetAllAward(1);
				}
			}, 0.2f));
		}

		public void ShowMission()
		{
		}

		public void OnPressDailyList()
		{
			if (DefaultButton.audioService != null)
			{
				DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			}
			this.OnShowDailyList();
		}

		/// <summary>
		/// Does nothing when the daily list is already showing.
		/// </summary>
		public void OnShowDailyList()
		{
			if (!this.isNormalMission)
			{
				return;
			}
			this.ShowDailyList();
			this.scrollView.ResetPosition();
		}

		public void OnPressShowNormalList()
		{
			if (DefaultButton.audioService != null)
			{
				DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			}
			this.OnShowNormalList();
		}

		/// <summary>
		/// Does nothing when the normal list is already showing.
		/// </summary>
		public void OnShowNormalList()
		{
			if (this.isNormalMission)
			{
				return;
			}
			if (DefaultButton.audioService != null)
			{
				DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			}
			this.ShowNormalList();
			this.scrollView.ResetPosition();
		}

		/// <summary>
		/// Negative counts clamp to 0, and the claim-all button shows when the counter for the
		/// visible list is above zero.
		/// </summary>
		public void RefreshDailyMissionNum(int num)
		{
			this.DailyMissionNum = Math.Max(0, num);
			this.getAllBt.SetActive(this.isNormalMission ? (this.MissionNum > 0) : (this.DailyMissionNum > 0));
		}

		public void RefreshMissionNum(int num)
		{
		}

		/// <summary>
		/// Shows normalGrid, stops countdown refreshes and hides the countdown label.
		/// </summary>
		private void ShowNormalList()
		{
			this.emptyNode.SetActive(false);
			this.isNormalMission = true;
			this.normalGrid.gameObject.SetActive(true);
			this.normalGrid.repositionNow = true;
			this.dailyGrid.gameObject.SetActive(false);
			this.doFresh = false;
			this.getAllBt.SetActive(this.isNormalMission ? (this.MissionNum > 0) : (this.DailyMissionNum > 0));
			this.RefreshDailyMissionNum(this.DailyMissionNum);
			this.timeLabel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows dailyGrid, turns on countdown refreshes and the label, and shows the empty
		/// placeholder when no daily row is active.
		/// </summary>
		private void ShowDailyList()
		{
			this.emptyNode.SetActive(false);
			this.isNormalMission = false;
			this.normalGrid.gameObject.SetActive(false);
			this.dailyGrid.gameObject.SetActive(true);
			this.dailyGrid.repositionNow = true;
			this.doFresh = true;
			if (this.dailyGrid.gameObject.activeSelf)
			{
				List<Transform> childList = this.dailyGrid.GetChildList();
				bool noActiveRow = true;
				for (int i = 0; i < childList.Count; i++)
				{
					if (childList[i].gameObject.activeSelf)
					{
						noActiveRow = false;
						break;
					}
				}
				if (noActiveRow)
				{
					this.emptyNode.SetActive(true);
				}
			}
			this.getAllBt.SetActive(this.isNormalMission ? (this.MissionNum > 0) : (this.DailyMissionNum > 0));
			this.RefreshDailyMissionNum(this.DailyMissionNum);
			this.timeLabel.gameObject.SetActive(true);
		}

		/// <summary>
		/// Raises onCancel 0.2 s after a granted 0.4 s lock, without the tab teardown that Clear
		/// performs.
		/// </summary>
		private void Close()
		{
			if (!this.LockUI(0.4f))
			{
				return;
			}
			base.StartCoroutine(base.DelayInvoke(this.onCancel, 0.2f));
		}

		/// <summary>
		/// Unselects the old tab before selecting the new one; TabOnClick has already ruled out the
		/// same tab.
		/// </summary>
		private void SwitchTab(PayCheckTab newTab)
		{
			this.currentTab.SetTabState(EPayCheckTabState.Unselected);
			newTab.SetTabState(EPayCheckTabState.Selected);
			this.currentTab = newTab;
		}

		/// <summary>
		/// Raised by Clear and Close.
		/// </summary>
		public event Action onCancel;

		public event Action<IReward, bool, IMissionConfig> onGetAward;

		public event Action<PayCheckItemConfig> onGetPaycheckAward;

		public event Action<TotalCollectItemConfig> onGetCollectAward;

		public event Action<TotalCollectItemConfig, int> onAddDiamondCollect;

		/// <summary>
		/// Raised after each single claim and each diamond spend so that outside code can recount.
		/// </summary>
		public event Action onRefreshMissionNum;

		public event Action onMission;

		/// <summary>
		/// Receives false when the panel opens and true when it closes.
		/// </summary>
		public event Action<bool> onEnableMap;

		/// <summary>
		/// Receives 0 or 1 from GetAllAward, depending on which grid is active.
		/// </summary>
		public event Action<int> onGetAllAward;

		public event Action<IMissionConfig> onLinkClick;

		public GameObject missionPrefab;

		public GameObject payCheckPrefab;

		public GameObject totalCollectPrefab;

		public UIGrid normalGrid;

		public UIGrid dailyGrid;

		public UIGrid tabGrid;

		public GameObject tabPrefab;

		/// <summary>
		/// Holds every tab created by InitTabs; Clear unhooks and empties it.
		/// </summary>
		public List<PayCheckTab> payCheckTabs = new List<PayCheckTab>();

		public PayCheckTab currentTab;

		public GameObject missionNode;

		public UIScrollView scrollView;

		public Animation animationController;

		public GameObject colliderObj;

		public GameObject getAllBt;

		public UILabel timeLabel;

		public UILabel costCheckLabel;

		public GameObject bg;

		public GameObject emptyNode;

		private IActivityConfig activityConfig;

		private IPayCheckActivityConfigList payCheckConfigList;

		private ITotalCollectActivityConfigList totalCollectConfigList;

		private IMissionConfigList missionConfigs;

		private MissionData missionData;

		private PayCheckMissionData payCheckMissionData;

		private TotalCollectMissionData totalCollectMissionData;

		private IRewardDic rewardDic;

		/// <summary>
		/// Daily and united rows by mission id, filled by SetMissionList and read by OnGetAward and
		/// GetAllAward.
		/// </summary>
		private Dictionary<int, GameObject> missionDic;

		/// <summary>
		/// Pay and cost rows by config id; the claim handler ignores ids that are missing here.
		/// </summary>
		private Dictionary<int, GameObject> paycheckMissionDic;

		/// <summary>
		/// Collection rows by config id, refilled by every RefreshTotalCollect.
		/// </summary>
		private Dictionary<int, GameObject> totalCollectMissionDic;

		private List<MissionItemView> freshList;

		private GameObject currentNode;

		private GameObject lastNode;

		private int OFFSET_X = 1100;

		public GameObject collectBoxPanel;

		public GameObject boxMcPanel;

		public Spine.Unity.SkeletonAnimation boxMC;

		/// <summary>
		/// Real-time stamp of the last countdown refresh, compared by FixedUpdate.
		/// </summary>
		private float lastFreshTime;

		private bool doFresh;

		private int normalMissionNum;

		private bool isNormalMission;

		private int dailyMissionNum;

		private ILocalizationService localService;

		private bool isOpen;

		/// <summary>
		/// Counter that drives the claim-all button, set through RefreshDailyMissionNum; it is
		/// separate from dailyMissionNum, which only counts built rows.
		/// </summary>
		private int DailyMissionNum;

		private int MissionNum;

		/// <summary>
		/// Item and reward picked by OnGetPayCheckAward_Collect and used by OnSelectCollectBox and
		/// HideSeke.
		/// </summary>
		private TotalCollectItemConfig selectBoxItem;

		private IReward selectReward;
	}
}
