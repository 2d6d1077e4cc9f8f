/*
 * A Unity view for a panel with two tabs, one for mail and one for notices. OnMail toggles the
 * panel. Opening it rebuilds the notice list, shows the notice tab, raises onMail, plays the Mail
 * animation forward, clears the mail grid and sets a global clipRange shader vector from the
 * scroll panel. Closing it, which OnEsc also does, plays the animation backwards, resets clipRange
 * and clears the grid after a delay. Callers fill the grid with AddItem and RemoveMail and hear
 * about taps through the events raised by the On* handlers, which mostly drop input while LockUI
 * refuses, and RefrushMailNum keeps the count badges in step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor
{
public class MailView : WireableView, IMailView, Alsanor.Strange.Mediators.IMediatableView
{
    /// <summary>
    /// True while the panel is open; OnMail and OnEsc read it to choose between the open path and
    /// the close path.
    /// </summary>
    private bool isMail = false;
    public Animation animationController;
    public UIGrid grid;
    public MailItem mailItem;
    public UIScrollView scrollContainer;

    public UIScrollView scrollContainerNotice;

    public GameObject num_tip;
    public GameObject ten_plus;
    
    public UILabel num_label;

    public GameObject num_tip2;
    public GameObject ten_plus2;

    public UILabel num_label2;
    public UILabel num_label3;

    public UILabel noticeNum;

    public GameObject colliderObj;
    
    public GameObject tab1;
    public GameObject tab2;

    public GameObject tabBg1;
    public GameObject tabBg2;

    public GameObject mailNode;
    public GameObject noticeNode;

    public UIGrid noticeGrid;
    public GameObject noticeItem;

    public GameObject oneTapMailBtn;
    public GameObject oneTapMailTip;

    public GameObject bg;
    public GameObject netError;

    public GameObject noticeNetError;


    public UILabel netErrorLabel;
	
	
	public UILabel noticeNetErrorLabel;
	
    private bool isShowMail = false;

    /// <summary>
    /// RecordPos saves these values and Clear writes them back, so the mail list returns to its
    /// recorded scroll state.
    /// </summary>
    public float mailScrollViewOffset_y;
    public float mailScrollViewPos_y;
    public float mailGridPos_y;

	public event Action onCancel;

	public event Action onMail;

    public event Action<string> onReceiveHeartMail;

    public event Action<string, string> onSendHeartMail;

    public event Action<MailData> onReceiveAwardMail;

	public event Action onAll;

	public event Action onHide;

	public event Action onShow;

	public event Action<bool> onEnableMap;

	public event Action<MailData> onReceiveFriendAddMail;

    public event Action<INotice> onShowNoticeDetail;

	public IUser user { get; set; }
	
	public INoticeList noticeList { get; set; }
	
	public IActivityConfig activityConfig { get; set; }

	public ILocalizationService localizationService { get; set; }

	/// <summary>
	/// Does nothing when the panel is already closed or LockUI refuses. The close path matches
	/// OnMail's close branch: it rewinds the Mail animation, resets clipRange at once, and hides
	/// the backdrop and clears the grid 0.5 seconds later.
	/// </summary>
	public void OnEsc()
	{
		if(!LockUI(0.4f))
			return;
		if (isMail)
		{
            onEnableMap(true);
			// A speed of -1 with time set to the clip's length plays the open animation in
			// reverse.
			animationController["Mail"].speed = -1;
			animationController["Mail"].time = animationController["Mail"].length;
			animationController.wrapMode = WrapMode.Once;
			animationController.Play("Mail");
			
			isMail = false;
			onHide();
			StartCoroutine(DelayInvoke(()=> {
				bg.SetActive(false);
				netError.SetActive(false);
				Clear();
			},0.5f));
			ResetClip();
		}
	}
	
	void Start()
	{
		bg.SetActive(false);
		netError.SetActive(false);
		noticeNetError.SetActive(false);
		scrollContainer.ResetPosition();
		scrollContainerNotice.ResetPosition();
	}



	/// <summary>
	/// finalClipRegion holds the panel's center in x,y and its size in z,w, so each corner is the
	/// center plus or minus half the size. Both corners are shifted by the scroll view's local
	/// position and fixed offsets, then scaled by the x scale of the root and of the transform four
	/// parents up. Finally they are moved by 2000 on the x and z components before being written to
	/// the global clipRange vector.
	/// </summary>
	public void SetClip()
	{
		Vector3 local_low_left = new Vector3(0, 0, 0);
		Vector3 local_top_right = new Vector3(0, 0, 0);
		local_low_left.x = scrollContainer.panel.finalClipRegion.x - scrollContainer.panel.finalClipRegion.z/2f;
		local_low_left.y = scrollContainer.panel.finalClipRegion.y + scrollContainer.panel.finalClipRegion.w/2f;
		local_top_right.x = scrollContainer.panel.finalClipRegion.x + scrollContainer.panel.finalClipRegion.z/2f;
		local_top_right.y = scrollContainer.panel.finalClipRegion.y - scrollContainer.panel.finalClipRegion.w/2f;

		Vector4 pos = new Vector4(local_low_left.x + scrollContainer.transform.localPosition.x + 429f, local_low_left.y + scrollContainer.transform.localPosition.y-80, local_top_right.x + scrollContainer.transform.localPosition.x + 429f, local_top_right.y + scrollContainer.transform.localPosition.y-80);
		pos = scrollContainer.transform.root.localScale.x * scrollContainer.transform.parent.parent.parent.parent.localScale.x * pos;
		Debug.Log("pos = " + pos);
		pos = new Vector4(2000, 0, 2000, 0) + pos;
		Shader.SetGlobalVector("clipRange",pos);
	}

	

	/// <summary>
	/// Writes the same fixed vector that OnCancel uses, replacing whatever SetClip last set.
	/// </summary>
	public void ResetClip()
	{
		Shader.SetGlobalVector("clipRange",new Vector4(1990f, 10f, 2010f, -10f));
	}

	public void RecordPos()
	{
		mailScrollViewOffset_y = scrollContainer.panel.clipOffset.y;
		mailScrollViewPos_y = scrollContainer.transform.position.y;
		mailGridPos_y = grid.transform.position.y;
	}
	/// <summary>
	/// Deactivates and then destroys every mail item, repositions the empty grid, and restores the
	/// grid and scroll positions from the fields RecordPos fills. If RecordPos has not been called,
	/// those fields keep their serialized values.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < grid.transform.childCount; i++)
		{
			grid.transform.GetChild(i).gameObject.SetActive(false);
		}

		NGUITools.DestroyChildren(grid.transform);
		Repositon();
		grid.transform.position = new Vector3(grid.transform.position.x,mailGridPos_y, grid.transform.position.z);
		scrollContainer.panel.clipOffset = new Vector2(scrollContainer.panel.clipOffset.x,mailScrollViewOffset_y);
		scrollContainer.transform.position = new Vector3(scrollContainer.transform.position.x,mailScrollViewPos_y, scrollContainer.transform.position.z);
	}

	public void SetOneTapBtn(bool visible)
	{
		oneTapMailBtn.SetActive(visible);
		oneTapMailTip.SetActive(visible);
	}

	/// <summary>
	/// Clones the mailItem template under the grid and initializes the copy with the mail data.
	/// </summary>
	public void AddItem(MailData data, IImageCachingService imageCache, IUser user)
	{
		GameObject item = NGUITools.AddChild(grid.gameObject, mailItem.gameObject);
		MailItem mail = item.GetComponent<MailItem>();
		mail.Init(data,imageCache, user);
		item.gameObject.SetActive(true);
		// Names the item by its time counted down from int.MaxValue, so a later time gives a
		// smaller name: time 100 gives 2147483547 and time 200 gives 2147483447.
		item.name = (int.MaxValue - data.time).ToString();

        grid.Reposition();
	}

	/// <summary>
	/// Two badges show the count up to 9 and from 10 upward show 9 plus the ten-plus mark, while
	/// num_label3 shows the exact count for positive values. For example, 4 shows 4 everywhere, and
	/// 12 shows 9 with ten-plus on the badges and 12 on num_label3. A count of 0 or below hides the
	/// badges and writes 0.
	/// </summary>
	public void RefrushMailNum(int num)
	{
		if(num <= 0)
		{
			num_tip.SetActive(false);
			ten_plus.SetActive(false);
        
			num_tip2.SetActive(false);
			ten_plus2.SetActive(false);

			num_label3.text = "0";
		}
		else
		{
			num_tip.SetActive(true);
			num_label.text = num.ToString();

			num_tip2.SetActive(true);
			num_label2.text = num.ToString();

			num_label3.text = num.ToString();
		}
		if(num>=10)
		{
			num_label.text = "9";
			ten_plus.SetActive(true);

			num_label2.text = "9";
			ten_plus2.SetActive(true);
		}
		else
		{
			ten_plus.SetActive(false);
			ten_plus2.SetActive(false);
		}
	}

	public void RepositionList()
	{
		StartCoroutine(DelayReposition());
	}

	/// <summary>
	/// Only the first item with a matching mid is cleared and deactivated. It stays a grid child,
	/// so the badge number comes from counting the active children rather than the length of the
	/// child list.
	/// </summary>
	public void RemoveMail(string mid)
	{
		List<Transform> children = grid.GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			MailItem mailItem = children[i].GetComponent<MailItem>();
			if (mailItem != null && mailItem.mid == mid)
			{
				mailItem.Clear();
				mailItem.gameObject.SetActive(false);

				this.RepositionList();
				int activeCount = 0;
				for (int j = 0; j < children.Count; j++)
				{
					if (children[j].gameObject.activeSelf)
						activeCount++;
				}
				this.RefrushMailNum(activeCount);
				break;
			}
		}

		// Runs whether or not a match was found, and when no active item remains it shows the
		// empty-mail text in the netError node.
		Boolean isEmpty = true;
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].gameObject.activeSelf)
			{
				isEmpty = false;
				break;
			}
		}

		if (isEmpty)
		{
			this.netErrorLabel.text = ModelInstance.Instance.localizationService.GetText("mail_empty_fail");
			this.netError.SetActive(true);
		}
	}

	/// <summary>
	/// Defers the grid layout by two frame ends instead of laying it out in the calling frame.
	/// </summary>
	private IEnumerator DelayReposition()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Repositon();
	}

	void Repositon()
	{
		grid.Reposition();
	}

	/// <summary>
	/// Resets clipRange at once but raises onCancel only 0.2 seconds later through DelayInvoke.
	/// </summary>
	public void OnCancel()
	{
		if(!LockUI(0.4f))
			return;
		Shader.SetGlobalVector("clipRange",new Vector4(1990f, 10f, 2010f, -10f));
		StartCoroutine(DelayInvoke(onCancel, 0.2f));
	}

	public void OnMail()
	{
        // Uses the shared NGUIMask lock for one second, rather than the 0.4-second LockUI used
        // elsewhere, and then queues the toggle through Loom.
        if(!NGUIMask.CurrentInstance.LockUI(1.0f))
		    return;
		
		Loom.QueueOnMainThread(()=> {
			if (isMail)
			{
				onEnableMap(true);
				animationController["Mail"].speed = -1;
				animationController["Mail"].time = animationController["Mail"].length;
				animationController.wrapMode = WrapMode.Once;
				animationController.Play("Mail");
				
				isMail = false;
				onHide();
				StartCoroutine(DelayInvoke(()=> {
					bg.SetActive(false);
					netError.SetActive(false);
					Clear();
				},0.5f));
				ResetClip();
			}
			else
			{
				// Opening hides both error nodes before InitNoticeList runs, because that method
				// only ever turns noticeNetError on, and the panel opens on the notice tab.
				scrollContainer.gameObject.SetActive(true);
				bg.SetActive(true);
				netError.SetActive(false);
				noticeNetError.SetActive(false);
				InitNoticeList();
				OnShowNotice();
				onEnableMap(false);
				if(onMail != null)
					onMail();
				

				
				animationController["Mail"].speed = 1;
				animationController["Mail"].time = 0;
				animationController.wrapMode = WrapMode.Once;
				animationController.Play("Mail");
				isMail = true;
				// Clears the grid and restores the recorded positions before SetClip reads the
				// panel's clip region.
				Clear();
				SetClip();
				onShow();
			}
		},0.2f);
	}

	public void NetWorkError()
	{
		netErrorLabel.text = ModelInstance.Instance.localizationService.GetText("mail_network_fail");
		netError.SetActive(true);
	}

	public void MailEmpty()
	{
		netErrorLabel.text = ModelInstance.Instance.localizationService.GetText("mail_empty_fail");
		netError.SetActive(true);
	}

	/// <summary>
	/// Each mail-item handler drops the tap when LockUI(0.4f) refuses, and plays the button sound
	/// only when the matching event has a subscriber.
	/// </summary>
	public void OnSendHeart(MailItem item)
	{
		if(!LockUI(0.4f))
			return;
		if(onSendHeartMail != null)
		{
			DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			onSendHeartMail(item.mid,item.uid);
		}  
    }
	
	public void OnReceiveHeart(MailItem item)
	{
		if(!LockUI(0.4f))
			return;
		if(onReceiveHeartMail != null)
		{
			DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			onReceiveHeartMail(item.mid);
		}          
	}

	public void OnReceiveAward(MailItem item)
	{
		if(!LockUI(0.4f))
			return;
		if(onReceiveAwardMail != null)
		{
			DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			onReceiveAwardMail(item.mailData);
		}          
	}
	public void OnReceiveFriendAdd(MailItem item)
	{
		if(!LockUI(0.4f))
			return;
		if(onReceiveFriendAddMail != null)
		{
			DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
			onReceiveFriendAddMail(item.mailData);
		}          
	}


	public void TiemOut(MailItem item)
	{
	}

	public void OnAll()
	{
		if(!LockUI(0.4f))
			return;
		if(onAll != null)
			onAll();
	}

	
	public void ShowNoticeDetail(NoticeItem noticeItem)
	{
		if(onShowNoticeDetail != null)
			StartCoroutine(DelayShowNotice(noticeItem));//避免顶层UI之间切换导致过场黑屏
	}

	
	/// <summary>
	/// WaitForSeconds counts scaled time, and subscribers receive the notice's noticeData rather
	/// than the item itself.
	/// </summary>
	IEnumerator DelayShowNotice(NoticeItem noticeItem)
	{
        yield return new WaitForSeconds(0.2f);
        onShowNoticeDetail(noticeItem.noticeData);
	}

	public void OnPressShowMail()
	{
		if(DefaultButton.audioService != null)DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
		OnShowMail();
	}

	/// <summary>
	/// Shows the mail tab by turning tab1 and tabBg2 off and tab2 and tabBg1 on, the reverse of
	/// OnShowNotice, and isShowMail records the choice.
	/// </summary>
	public void OnShowMail()
	{
		isShowMail = true;
		tab1.SetActive(false);
		tab2.SetActive(true);
		
		tabBg1.SetActive(true);
		tabBg2.SetActive(false);
		
		mailNode.SetActive(true);
		noticeNode.SetActive(false);
		
		scrollContainer.ResetPosition();

		grid.Reposition();
		grid.Reposition();
	}



	int OFFSET_X = 550;

	/// <summary>
	/// Rebuilds the notice list from scratch for user.maxLevelIndex, keeping only notices whose
	/// start_time to over_time window contains the current local time.
	/// </summary>
	void InitNoticeList()
	{
         int count = 0;
         string descriptText = localizationService.GetText("notice_page_common_text");
         NGUITools.DestroyChildren(noticeGrid.transform);
         List<INotice> temp = noticeList.GetNoticeList(user.maxLevelIndex);
         DateTime dateTime = System.DateTime.Now;
         foreach (var item in temp)
         {
             if (item.start_time > dateTime || item.over_time < dateTime)
             {
                 continue;
             }
			 //用户下一关不等于1时的每日登录
			 if (item.id == (int)NoticeType.checkIn && activityConfig.dailyLogin == false)
			 {
			    continue;
			 }
             GameObject noticeObj = NGUITools.AddChild(noticeGrid.gameObject, noticeItem);
             NoticeItem noticeitem = noticeObj.GetComponent<NoticeItem>();
             noticeitem.Init(item, descriptText);
            noticeObj.gameObject.SetActive(true);
            // Names each item 1000 plus its order, so order 5 becomes 1005, and repositionNow
            // makes the grid lay the items out on its next update.
            noticeObj.name = (1000 + item.order).ToString();
            count++;
         }
         noticeGrid.repositionNow = true;

		// When no notice was kept, the notice error node is shown; noticeNum shows the kept count
		// either way.
		if(count<=0)
		{
			noticeNetError.SetActive(true);
		}
		
		noticeNum.text = count.ToString();
	}

	public void OnPressShowNotice()
	{
		if(DefaultButton.audioService != null)DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
		OnShowNotice();
	}
	
	public void OnShowNotice()
	{
		isShowMail = false;
		tab1.SetActive(true);
		tab2.SetActive(false);

		tabBg1.SetActive(false);
		tabBg2.SetActive(true);
		
		mailNode.SetActive(false);
		noticeNode.SetActive(true);
		
		scrollContainerNotice.ResetPosition();
	}
}
}
