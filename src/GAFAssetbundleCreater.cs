/*
 * Makes a GAF movie from the GAF asset at path (hot-update copy first, else Resources). setup runs
 * on the new clip before it starts, so the caller can set its layers. The asset is noted with
 * ResourcesReloadManager so it can be released. With no art the asset is a blank object, which
 * gets an empty movie clip.
 */
using System;
using GAF.Core;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GAFAssetbundleCreater
{
    public static GAFMovieClip createFlashByAssetBundle(string path, Action<GAFMovieClip> setup)
    {
        var asset = calmefen.ResourcesEx.LoadResourcesOrLocal(path, typeof(GameObject)) as GameObject;
        if (asset == null)
        {
            return null;
        }
        if (asset.GetComponent<GAFMovieClip>() == null)
        {
            asset.AddComponent<GAFMovieClip>();
        }
        ResourcesReloadManager.Instance.AddGafAsset(path);

        GameObject instance = Object.Instantiate(asset);
        instance.name = asset.name;
        GAFMovieClip clip = instance.GetComponent<GAFMovieClip>();
        if (setup != null)
        {
            setup(clip);
        }
        return clip;
    }
}
