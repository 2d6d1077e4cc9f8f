/*
 * The local side of hot update: the cache folder under Application.persistentDataPath where
 * HotUpdateImportWWW stores downloaded files, laid out like the Resources folder. Files are found
 * by resource path without extension, case-insensitively ("configuration/worlds" finds
 * "Configuration/worlds.json"). Loaded assets are kept per "bundle" (the resource path they were
 * loaded under) until that bundle is unloaded. Only data files (json, txt, csv, xml) can be turned
 * into assets here; they load as TextAsset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace calmefen
{
    public static class HotUpdateDataCache
    {
        static readonly string[] TEXT_EXTENSIONS = { ".json", ".txt", ".csv", ".xml" };

        /// <summary>
        /// Lower-case resource path without extension to full file path; built on first use and
        /// dropped by Refresh after a download.
        /// </summary>
        static Dictionary<string, string> _localFiles;
        static readonly Dictionary<string, Dictionary<string, UnityEngine.Object>> _bundles = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

        public static string root
        {
            get { return Path.Combine(Application.persistentDataPath, FileDefine.HOT_UPDATE_FOLDER); }
        }

        /// <summary>
        /// Loads asset `name` of bundle `path` from the cache, else from Resources at path/name.
        /// </summary>
        public static UnityEngine.Object read(string path, string name)
        {
            string assetPath = FileHelper.ContactPath(path, name);
            UnityEngine.Object asset = LoadLocal(path, assetPath, typeof(UnityEngine.Object));
            return asset != null ? asset : Resources.Load(assetPath);
        }

        /// <summary>
        /// Forgets the assets loaded under `path`; with unloadAllLoadedObjects they are destroyed as
        /// well. Returns false when nothing was loaded under that path.
        /// </summary>
        public static bool UnloadAssetBundle(string path, bool unloadAllLoadedObjects)
        {
            string key = Key(path);
            Dictionary<string, UnityEngine.Object> assets;
            if (!_bundles.TryGetValue(key, out assets))
            {
                return false;
            }
            _bundles.Remove(key);
            if (unloadAllLoadedObjects)
            {
                foreach (UnityEngine.Object asset in assets.Values)
                {
                    UnityEngine.Object.Destroy(asset);
                }
            }
            return true;
        }

        /// <summary>
        /// Forgets every loaded asset and the file index (the files stay on disk).
        /// </summary>
        public static void unload()
        {
            _bundles.Clear();
            _localFiles = null;
        }

        /// <summary>
        /// The cached file for a resource path, or null when there is no local copy.
        /// </summary>
        internal static string FindLocalFile(string path)
        {
            string file;
            return LocalFiles.TryGetValue(Key(path), out file) ? file : null;
        }

        /// <summary>
        /// Cached data files directly in or below the resource folder `path`, in path order.
        /// </summary>
        internal static List<string> FindLocalFiles(string path)
        {
            string prefix = Key(path) + "/";
            var keys = new List<string>();
            foreach (string key in LocalFiles.Keys)
            {
                if (key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    keys.Add(key);
                }
            }
            keys.Sort(StringComparer.Ordinal);
            var files = new List<string>();
            foreach (string key in keys)
            {
                files.Add(LocalFiles[key]);
            }
            return files;
        }

        /// <summary>
        /// The asset at resource path `assetPath` from the cache, kept under bundle `bundlePath`; null
        /// when there is no local copy or it is not a data file the requested type can hold.
        /// </summary>
        internal static UnityEngine.Object LoadLocal(string bundlePath, string assetPath, Type type)
        {
            string file = FindLocalFile(assetPath);
            if (file == null || !type.IsAssignableFrom(typeof(TextAsset)) || !IsTextFile(file))
            {
                return null;
            }
            string bundleKey = Key(bundlePath);
            string assetKey = Key(assetPath);
            Dictionary<string, UnityEngine.Object> assets;
            if (!_bundles.TryGetValue(bundleKey, out assets))
            {
                assets = new Dictionary<string, UnityEngine.Object>();
                _bundles[bundleKey] = assets;
            }
            UnityEngine.Object asset;
            if (!assets.TryGetValue(assetKey, out asset) || asset == null)
            {
                asset = ReadTextAsset(file);
                assets[assetKey] = asset;
            }
            return asset;
        }

        internal static TextAsset ReadTextAsset(string file)
        {
            var asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        internal static bool IsTextFile(string file)
        {
            return Array.IndexOf(TEXT_EXTENSIONS, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Called after files were downloaded: the index is rebuilt and assets loaded from the old
        /// files are forgotten, so the next load reads the new ones.
        /// </summary>
        internal static void Refresh()
        {
            unload();
        }

        static string Key(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/').ToLowerInvariant();
        }

        static Dictionary<string, string> LocalFiles
        {
            get
            {
                if (_localFiles == null)
                {
                    _localFiles = new Dictionary<string, string>();
                    if (Directory.Exists(root))
                    {
                        string list = Path.Combine(root, FileDefine.HOT_UPDATE_FILE_LIST);
                        string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
                        Array.Sort(files, StringComparer.Ordinal);
                        foreach (string file in files)
                        {
                            if (file == list)
                            {
                                continue;
                            }
                            string relative = Path.GetRelativePath(root, file);
                            string withoutExtension = Path.Combine(Path.GetDirectoryName(relative), Path.GetFileNameWithoutExtension(relative));
                            string key = Key(withoutExtension);
                            if (!_localFiles.ContainsKey(key))
                            {
                                _localFiles[key] = file;
                            }
                        }
                    }
                }
                return _localFiles;
            }
        }
    }
}
