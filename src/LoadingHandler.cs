/*
 * Drives startup once the loading scene is up. Awake clears reloaded resources, caps the frame
 * rate, and sets up tracking, SBS, error analytics and PitayaData before anything else runs. Start flags safe
 * mode and tells the splash logo to fade out. When the intro animation pauses, the loading view is
 * shown and the Main scene loads additively. CleanUp unhooks the pause handler, clears the static
 * instance and destroys this object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using calmefen;
using Tracking = Alsanor.Tracking.Tracking;
using Log = TorreDor.Log;

public class LoadingHandler : MonoBehaviour
{
	AsyncOperation _loadLevelAsyncOp;

	static public LoadingHandler CurrentInstance { get; private set; }
	static public bool safeMode { get; set; }

	public GameObject loadingView;

	public IntroAnimationController introAnimationController;
	public IntroAnimationController_Spine introAnimationController_spine;

	void Awake()
	{
		ResourcesReloadManager.ClearAll();

		CurrentInstance = this;

		Application.targetFrameRate = 30;

		SetupTracking();
		SetupSbs();
		SetupPitayaData();

		Promises.MainThreadDispatcher.Init();
		introAnimationController_spine.onPause += OnAnimationPause;
	}

	void SetupTracking()
	{
		Log.OnLog += TorreDor.TrackingLogReceiver.Log;
		Tracking.Init("tracking.example/w", true);
		Tracking.onSessionStart = HandleSessionTrackingCalls;
		Tracking.AddParameterProvider(new TorreDor.BuildEnvironmentService.TrackingParameterProvider());
	}

	bool HandleSessionTrackingCalls(System.Collections.Generic.Dictionary<string, object> data)
	{
		return false;
	}

	void SetupSbs() {
		// The build environment picks the id: Production, then Staging, and any other type falls
		// back to the development id. SBS and error analytics are both initialised with the same
		// id.
		string sbsId = TorreDor.BuildEnvironmentService.type == TorreDor.BuildEnvironmentTypeId.Production ? "SBS_ID_PRODUCTION" : TorreDor.BuildEnvironmentService.type == TorreDor.BuildEnvironmentTypeId.Staging ? "SBS_ID_STAGING" : "SBS_ID_DEVELOPMENT";
		TorreDor.ServiceConsts.CurrentSbsId = sbsId;
		Alsanor.Services.SBS.Init(sbsId, true, "1.1.3");
		Alsanor.Services.ErrorAnalytics.ErrorAnalytics.Init(sbsId, 50, false);
	}

	void SetupPitayaData()
	{
		// Placeholder key and secret; the build environment is the channel, and every build but Production reports to
		// the development server.
		EvleRix.Data.PitayaData.Init("PITAYA_DATA_APP_KEY", "PITAYA_DATA_APP_SECRET", TorreDor.BuildEnvironmentService.type.ToString(), Application.platform.ToString(), TorreDor.BuildEnvironmentService.type != TorreDor.BuildEnvironmentTypeId.Production);
	}

	void Start()
	{
		InitSafeStartUp();

		SplashLoading loading = GameObject.FindObjectOfType<SplashLoading>();
		if(loading != null)
		{
			loading.FadeOut();
		}
	}

	/// <summary>
	/// The pause event can fire more than once, but the isLoadingMainScene flag lets the Main scene
	/// load start only once.
	/// </summary>
	void OnAnimationPause()
	{
		if (isLoadingMainScene == false)
		{
			isLoadingMainScene = true;

			loadingView.SetActive(true);
			StartCoroutine("LoadMainScene");
		}
	}


	bool isLoadingMainScene = false;

	/// <summary>
	/// If the marker file already exists when the game starts, safeMode is set for this launch.
	/// Otherwise an empty file is created, and Dispose releases the handle at once.
	/// </summary>
	void InitSafeStartUp()
	{
		string path = Path.Combine(Application.persistentDataPath, "safe_startup");
		if(File.Exists(path))
		{
			safeMode = true;
		}
		else
		{
			File.Create(path).Dispose();
			TorreDor.Log.Info("INIT : CREATED SAFE STARTUP FILE");
		}
	}

	IEnumerator LoadMainScene()
	{
		yield return new WaitForSeconds(0.6f);

		DateTime startTime = Alsanor.ThreadSafe.Time.UtcNow();
		TorreDor.Log.Info("INIT : LOADING MAIN ...");
		TorreDor.Log.Info("INIT : OS = " + SystemInfo.operatingSystem + ", ENV =  " + TorreDor.BuildEnvironmentService.type + ", BUNDLE VERSION = 1.1.3");
		_loadLevelAsyncOp = Application.LoadLevelAdditiveAsync("Main");

		yield return _loadLevelAsyncOp;

		TorreDor.Log.Info("INIT : LOADING MAIN DONE ["+ Alsanor.ThreadSafe.Time.UtcNow().Subtract(startTime).TotalSeconds + " s]");
	}

	public void CleanUp()
	{
		// The handler is removed before this object is destroyed, so the animation no longer calls
		// into a destroyed handler.
		introAnimationController_spine.onPause -= OnAnimationPause;
		LoadingHandler.CurrentInstance = null;
		GameObject.Destroy(this.gameObject);
	}

	public void HideLoading()
	{
		loadingView.SetActive(false);
	}
}
