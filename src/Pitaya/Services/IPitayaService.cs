/*
 * Declares the backend client contract. Friend, mail, ranking, check-in and social-binding calls
 * take an optional RestfulCallback that gets the raw JSON reply as a string, and ValidateReceipt
 * takes a headers callback instead. Server time, connection state and activity config are exposed
 * as properties. Social sign-in results come back through events and a settable status signal
 * rather than return values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using TorreDor;

namespace Pitaya.Services
{
	public enum FriendType
	{
		AllFriend = 0,
		InvitedFriend = 1,
		Facebook_friend = 2,
		InternalFriend = 3
	}

	public interface IPitayaService
	{
		/// <summary>
		/// Both signals are write-only, so the implementation receives them from outside and
		/// callers cannot read them back through this interface.
		/// </summary>
		ServerCommunicationErrorSignal serverCommunicationErrorSignal { set; }

		ServerCommunicationSignal serverCommunicationSignal { set; }

		bool isOnCommunication { get; set; }

		JSONNode activityArray { get; set; }

		JSONNode jsonNoticeConfig { get; set; }

		/// <summary>
		/// serverDate can be set from outside, but nowDate is read-only, so the current time comes
		/// from the implementation alone.
		/// </summary>
		DateTime serverDate { get; set; }

		DateTime nowDate { get; }

		bool isServerConect { get; set; }

		float gameTimeOfLastSynServer { get; set; }

		/// <summary>
		/// Default arguments are compiled into each call site, so changing a default here reaches
		/// callers only once they are rebuilt. netScout defaults to false here but to true on
		/// pingServer, checkAll, checkIn and getCheckIn, so leaving it out gives different values
		/// per method.
		/// </summary>
		void call_api(string query, string uid, RestfulCallback callback = null, Dictionary<string, string> formData = null, bool netScout = false);

		void syncFBFriendIds(string fbids);

		void getRankList(int page, string cur_name, string cur_avatar, int cur_level, int cur_stars, string banner, RestfulCallback callback = null);

		/// <summary>
		/// FriendType chooses which list is fetched; the reply still arrives only as a raw JSON
		/// string through the callback.
		/// </summary>
		void getFriendList(FriendType type, RestfulCallback callback = null);

		void inviteShare(SocialType socialType);

		void getInviteCode(SocialType socialType, RestfulCallback callback);

		void getInviteCount(RestfulCallback callback = null);

		void addFriendByCode(string inviteCode, RestfulCallback callback = null);

		void addFriendById(string friendID, RestfulCallback callback = null);

		void searchByCode(string inviteCode, RestfulCallback callback = null);

		void deleteFriend(string fids, RestfulCallback callback = null);

		/// <summary>
		/// With the defaults, getLevelScore(5) asks for level 5 with count 3.
		/// </summary>
		void getLevelScore(int level, int count = 3, RestfulCallback callback = null);

		void sendMail(string sendType, string fids, int num = 1, RestfulCallback callback = null);

		void recieveMail(string mail_id, RestfulCallback callback = null);

		void getMailList(RestfulCallback callback = null);

		void getMailCount(RestfulCallback callback = null);

		void syncPlayerData(string userName, string avatar, int totalstars, int levels, int current_level, int level_stars, int level_score, int recieve_heart, int event_levels, string banner, RestfulCallback callback = null, bool netScout = false);

		void syncEcnomicLaw(EcnomicLawData data, string source, RestfulCallback callback = null);

		void loadTextureFile(string localfile, string remoteFile, Action<Texture> doneAction, Action errorAction);

		void getFBBind(string fb_id, RestfulCallback callback = null);

		void pushLog(Dictionary<string, string> formData = null);

		void friendRequest(string friendID, RestfulCallback callback = null);

		void friendAccept(string friendID, RestfulCallback callback = null);

		void pingServer(RestfulCallback callback = null, bool netScout = true);

		void checkAll(RestfulCallback callback = null, bool netScout = true);

		void checkIn(RestfulCallback callback = null, bool netScout = true, List<string> activityTime = null);

		void getCheckIn(RestfulCallback callback = null, bool netScout = true, List<string> activityTime = null);

		void eventCheckIn(RestfulCallback callback = null, bool netScout = false, List<string> activityTime = null);

		void getActivitySwitch(RestfulCallback callback = null, bool netScout = false);

		void SyncActivityConfig();

		void getServerDate(RestfulCallback callback = null);

		/// <summary>
		/// Takes milliseconds, while GetCurrentServerTimestampSeconds returns seconds: 1500 passed
		/// here is 1.5 seconds after the Unix epoch, a factor of 1000 to keep straight when mixing
		/// the two.
		/// </summary>
		DateTime DateTimeFromUnixTimestampMillis(long servertime);

		void RespGetServerDate(string json);

		void SyncUserSocialIDs();

		void GetUserIDs();

		void InitUserDataContext(IUser userParameter, SaveUserSignal saveUserParameter);

		void WriteToBucket();

		void ReadFromBucket();

		/// <summary>
		/// The only member that takes RestfulHeadersCallback, so its handler gets response headers
		/// alongside the body.
		/// </summary>
		void ValidateReceipt(string productID, string transactionID, string receipt, string storeType, RestfulHeadersCallback callback = null);

		void PutSocialBindID(SocialData sData);

		void GetSocialBindID(SocialData sData);

		void GameCenterSignin();

		void GooglePlaySignin(bool silent);

		void SignOut();

		bool IsLoggedIn();

		/// <summary>
		/// Social-binding outcomes arrive as events, so handlers must be subscribed before the
		/// sign-in or bind call that raises them.
		/// </summary>
		event Action<SocialConflictData> OnSocialConflictIDCallback;

		event Action OnBindSocialIDCallback;

		event Action<string> OnGetBindUserIDBySocialID;

		event Action OnResolveConflictCallback;

		void SyncConflictUserID(SocialConflictData conflictData);

		SocialIDLoginStatusChangedSignal socialIDLoginStatusChangedSignal { get; set; }

		PitayaUserIDData GetPitayaUserIDData();

		/// <summary>
		/// Returns two results through out parameters: the isSbsID flag and the id string itself.
		/// </summary>
		void GetServiceID(out bool isSbsID, out string serviceiD);

		string invite_id { get; set; }

		void getNoticeList(RestfulCallback callback = null);

		long GetCurrentServerTimestampSeconds();
	}

	public delegate void RestfulCallback(string json);

	public delegate void RestfulHeadersCallback(Dictionary<string, string> headers, string responseBody);

	public enum SocialType
	{
		Twitter = 0,
		Facebook = 1,
		Line = 2,
		Clipbord = 3,
		Other = 4,
		None = 5
	}
}
