/*
 * Component extension methods that forward asset bundle unloading to UIManager and
 * HotUpdateDataCache, keyed by the bundle path.
 */
using calmefen;
using UnityEngine;

public static class UIExtensionClass {

	/// <summary>
	/// Returns the same path it was given, so a call can be used inline where the path is needed.
	/// </summary>
	public static string AutoUnload(this Component target, string pathAssetBundle, bool unloadAllLoadedObjects = true) {
		UIManager.SetAutoUnloadAssetBundle(target, pathAssetBundle, unloadAllLoadedObjects);
		return pathAssetBundle;
	}

	public static bool UnloadAssetBundle(this Component target, string pathAssetBundle, bool unloadAllLoadedObjects = true) {
		return HotUpdateDataCache.UnloadAssetBundle(pathAssetBundle, unloadAllLoadedObjects);
	}
}
