/*
 * Builds a developer test panel of large buttons that load a scene, spawn a prefab from resources,
 * and clear spawned objects and the hot-update cache. Callback methods poll the shared
 * _updateServer for progress and speed, show them on NGUI labels, and start GAF creation once it
 * reports completion. Other callbacks read Spine and user files from HotUpdateDataCache, keeping
 * spawned objects in fields so Cleanup can destroy them.
 */
using UnityEngine;
using System.Diagnostics;
using calmefen;
using calmefen.Base;

public class HotUpdateTest : MonoBehaviour
{
	public string PrefabPath;
	public string SpinePath;
	public string SpineName;

	public string UserFilePath;
	public string UserFileName;
	public string UserFileName2;

	public bool BakeObjects = false;
	public string UrlVersion = string.Empty;

	public GameObject NGUIRoot;
	public UILabel LabelProgressPrecision;
	public UILabel LabelProgressImprecise;
	public UILabel LabelDownloadSpeed;

	HotUpdateImportWWW _updateServer = new HotUpdateImportWWW();
	GameObject _readPrefab = null;
	GameObject _readSpine = null;

	void OnGUI ()
	{
		// Base size 120 by 30 is scaled by 4, giving 480 by 120 pixel buttons; the "tmp" button
		// takes no size options.
		float width = 120, height = 30;
		width *= 4;
		height *= 4;

		if (GUILayout.Button("Check Update", GUILayout.Width(width), GUILayout.Height(height)))
		{
			this.AddEvent<InitialSyncDataArg>((sender, arg) => OnDownloadDataCallBack());
			_updateServer.CheckUpdate(FileHelper.ContactPath(TorreDor.ServiceConsts.GetResourceURL(), FileDefine.HOT_UPDATE_FOLDER + "/" + UrlVersion));
		}
		if (GUILayout.Button("LoadScene", GUILayout.Width(width), GUILayout.Height(height)))
		{
			calmefen.SceneManager.loadSceneAsync("Loading");
		}
		if (GUILayout.Button("tmp"))
		{
			var objTest = calmefen.ResourcesEx.loadResourcesOrLocal("Prefabs/Avatar/3001");
			Instantiate(objTest);
		}
		if (GUILayout.Button("Cleanup", GUILayout.Width(width), GUILayout.Height(height)))
		{
			// Spawned objects are destroyed before the cache is unloaded, and each field is nulled
			// so a second press skips them.
			if (_readPrefab != null)
			{
				Destroy(_readPrefab);
				_readPrefab = null;
			}
			if (_readSpine != null)
			{
				Destroy(_readSpine);
				_readSpine = null;
			}
			HotUpdateDataCache.unload();
		}
	}

	void OnDownloadDataCallBack ()
	{
		LabelProgressImprecise.text = _updateServer.getProgressImprecise().ToString();
		LabelProgressPrecision.text = _updateServer.getProgressPrecision().ToString();
		LabelDownloadSpeed.text = "Speed:" + _updateServer.getDownloadSpeedFormatString();

		// Completion and error are checked separately, so one call can do both.
		if (_updateServer.isCompleted())
		{
			OnLoadPrefabByMemoryCallBack();
		}
		if (_updateServer.hasError())
		{
			UnityEngine.Debug.LogError("download data time out");
		}
	}

	void OnLoadPrefabByMemoryCallBack ()
	{
		// Only a non-empty PrefabPath gates this; the three bundle paths are fixed.
		if (!string.IsNullOrEmpty(PrefabPath))
		{
			GAFAssetbundleCreater.createFlashByAssetBundle("Assets/GAF_Source/Story/corner_1_1", null);
			GAFAssetbundleCreater.createFlashByAssetBundle("Assets/GAF_Source/Story/corner_1_2", null);
			GAFAssetbundleCreater.createFlashByAssetBundle("Assets/GAF_Source/Story/corner_1_3", null);
		}	
	}

	void OnLoadSpineByMemoryCallBack ()
	{
		// The result is kept in _readSpine so Cleanup can destroy it.
		UnityEngine.Object objSpine = calmefen.HotUpdateDataCache.read(SpinePath, SpineName);
		_readSpine = GameObject.Instantiate(objSpine) as GameObject;
		_readSpine.ResetShader();
		UnityHelper.ChangeParentLocalPosition(_readSpine, NGUIRoot);
	}

	void OnLoadLargeFileByMemoryCallBack ()
	{
		UnityEngine.Object userFile = null;
		UnityEngine.Object userFile2 = null;
		// A name left empty is not read, so its object stays null and is logged as null.
		if (!string.IsNullOrEmpty(UserFileName))
		{
			userFile = calmefen.HotUpdateDataCache.read(UserFilePath, UserFileName);
		}
		if (!string.IsNullOrEmpty(UserFileName2))
		{
			userFile2 = calmefen.HotUpdateDataCache.read(UserFilePath, UserFileName2);
		}
		UnityEngine.Debug.Log("load large file obj=" + userFile);
		UnityEngine.Debug.Log("load large file obj2=" + userFile2);
	}
}
