/*
 * A friends-ranking panel built on NGUI that raises events for its listeners and receives data
 * back through friends, PageNum, send_interval and calls such as RefreshFriends, SetInviteProgress
 * and ConfirmDeleteFriend. Refresh hides the arrows and the error banner, schedules onLoadData and
 * the invite-data request, and publishes the scroll panel's clip rectangle as the global shader
 * vector clipRange. RefreshFriends rebuilds the grid for one 20-entry page, cloning dummyItem per
 * friend and sometimes appending a copy of the Facebook button. Click handlers first need
 * LockUI(0.4f) to succeed, and most of them forward their event 0.2 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class RankView : WireableView, IRankView
	{
		[SerializeField] public UIGrid grid;
		[SerializeField] public RankItemView dummyItem;
        [SerializeField] public GameObject facebookBtn;
		[SerializeField] public UIScrollView scrollContainer;
		[SerializeField] public GameObject nextPageArrow;
		[SerializeField] public GameObject prePageArrow;
		[SerializeField] public UILabel friendPointLabel;
		[SerializeField] public GameObject inputCodeBt;
        [SerializeField] public GameObject searchBt;
		[SerializeField] public UISprite inviteProgress;
		[SerializeField] public UILabel inviteNum;
		[SerializeField] public UILabel inviteTotal;
		[SerializeField] public UILabel[] giftNums;
		[SerializeField] public GameObject[] giftClear;
		[SerializeField] public GameObject inviteMask;
		[SerializeField] public GameObject netError;
        private GameObject facebookBtnCopy;

		public event Action onCancel;
        public event Action onInvite;
        public event Action onNextPage;
        public event Action onLastPage;
        public event Action onLoadData;
        public event Action onUpdateInviteData;
        public event Action onSearch;
        public event Action onInputCode;
        public event Action<IRankItemView> onSendHeart;
        public event Action<IRankItemView> onReceiveHeart;
        public event Action<RankItemView> onDeleteFriend;
        public event Action onFacebookLogin;
        public event Action onBannerSetting;
		/// <summary>
		/// Page size: page n covers friend indices (n-1)*20 through n*20-1.
		/// </summary>
		int SHOW_FRIEND_NUM = 20;
		[SerializeField]public Animation friendPointAni;
		public string friendPoint{
			set {friendPointLabel.text = value;}
		}

		/// <summary>
		/// One-based; RefreshFriends and UpOutBounds derive the visible slice from it.
		/// </summary>
		public int PageNum{get;set;}

		public int PageTotal{get;set;}

		/// <summary>
		/// Passed on to each row's Init, RefreshCD and PlayFriendPointAni.
		/// </summary>
		public int send_interval{get;set;}

        public List<FriendData> friends {get;set;}

        /// <summary>
        /// Used by OnCancel and Remove; afterwards friends is null until it is assigned again, and
        /// every grid child is destroyed.
        /// </summary>
        private void clear(){
			if (friends != null) {
				friends.Clear ();
				friends = null;
			}
			NGUITools.DestroyChildren (grid.transform);
        }

        public void NetWorkError(){
			netError.SetActive(true);
		}

		#region Impl
		/// <summary>
		/// Clones dummyItem under the grid, initialises it and starts its cooldown refresh with a
		/// start time taken from send_cd_time. A parsable time is kept unless it lies more than 10
		/// days after now. A null, unparsable or too distant time becomes one day before now.
		/// </summary>
		public void addItem(FriendData friend, IImageCachingService imageCache,IUser user, bool isLoginFacebook, String send_cd_time)
        {
			var gridItem = NGUITools.AddChild(grid.gameObject, dummyItem.gameObject);
			var rankItemView = gridItem.GetComponent<RankItemView>();
            rankItemView.Init(friend,imageCache,user,isLoginFacebook,send_cd_time,send_interval);
			// Provisional y of minus the rank; the later grid Reposition sets the final layout.
			rankItemView.transform.localPosition = new Vector3(0, 0 - friend.rank, 0);
			gridItem.gameObject.SetActive(true);

			//设置请求冷却时间
			if(send_cd_time!=null){
				//重置了dummyItem的active属性 那么子物体name会无法正确设置 因此在设置前进行activeInHierarchy的判断
				if(rankItemView.gameObject.activeInHierarchy){
					DateTime time;
					bool suc = DateTime.TryParse(send_cd_time,out time);
					if(suc){
						// Example: a stored time 12 days ahead still lies after now once 10 days
						// are subtracted, so it is replaced by yesterday; a time 3 days ahead is
						// kept.
						if(time.AddDays(-10).CompareTo(DateTime.Now)>0){
							time = DateTime.Now.AddDays(-1);
						}
						rankItemView.StartCoroutine(rankItemView.RefreshCD(time,send_interval));
					}else{
						time = DateTime.Now.AddDays(-1);
						rankItemView.StartCoroutine(rankItemView.RefreshCD(time,send_interval));
					}
				}

			}else{
				// Same guard as above: a coroutine cannot be started on an inactive GameObject.
				if(rankItemView.gameObject.activeInHierarchy){
					var time = DateTime.Now.AddDays(-1);
					rankItemView.StartCoroutine(rankItemView.RefreshCD(time,send_interval));
				}
			}

		}
		#endregion
		/// <summary>
		/// Escape goes through OnCancel, so it gets the same lock check and delay.
		/// </summary>
		public void OnEsc(){
			OnCancel ();
		}
		public override void Refresh()
        {
			nextPageArrow.SetActive(false);
			prePageArrow.SetActive(false);
			netError.SetActive(false);
			// Data loading waits 0.4 s and invite data 1 s; DelayUpdateInviteData is invoked by
			// its name as a string, so renaming it breaks this call.
			StartCoroutine(DelayInvoke(onLoadData,0.4f));
			Invoke("DelayUpdateInviteData",1);
			Vector3 clipStart = new Vector3(0,0,0);
			Vector3 clipEnd = new Vector3(0,0,0);

			// finalClipRegion holds center x, center y, width and height; these lines turn it into
			// the top-left and bottom-right corners.
			clipStart.x = scrollContainer.panel.finalClipRegion.x-scrollContainer.panel.finalClipRegion.z /2;
			clipStart.y = scrollContainer.panel.finalClipRegion.y+scrollContainer.panel.finalClipRegion.w /2;
			clipEnd.x = scrollContainer.panel.finalClipRegion.x+scrollContainer.panel.finalClipRegion.z /2;
			clipEnd.y = scrollContainer.panel.finalClipRegion.y-scrollContainer.panel.finalClipRegion.w /2;

			// The corners are shifted by the scroll container's local position, then scaled by the
			// x scale of the root and of the container's grandparent.
			var globalClipChage = new Vector4(clipStart.x + scrollContainer.transform.localPosition.x,
												clipStart.y + scrollContainer.transform.localPosition.y,
												clipEnd.x + scrollContainer.transform.localPosition.x,
												clipEnd.y + scrollContainer.transform.localPosition.y);

			globalClipChage = scrollContainer.transform.root.localScale.x * 
			scrollContainer.transform.parent.parent.localScale.x * globalClipChage;
			// Example: region (0,0,600,800) at the origin with scale 1 gives corners
			// (-300,400,300,-400), which are published as (1700,400,2300,-400) after the 2000 x
			// offset. OnCancel's (1990,10,2010,-10) uses the same offset.
			globalClipChage = new Vector4(2000,0,2000,0) + globalClipChage;
			Shader.SetGlobalVector ("clipRange", globalClipChage);

		}
		private void DelayUpdateInviteData(){
			onUpdateInviteData();
		}

		/// <summary>
		/// Hiding the code button moves the search button to its parent's origin; isInvited drives
		/// inviteMask on its own.
		/// </summary>
		public void ShowInputCodeBt(bool show,bool isInvited){
			inputCodeBt.SetActive(show);
			inviteMask.SetActive(isInvited);
			if(!show){
				searchBt.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// The bar's total is the first gift threshold, at least 1, or 1 when gift_list is empty.
		/// Each slot, up to the shorter of giftNums and gift_list, shows its cleared marker once
		/// num reaches that threshold; otherwise it shows a localized count. Example: num 3 and
		/// gift_list [5,10] give fill 0.6, the labels 3 and "/ 5", and both slots still pending.
		/// </summary>
		public void SetInviteProgress(int num,List<int> gift_list,ILocalizationService localizationService){
			int total_mask_len = 1;
			if (gift_list.Count > 0) {
				total_mask_len = Math.Max(1,gift_list[0]);
			}
			int count = giftNums.Length;
			for (int i = 0; i < count && i < gift_list.Count; i++) {
				if(num>=gift_list[i]){
					giftClear [i].SetActive (true);
					giftNums [i].gameObject.SetActive (false);
				}else{
					giftClear [i].SetActive (false);
					giftNums [i].gameObject.SetActive (true);
					giftNums [i].text = localizationService.GetText ("invite_tips_progress_count", new object[]{ gift_list [i].ToString() });
				}
			}
			inviteProgress.fillAmount = (float)num/total_mask_len;
			inviteNum.text = num.ToString();
			inviteTotal.text = "/ "+total_mask_len;
		}

		/// <summary>
		/// Requires friends to be set. Rebuilds the grid from scratch for the current page, and
		/// adds the Facebook button only when fb_state is not LoggedIn.
		/// </summary>
		public void RefreshFriends(IImageCachingService imageCache,IUser user,FacebookState fb_state,Dictionary<string,string> send_cd)
		{
			NGUITools.DestroyChildren (grid.transform);

			// Only the first local entry decides: it counts as logged in to Facebook when it has
			// an fb_id, and the loop stops there either way.
			bool isLoginFacebook = false;
			foreach (var item in friends) {
				if(item.is_local){
					if(string.IsNullOrEmpty(item.fb_id)){
						break;
					}else{
						isLoginFacebook=true;
						break;
					}
				}
			}

			// Example: PageNum 2 gives start 20 and end 40, so indices 20 to 39 are shown, or
			// fewer if the list is shorter; a start past the end shows no rows.
			int start = (PageNum - 1) * SHOW_FRIEND_NUM;
			int end = PageNum * SHOW_FRIEND_NUM;
			int i = 0;
			if (start < friends.Count) {
				i = start;
				for (; i < end && i < friends.Count; i++) {
					var item = friends [i];
					// 排行榜默认本地玩家加载最新 其余好友则加载缓存
					if (item.is_local) {
						item.name = user.userName; 
						item.banner = user.currentBanner;
					}

					string time=null;
					// A missing uid leaves time null, which addItem turns into a start time one
					// day ago.
					send_cd.TryGetValue(item.uid,out time);
					this.addItem (item, imageCache,user,isLoginFacebook,time);
				}
			}

			if (PageNum > 1) {
				prePageArrow.SetActive (true);
			} else {
				prePageArrow.SetActive (false);
			}
			// The next arrow stays hidden here; UpOutBounds is what turns it on.
			nextPageArrow.SetActive (false);
			if (end >= friends.Count) {
				nextPageArrow.SetActive (false);
			} else {
				nextPageArrow.SetActive (false);
			}

			if(fb_state!= FacebookState.LoggedIn){
				// Placed at y = -(count+1), below the lowest rank-based position.
				this.addFacebookItem((friends==null?0:friends.Count+1));
			}
			Repoistion();
		}

		/// <summary>
		/// Invoked by name from ConfirmDeleteFriend, so the spelling must stay as it is.
		/// ResetPosition is queued 0.1 s later on the main thread so that it runs after the grid
		/// has laid out.
		/// </summary>
		private void Repoistion(){
			//强制reposition
			grid.Reposition();
			grid.repositionNow = true;
			//由于自动reposition是异步的 因此等待reposition完成之后 通过scrollview重置position
			Loom.QueueOnMainThread(()=>{scrollContainer.ResetPosition();}, 0.1f);
		}
        private void addFacebookItem(int y){
            facebookBtnCopy = NGUITools.AddChild(grid.gameObject, facebookBtn.gameObject);
            facebookBtnCopy.transform.localPosition = new Vector3(0, 0 - y, 0);
            facebookBtnCopy.gameObject.SetActive(true);
        }

		/// <summary>
		/// Each click handler follows this pattern: when LockUI(0.4f) returns false the click is
		/// dropped, and otherwise the event fires 0.2 s later.
		/// </summary>
		public void OnInvite(){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(onInvite,0.2f));
		}
		public void OnCancel(){
			if (!LockUI(0.4f)) {
				return;
			}
			// The clip vector shrinks to a 20-unit box and the list is cleared before listeners
			// receive onCancel.
			StartCoroutine(DelayInvoke(()=>{
				Shader.SetGlobalVector("clipRange",new Vector4 (1990, 10, 2010, -10));
				clear ();
				this.onCancel ();
			},0.2f));
		}
		public void OnNextPage(){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(onNextPage,0.2f));
		}
		public void OnLastPage(){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(onLastPage,0.2f));
		}
		public override void Remove()
		{	
			clear ();
		}

		public void OnSearch(){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(onSearch,0.2f));
		}
		public void OnInputCode(){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(onInputCode,0.2f));
		}

		public void OnDeleteFriend(RankItemView itemView){
			if (!LockUI(0.4f)) {
				return;
			}
			StartCoroutine(DelayInvoke(()=>{onDeleteFriend(itemView);},0.2f));
		}
		/// <summary>
		/// Unlike most handlers, onSendHeart fires at once, without the 0.2 s delay.
		/// </summary>
		public void OnSendHeart(RankItemView itemView){
			if (!LockUI(0.4f)) {
				return;
			}
			onSendHeart(itemView);
		}
		/// <summary>
		/// The row's own animation plays only if the row exists and is active. The panel animation
		/// always plays, and the label takes the new value 0.4 s into it.
		/// </summary>
		public void PlayFriendPointAnim(string uid,string num)
		{
			var itemView = GetItemByID (uid);
			if (itemView != null && itemView.gameObject.activeInHierarchy) {
				itemView.PlayFriendPointAni (send_interval);
			}
			StartCoroutine (PlayFriendPointAnim (num));
		}
		IEnumerator PlayFriendPointAnim(string fpNum)
		{
			friendPointAni.Play ();
			yield return new WaitForSeconds (0.4f);
			this.friendPoint = fpNum;
		}
		/// <summary>
		/// A linear search over the grid children that compares both uids after trimming; the first
		/// match is returned, and children without a RankItemView are skipped.
		/// </summary>
		public RankItemView GetItemByID(string uid)
		{
			var children_list = grid.GetChildList ();
			for (int i = 0; i < children_list.Count; i++) {
				var rankItemView = children_list [i].GetComponent<RankItemView> ();
				if (rankItemView != null && rankItemView.data.uid.Trim () == uid.Trim ()) {
					return rankItemView;
				}
			}
			return null;
		}

		/// <summary>
		/// Only the local player's row reacts. recieve_heart turns 1 into 0 and any other value
		/// into 1, the yes and no indicators follow it, and only then is onReceiveHeart raised.
		/// </summary>
		public void OnRecieveHeart(RankItemView itemView)
		{
			if (!LockUI(0.4f)) {
				return;
			}
			if (itemView.data.is_local) {
				itemView.user.recieve_heart=(itemView.user.recieve_heart==1?0:1);
				itemView.yes_receive.gameObject.SetActive(itemView.user.recieve_heart==1);
				itemView.not_receive.gameObject.SetActive(!(itemView.user.recieve_heart==1));
				onReceiveHeart(itemView);
			}
		}

		/// <summary>
		/// Destroy takes effect at the end of the frame, so the immediate Repoistion still sees the
		/// row, and the Repoistion invoked 0.1 s later lays out the grid without it. An unknown fid
		/// only triggers the immediate reposition.
		/// </summary>
		public void ConfirmDeleteFriend(string fid){
			//不能直接销毁 会报错
			//改成另外取消Child和销毁
			var children_list = grid.GetChildList ();
			for (int i = 0; i < children_list.Count; i++) {
				var check_child = children_list [i];
				var rankItemView = check_child.GetComponent<RankItemView> ();

				if (null == rankItemView) {
					Debug.LogError ("ConfirmDeleteFriend  item is null " + check_child.name + " is "+check_child.gameObject.activeInHierarchy);
					continue;
				}

				if (rankItemView.data.uid.Trim () == fid.Trim ()) {
					UnityEngine.Object.Destroy (rankItemView.gameObject);
					Invoke ("Repoistion",0.1f);
					break;
				}
			}
			Repoistion();
		}

        public void OnFacebook(){
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onFacebookLogin, 0.2f));
        }
        public void OnClickBannerSetting()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            // Fires at once after the lock check, with no delay.
            onBannerSetting(); 
        }
        /// <summary>
        /// Does nothing when no Facebook button copy exists; otherwise it removes the copy and lays
        /// out the grid again.
        /// </summary>
        public void RemoveFacebook(){
            if(facebookBtnCopy!=null){
                NGUITools.Destroy(facebookBtnCopy);
                facebookBtnCopy = null;
                grid.Reposition();
            }
        }
		/// <summary>
		/// Example: with 45 friends, page 2 gives 45 &gt; 40, so the arrow shows; page 3 gives 45
		/// &gt; 60, which fails, so it is hidden.
		/// </summary>
		public void UpOutBounds()
		{
			if (friends != null && friends.Count > PageNum * SHOW_FRIEND_NUM) {
				nextPageArrow.SetActive (true);
			} else {
				nextPageArrow.SetActive (false);
			}
		}
        /// <summary>
        /// Swaps the banner texture of the first row whose trimmed uid equals userID; userID itself
        /// is not trimmed. The texture loads from RankBanner/ plus banner.
        /// </summary>
        public void SetRankBanner(string banner,string userID)
        {
            
			var children_list = grid.GetChildList ();
			for (int i = 0; i < children_list.Count; i++) {
				var rankItemView = children_list [i].GetComponent<RankItemView> ();
				if (rankItemView != null && rankItemView.data.uid.Trim () == userID) {
                    rankItemView.bannerSprite.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>("RankBanner/" + banner);
					return;
				}
			}
        }
    }
}
