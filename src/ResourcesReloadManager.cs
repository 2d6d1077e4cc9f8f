/*
 * Keeps track of the GAF movie assets loaded through GAFAssetbundleCreater so they can be let go
 * and loaded again later. RemoveAllGafMovies takes the movie clips off an object and its children
 * (a view does this when it goes); ClearGAF releases the loaded GAF assets; ClearAll does that and
 * drops every asset nothing uses any more, before a big change of scene or level.
 */
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;

public class ResourcesReloadManager
{
    private static readonly ResourcesReloadManager _instance = new ResourcesReloadManager();

    private readonly List<string> _gafAssets = new List<string>();

    public static ResourcesReloadManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Notes a GAF asset loaded under path, to be released by ClearGAF.
    /// </summary>
    public void AddGafAsset(string path)
    {
        if (!_gafAssets.Contains(path))
        {
            _gafAssets.Add(path);
        }
    }

    public void ClearGAF()
    {
        foreach (string path in _gafAssets)
        {
            calmefen.ResourcesEx.UnloadAssetBundleResources(path, false);
        }
        _gafAssets.Clear();
    }

    public static void RemoveAllGafMovies(GameObject root)
    {
        if (root == null)
        {
            return;
        }
        foreach (GAFMovieClip clip in root.GetComponentsInChildren<GAFMovieClip>(true))
        {
            Object.Destroy(clip);
        }
    }

    public static void ClearAll()
    {
        Instance.ClearGAF();
        Resources.UnloadUnusedAssets();
    }
}
