// Stands in for UnityEngine.Resources and UnityEngine.TextAsset: text data is read from files under Resources.root
// (set by the host); prefabs are blank placeholder GameObjects and other assets blank objects (no art ships).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// TextAsset loads read the first file under Resources.root whose folders and base name match
    /// the path, ignoring case. Results are cached per type and path until the asset is destroyed
    /// or UnloadUnusedAssets runs. Unlike Unity, which returns null for a missing asset, a
    /// GameObject load makes a blank placeholder even when no file exists, and Component or other
    /// concrete Object loads make blank objects.
    /// </summary>
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            data = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The folder that plays the part of the Resources folders (set by the host).
        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Called with the path and the blank placeholder made for a prefab, so the host can give it the parts the
        // prefab would hold (set by the host).
        public static Action<string, GameObject> placeholderMade;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            lock (loaded)
            {
                if (loaded.TryGetValue(key, out Object cached) && cached)
                {
                    return cached;
                }
                Object asset = Make(path, systemTypeInstance);
                if (asset != null)
                {
                    loaded[key] = asset;
                }
                return asset;
            }
        }

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    return new TextAsset(name, File.ReadAllBytes(file));
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                var placeholder = new GameObject(name, false);
                if (placeholderMade != null)
                {
                    placeholderMade(path, placeholder);
                }
                return placeholder;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : new GameObject(name, false).AddComponent(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            try
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }

        // Resources paths are not case-sensitive: each folder of the path is matched ignoring case.
        static string FindDir(string path)
        {
            string dir = root;
            foreach (string part in path.Split('/', '\\'))
            {
                if (part.Length == 0 || !Directory.Exists(dir))
                {
                    continue;
                }
                string next = Path.Combine(dir, part);
                foreach (string d in Directory.GetDirectories(dir))
                {
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                    }
                }
                dir = next;
            }
            return dir;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(root, path);
            string dir = FindDir(Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta", StringComparison.Ordinal))
                {
                    return f;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        // Text files in the folder and its subfolders; other asset kinds have none.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return result.ToArray();
            }
            string dir = FindDir(path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (!f.EndsWith(".meta", StringComparison.Ordinal))
                    {
                        result.Add(new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)));
                    }
                }
            }
            else
            {
                Object one = Load(path, typeof(TextAsset));
                if (one != null)
                {
                    result.Add(one);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Does nothing, unlike Unity, which unloads the asset from memory. The cache here keeps
        /// holding it.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            lock (loaded)
            {
                loaded.Clear();
            }
            // Clears the whole cache at once, assets still in use included, and returns an
            // operation already done, whereas Unity unloads only unreferenced assets.
            var op = new AsyncOperation(null);
            op.isDone = true;
            return op;
        }
    }
}
