/*
 * Manages Facebook login state, the cached friend lists and the helper sub-services, and persists
 * the lists to a file in the app's persistent data folder. Awake loads that file, indexes users by
 * facebookId, picks out the local player, and then wires sub-services whose updates write the file
 * and reload pictures. Start initialises the SDK. The init and login callbacks set state and fire
 * onLogin at most once per session, while Logout clears the cached data and fires onLogout. Update
 * passes the current time to three sub-services every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using Facebook.Unity;
using Pitaya.Services;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
using Utilities = Facebook.Unity.Utilities;

namespace TorreDor
{
	public class FacebookService : MonoBehaviour, IFacebookService
	{
		/// <summary>
		/// Saved data with a lower version is reset on load, so raising this drops every player's
		/// cached friend data.
		/// </summary>
		public const int PERSITENT_DATA_VERSION = 2;
		private const string PERSISTENT_DATA_FILENAME = "facebookServicePersistentData";
		/// <summary>
		/// Seconds added to Time.time when setting _nextLoginAttempt after a login that did not
		/// succeed while the saved data still says logged in.
		/// </summary>
		private const float LOGIN_RETRY_DELAY = 60f;
		private const string APPLINKS = "http://share.example/api/share/";
		private const string APPINVITEIMG = "http://share.example/images/fbinvite.png";

		private static readonly List<string> PERMISSIONS = new List<string>()
		{
			"public_profile",
			"email",
			"user_friends",
		};

		public event System.Action onLogin = () => { };
		public event System.Action onLogout = () => { };

		public FacebookState state { get; set; }

		public string userId
		{
			get { return GetUserID(); }
		}

		public string userName
		{
			get { return myself == null ? "" : myself.name; }
		}

		public string facebookId
		{
			get { return myself == null ? "" : myself.facebookId; }
		}

		public int friendsAmount
		{
			// Start fills both counts from the cached lists, and Logout sets them to zero.
			get { return friendsPlayingAmount + invitableFriendsAmount; }
		}

		public int friendsPlayingAmount { get; set; }
		public int invitableFriendsAmount { get; set; }

		void CaptureByUnity(string mFileName)
		{
			UnityEngine.ScreenCapture.CaptureScreenshot(mFileName, 0);
		}

		// 利用 Unity API WaitForEndOfFrame 來做 Native Screenshot
		private IEnumerator CaptureByRect(Rect mRect, string mFileName)
		{
			// After the frame finishes, ReadPixels copies the rect from the screen into an RGB
			// texture, which is then written to the file as PNG.
			yield return new WaitForEndOfFrame();

			Texture2D screenRect = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
			screenRect.ReadPixels(mRect, 0, 0);
			screenRect.Apply();

			byte[] imageBytes = screenRect.EncodeToPNG();
			File.WriteAllBytes(mFileName, imageBytes);
		}

		// 利用 Camera 做 Native Screenshot，截圖中不會包含 UI 元件
		private IEnumerator CaptureByCamera(Camera mCamera, Rect mRect, string mFileName)
		{
			yield return new WaitForEndOfFrame();

			// RenderTexture 搞不好不是必須的，不過在 View Area 換算時有差異，因此做一個新的 RT 來保險一下
			RenderTexture rt = new RenderTexture((int)mRect.width, (int)mRect.height, 0);

			// 調整相機的 targetTexture, rendering and reading pixels
			mCamera.targetTexture = rt;
			mCamera.Render();
			RenderTexture.active = rt;

			// 轉換 Camera 內容成 Texture2D 且轉存成文件
			Texture2D snapShot = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
			snapShot.ReadPixels(mRect, 0, 0);
			snapShot.Apply();

			// 將 camera 的 target texture 設定為 null, 讓他繼續更新螢幕
			mCamera.targetTexture = null;
			// The camera target and the active render texture are reset before rt is destroyed, so
			// the camera goes back to drawing to the screen.
			RenderTexture.active = null;
			GameObject.Destroy(rt);

			byte[] imageBytes = snapShot.EncodeToPNG();
			File.WriteAllBytes(mFileName, imageBytes);
		}

		/// <summary>
		/// These lists live inside the persisted data object, so changes made through them are
		/// saved by the next Write.
		/// </summary>
		public List<FacebookUser> usersPlayingGame
		{
			get { return _persistentData.data.usersPlayingGame; }
		}

		public List<FacebookUser> friendsNotPlaying
		{
			get { return _persistentData.data.friendsNotPlaying; }
		}

		public List<LevelHelper> levelHelpers
		{
			get { return _persistentData.data.levelHelpers; }
		}

		/// <summary>
		/// Built from both persisted lists in Awake; when a facebookId appears twice, the later
		/// entry is kept.
		/// </summary>
		public Dictionary<string, FacebookUser> users = new Dictionary<string, FacebookUser>();

		public FacebookUser myself;
		private Pitaya.Services.PitayaService _pitayaService;

		private TrackingService _trackingService;
		private FriendScoresService _friendScoresService;
		private ImageCachingService _imageCachingService;

		public FacebookBasicDataSubService basicDataService { get; private set; }
		public FacebookRequestSubService requestService { get; private set; }
		public FacebookFriendScoresSubService friendScoresService { get; private set; }
		public FacebookImageService imageService { get; private set; }
		public FacebookMFSSubService mfsService { get; private set; }
		public FacebookCompanionPrechargeSubService companionPrechargeService { get; private set; }

		private bool _isInitialized = false;
		private bool _onLoggedInHasBeenCalled = false;
		private float _nextLoginAttempt = float.MaxValue;
		private Alsanor.Utils.PersistentData<FacebookServiceData> _persistentData;

		void Awake()
		{
			LoadPersistentData();

			// Order matters: the sub-services capture _persistentData and the components found by
			// ConnectServices, so both must exist first.
			ConnectServices();

			SetupSubServices();
		}

		private void LoadPersistentData()
		{
			var _filePath = Path.Combine(Application.persistentDataPath, PERSISTENT_DATA_FILENAME);
			_persistentData = new PersistentData<FacebookServiceData>(_filePath);
			_persistentData.Load();

			// Older saved data is reset rather than migrated.
			if(_persistentData.data.version < PERSITENT_DATA_VERSION)
			{
				_persistentData.Reset();
			}

			FillUserDict(usersPlayingGame);
			FillUserDict(friendsNotPlaying);

			// Runs after the dictionary is filled, so legacy entries that are already known are
			// not added twice.
			HandleLegacyData();

			// At this point state reflects only the saved flag; UpdateState merges in the SDK's
			// own login status later.
			state = _persistentData.data.isLoggedIn ? FacebookState.LoggedIn : FacebookState.LoggedOut;
		}

		private void FillUserDict(List<FacebookUser> userList)
		{
			for (int i = 0; i < userList.Count; i++)
			{
				var user = userList[i];
				users[user.facebookId] = user;
				if (user.isLocalPlayer) myself = user;
			}
		}

		private void ConnectServices()
		{
			_trackingService = GetComponent<TrackingService>();
			_friendScoresService = GetComponent<FriendScoresService>();
			_imageCachingService = GetComponent<ImageCachingService>();
			imageService = GetComponent<FacebookImageService>();
			_pitayaService = GetComponent<PitayaService>();
		}

		private void SetupSubServices()
		{
			basicDataService = new FacebookBasicDataSubService(this);
			basicDataService.onBasicDataUpdate += () =>
			{
				_persistentData.Write();
				imageService.LoadAllPictures();
			};

			friendScoresService = new FacebookFriendScoresSubService(this, basicDataService, _friendScoresService);
			friendScoresService.onFriendScoresUpdate += _persistentData.Write;

			requestService = new FacebookRequestSubService(this, _trackingService);
			mfsService = new FacebookMFSSubService(this, requestService);
			companionPrechargeService = new FacebookCompanionPrechargeSubService(this);
		}

		void Start()
		{
			_isInitialized = false;
			_onLoggedInHasBeenCalled = false;
			var appId = "YOUR_FACEBOOK_APP_ID";

			Log.Info("FACEBOOK : APP ID " + appId);

			FB.Init(OnInitComplete);

			// The counts come from the cached lists, before any fresh friend data arrives.
			invitableFriendsAmount = friendsNotPlaying.Count;
			friendsPlayingAmount = usersPlayingGame.Count;
		}

		private static string GetFacebookAppId()
		{
			// CI, Unknown and any other environment fall back to the staging app id.
			switch (TorreDor.BuildEnvironmentService.type)
			{
				case BuildEnvironmentTypeId.Staging:
					return "YOUR_FACEBOOK_STAGING_APP_ID";

				case BuildEnvironmentTypeId.Production:
					return "YOUR_FACEBOOK_APP_ID";

				default:
					return "YOUR_FACEBOOK_STAGING_APP_ID";
			}
		}

		private void OnInitComplete()
		{
			Log.Info("FACEBOOK : INIT COMPLETE, LOGGED IN = " + FB.IsLoggedIn + ", PERSISTENT DATA LOGGED IN = " + _persistentData.data.isLoggedIn);

			FB.ActivateApp();

			_isInitialized = true;

			UpdateState();

			// A session that is still valid in the SDK logs in without user action; otherwise a
			// saved logged-in flag sets a retry time.
			if (FB.IsLoggedIn)
			{
				OnLoggedIn();
				_nextLoginAttempt = float.MaxValue;
			}
			else if (_persistentData.data.isLoggedIn)
			{
				_nextLoginAttempt = Time.time + LOGIN_RETRY_DELAY;
			}
		}

		void Update()
		{
			float time = Time.time;

			// Each sub-service gets Time.time, the seconds since startup, to drive its own timing.
			basicDataService.Update(time);
			requestService.Update(time);
			friendScoresService.Update(time);
		}

		void OnApplicationPause(bool paused)
		{
			if (!_isInitialized)
			{
				return;
			}
		}

        public void Login()
		{
			// Repeated calls are ignored while a login is pending or active; state stays LoggingIn
			// until LoginCallback runs UpdateState.
			if (state == FacebookState.LoggingIn || state == FacebookState.LoggedIn)
			{
				Log.Info("FACEBOOK : DISCARD FB LOGIN, STATE = " + state);
				return;
			}

			state = FacebookState.LoggingIn;
			FB.LogInWithReadPermissions(PERMISSIONS, LoginCallback);
		}

		public void AppInvite(string inviteCode = "")
		{
		}

		private void LoginCallback(ILoginResult result)
		{
			_nextLoginAttempt = float.MaxValue;
			// UpdateState sets state from the SDK's login status, so a failed login leaves it at
			// LoggedOut.
			UpdateState();
			if (FB.IsLoggedIn)
			{
				HandleTrackingCall("login");
				OnLoggedIn();
			}
			else if (_persistentData.data.isLoggedIn)
			{
				_nextLoginAttempt = Time.time + LOGIN_RETRY_DELAY;
			}
		}

		private void OnLoggedIn()
		{
			// This guard makes onLogin fire once per session even when both the init and the login
			// callback report success, and Logout clears it.
			if (!_onLoggedInHasBeenCalled)
			{
				Log.Info("FACEBOOK : LOGGED IN USER ID = " + GetUserID() + " / APP ID " + FB.AppId);
				_persistentData.data.isLoggedIn = true;
				_persistentData.Write();
				_onLoggedInHasBeenCalled = true;
				onLogin();
			}
		}

		private void UpdateState()
		{
			// Only the SDK session counts here, so an expired session allows a new login.
			state = FB.IsLoggedIn ? FacebookState.LoggedIn : FacebookState.LoggedOut;
		}

		public void Logout()
		{
			FB.LogOut();

			users.Clear();

			// The persisted lists are cleared before Write, so they are also removed from the saved
			// file.
			usersPlayingGame.Clear();
			friendsNotPlaying.Clear();
			levelHelpers.Clear();
			_imageCachingService.Clear();
			myself = null;

			invitableFriendsAmount = 0;
			friendsPlayingAmount = 0;


			_persistentData.data.isLoggedIn = false;
			_persistentData.Write();
			state = FacebookState.LoggedOut;
			// Cleared so the next successful login fires onLogin again.
			_onLoggedInHasBeenCalled = false;

			HandleTrackingCall("logout");
			onLogout();
		}

		private void HandleTrackingCall(string type)
		{
			// TrackingService is optional; without it the event is skipped.
			if (_trackingService != null)
			{
				_trackingService.TrackFacebookGeneral((type));
			}
		}

		public List<FacebookUser> GetUsersWithScoresForLevel(int levelIndex)
		{
			var usersWithScores = new List<FacebookUser>();

			for (int i = 0; i < usersPlayingGame.Count; i++)
			{
				var user = usersPlayingGame[i];

				// A friend is left out if they have no cached picture or no score for the level.
				if (user.HasScoreForLevel(levelIndex) && _imageCachingService.HasImage(user.imageId))
				{
					usersWithScores.Add(user);
				}
			}

			return usersWithScores;
		}

		public void SavePersistentData()
		{
			_persistentData.Write();
		}

		private void HandleLegacyData()
		{
			var filePath = Path.Combine(Application.persistentDataPath, "friends.json");

			if (!File.Exists(filePath))
				return;

			var legacyData = new List<FacebookUser>();

			try
			{
				// A parse failure is swallowed and leaves the list empty, and the file is still
				// deleted below, so legacy data is read at most once.
				legacyData = JSON.Deserialize<List<FacebookUser>>(File.ReadAllText(filePath));
			}
			catch { }

			for (int i = 0; i < legacyData.Count; i++)
			{
				var user = legacyData[i];

				// Only players of the game are imported, and entries already loaded from the new
				// file take precedence.
				if (user.isPlayingGame && !users.ContainsKey(user.facebookId))
				{
					users[user.facebookId] = user;
					usersPlayingGame.Add(user);
				}
			}

			File.Delete(filePath);
		}

		public static string GetUserID()
		{
			// Returns an empty string, not null, when there is no SDK session.
			if (AccessToken.CurrentAccessToken != null)
			{
				return AccessToken.CurrentAccessToken.UserId;
			}

			return "";
		}
	}

	/// <summary>
	/// Serialized shape of the persistent file; the constructor sets empty lists and the current
	/// version, so newly created data passes the version check in LoadPersistentData.
	/// </summary>
	class FacebookServiceData
	{
		public bool isLoggedIn { get; set; }
		public List<FacebookUser> usersPlayingGame { get; set; }
		public List<FacebookUser> friendsNotPlaying { get; set; }
		public List<LevelHelper> levelHelpers { get; set; }
		public int version { get; set; }

		public FacebookServiceData()
		{
			usersPlayingGame = new List<FacebookUser>();
			friendsNotPlaying = new List<FacebookUser>();
			levelHelpers = new List<LevelHelper>();
			version = FacebookService.PERSITENT_DATA_VERSION;
		}
	}
}
