// The host: it plays Unity's part and no more. It builds each scene's root objects (the scenes themselves are not
// written: a scene here is the list of its root objects and the classes of their components), runs the frames and
// prints the log. `dotnet run --project host [-- SCENE]` starts the app from the Splash scene (or the scene named);
// `-- --headless` starts HeadlessAppView as a headless run does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorreDor.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var headless = Array.IndexOf(args, "--headless") >= 0;
            var scene = "Splash";
            foreach (var arg in args)
            {
                if (!arg.StartsWith("--"))
                {
                    scene = arg;
                }
            }
            Boot.Setup(Path.Combine(Boot.RepoRoot(), "host", "save"));
            if (headless)
            {
                return Headless.Run(args);
            }
            // The game's log handler (set by AppView) writes nothing in this build; the host prints what it is given.
            TorreDor.Log.OnLog += (message, severity) =>
            {
                if (TorreDor.Log.logHandler != null)
                {
                    Console.WriteLine("[" + severity + "] " + message);
                }
            };
            var play = Array.IndexOf(args, "--play") >= 0;
            if (play)
            {
                var player = new GameObject("Player");
                UnityEngine.Object.DontDestroyOnLoad(player);
                player.AddComponent<Player>();
            }
            Boot.LoadScene(scene);
            Boot.Run(play ? 1800 : 600);
            return 0;
        }
    }

    public static class Boot
    {
        // Each scene's root objects: name, tag and the classes of their components, as the scene file would hold them.
        public static readonly Dictionary<string, SceneRoot[]> scenes = new Dictionary<string, SceneRoot[]>
        {
            { "Splash", new[] { new SceneRoot("Splash", null, "SplashLoading") } },
            { "Loading", new[] { new SceneRoot("Loading", null, "LoadingHandler"),
                new SceneRoot("LoadingView", null, "TorreDor.LoadingView", "LoadingProgress"), new SceneRoot("IAPService", null, "TorreDor.IAPService") } },
            { "Main", new[] {
                // The services start (Start) before AppView's context runs its sync init, which reads their data.
                new SceneRoot("Services", "Services", "TorreDor.TickService", "TorreDor.LifeCycleService", "TorreDor.TrackingService",
                    "TorreDor.SbsCoreService", "TorreDor.ConfigService", "TorreDor.UserDataService", "TorreDor.CommandBucketService",
                    "TorreDor.LocalizationService", "TorreDor.FacebookService", "TorreDor.NotificationService",
                    "TorreDor.ImageCachingService", "TorreDor.AudioService", "TorreDor.AchievementsService", "Pitaya.Services.PitayaService"),
                new SceneRoot("AppView", null, "TorreDor.AppView"),
                new SceneRoot("UI Root", null, "TorreDor.NGUIRootView"),
                new SceneRoot("Main Camera", "MainCamera", "UnityEngine.Camera") } },
            { "EditorLoader", new[] { new SceneRoot("EditorLoader", null, "EditorLoader") } },
            { "HotUpdateTest", new[] { new SceneRoot("HotUpdateTest", null, "HotUpdateTest") } },
            { "TestBehaviourTree", new[] { new SceneRoot("TestBehaviourTree", null, "TestBehaviourTree") } },
        };

        // The parts the code reads off prefabs that are not views (no art ships: a prefab loads as a blank placeholder):
        // the prefab's Resources path, then what it holds.
        public static readonly Dictionary<string, Action<string, GameObject>> prefabs = new Dictionary<string, Action<string, GameObject>>
        {
            // A world map page: its path with nodes "1".."12" (sprites) and its first level.
            { @"^Prefabs/UI/NGUI/WorldMap/Map(\d+)$", (path, go) =>
                {
                    var map = (TorreDor.WorldMapPath_New)SceneRoot.Add(go, "TorreDor.WorldMapPath_New", path);
                    map.startLevel = (int.Parse(Regex.Match(path, @"\d+$").Value) - 1) * WorldMapList.LEVEL_NUM_PER_MAP + 1;
                    var nodes = SceneRoot.Child(go, "nodes", path);
                    SceneRoot.Add(nodes, "WorldMapPathNodes", path + "/nodes");
                    for (var i = 1; i <= WorldMapList.LEVEL_NUM_PER_MAP; i++)
                    {
                        SceneRoot.Add(SceneRoot.Child(nodes, i.ToString(), path + "/nodes"), "UISprite", path + "/nodes/" + i);
                    }
                } },
            // The map list with its page count (the code keeps map pages 1-36 in Resources and 40 on in bundles).
            { "/mapList$", (path, go) => ((WorldMapList)SceneRoot.Add(go, "WorldMapList", path)).MAX_MAP_NUM = 40 },
            { "/mapList/levelNode$", (path, go) => SceneRoot.Add(go, "TorreDor.WorldMapLevelView_New", path) },
            { "/mapList/(picBubblePreb|heartBubblePreb)$", (path, go) => SceneRoot.Add(go, "WorldMapBubbleInfo", path) },
            // The level start screen's three stars, reached and target.
            { "^Prefabs/UI/NGUI/PreStartScreen/PreStartView$", (path, go) =>
                {
                    var view = (TorreDor.PreStartView)SceneRoot.Add(go, "TorreDor.PreStartView", path);
                    view.reachedStars = SceneRoot.Children(go, path, "reachedStars", 3);
                    view.targetStars = SceneRoot.Children(go, path, "targetStars", 3);
                    // The recommended avatar sits in a group of its own, which is shown and hidden.
                    var group = SceneRoot.Child(go, "recommend", path);
                    view.recommendAvatar = (UISprite)SceneRoot.Add(SceneRoot.Child(group, "recommendAvatar", path + "/recommend"), "UISprite", path + "/recommend/recommendAvatar");
                } },
            // An objective's icon: a sprite with its view.
            { "/objectiveIconPrefab$", (path, go) =>
                {
                    SceneRoot.Add(go, "UISprite", path);
                    SceneRoot.Add(go, "ObjectiveView", path);
                } },
            { "/PreStartView/vedioAdCollider$", (path, go) => SceneRoot.Add(go, "UISprite", path) },
            { "/UIAnimationScreen/(.*/)?heartSprite$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            // The lucky bonus movies and the avatars' frame animations.
            { "^Prefabs/UI/NGUI/LuckyBonus/RundamBonus_", (path, go) => SceneRoot.Add(go, "GAF.Core.GAFMovieClip", path) },
            { @"^Prefabs/Avatar/\d+$", (path, go) => SceneRoot.Add(go, "TorreDor.FrameAnimation", path) },
            { "/StartDiceView/item_sprite_m$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animation", path) },
            { "/IntroView/buttons$", (path, go) => SceneRoot.Add(go, "UnityEngine.Animator", path) },
        };

        public static string RepoRoot()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "TorreDor.csproj")))
            {
                dir = dir.Parent;
            }
            return dir == null ? Directory.GetCurrentDirectory() : dir.FullName;
        }

        // Points the engine at the shipped data and at the save folder, and builds scenes as Unity would load them.
        public static void Setup(string saveFolder)
        {
            Resources.root = Path.Combine(RepoRoot(), "Resources");
            Application.persistentDataPath = saveFolder;
            Application.dataPath = saveFolder;
            Engine.sceneLoader = BuildScene;
            UnityEngine.Networking.UnityWebRequest.client = new System.Net.Http.HttpClient(new LocalContent(Path.Combine(RepoRoot(), "host", "content")));
            Resources.placeholderMade = (path, go) =>
            {
                foreach (var prefab in prefabs)
                {
                    if (Regex.IsMatch(path, prefab.Key))
                    {
                        prefab.Value(path, go);
                    }
                }
            };
        }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }

        public static void BuildScene(string name)
        {
            SceneRoot[] roots;
            if (!scenes.TryGetValue(name, out roots))
            {
                Debug.LogError("HOST : no scene named " + name);
                return;
            }
            Console.WriteLine("HOST : scene " + name);
            foreach (var root in roots)
            {
                root.Build();
            }
        }

        // Runs frames of 1/30 s until the app quits or the count is reached.
        public static void Run(int frames)
        {
            for (var i = 0; i < frames && !Engine.quitRequested; i++)
            {
                Engine.Tick(1f / 30f);
            }
        }

        public static bool StartHeadless()
        {
            var type = SceneRoot.Find("TorreDor.HeadlessAppView");
            if (type == null)
            {
                Debug.LogError("HOST : TorreDor.HeadlessAppView is not in the build yet");
                return false;
            }
            var view = Activator.CreateInstance(type);
            type.GetMethod("Awake").Invoke(view, null);
            return true;
        }
    }

    // With --play the host plays the player's part: once a screen's view has been up for a second it taps, once, the
    // button that leads on: start on the home screen, skip on the opening story, the current level on the map, start
    // on the level's start screen.
    public class Player : MonoBehaviour
    {
        private static readonly KeyValuePair<string, Action<Component>>[] taps =
        {
            new KeyValuePair<string, Action<Component>>("TorreDor.IntroView", view => ((TorreDor.IntroView)view).StartGame()),
            new KeyValuePair<string, Action<Component>>("TorreDor.StoryManagerView", view => ((TorreDor.StoryManagerView)view).OnEsc()),
            new KeyValuePair<string, Action<Component>>("TorreDor.WorldMapView_New",
                view => ((TorreDor.WorldMapView_New)view).OnLevelClicked(TorreDor.ModelInstance.Instance.user.maxLevelIndex)),
            new KeyValuePair<string, Action<Component>>("TorreDor.PreStartView", view => ((TorreDor.PreStartView)view).OnStart()),
        };

        private readonly Dictionary<string, float> shownAt = new Dictionary<string, float>();
        private readonly HashSet<string> tapped = new HashSet<string>();

        private void Update()
        {
            foreach (var tap in taps)
            {
                var view = tapped.Contains(tap.Key) ? null : UnityEngine.Object.FindObjectOfType(SceneRoot.Find(tap.Key)) as Component;
                if (view == null || !view.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!shownAt.ContainsKey(tap.Key))
                {
                    shownAt[tap.Key] = Time.time;
                }
                else if (Time.time - shownAt[tap.Key] > 1f)
                {
                    tapped.Add(tap.Key);
                    Console.WriteLine("HOST : tap " + view.GetType().Name);
                    tap.Value(view);
                }
            }
        }
    }

    // The run stays off the network: requests to the game's content server are answered from a local folder (a
    // missing file is a 404); any other request fails as with no connection.
    public class LocalContent : System.Net.Http.HttpMessageHandler
    {
        private readonly string folder;

        public LocalContent(string folder)
        {
            this.folder = folder;
        }

        protected override System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, System.Threading.CancellationToken token)
        {
            var server = TorreDor.ServiceConsts.GetResourceURL().TrimEnd('/') + "/";
            var url = request.RequestUri.ToString();
            if (!url.StartsWith(server, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.Net.Http.HttpRequestException("HOST : offline, no request to " + request.RequestUri.Host);
            }
            var file = Path.Combine(folder, Uri.UnescapeDataString(request.RequestUri.AbsolutePath).TrimStart('/'));
            var found = File.Exists(file);
            Console.WriteLine("HOST : content " + request.RequestUri.AbsolutePath + (found ? "" : " (none)"));
            var response = new System.Net.Http.HttpResponseMessage(found ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.NotFound);
            response.Content = new System.Net.Http.ByteArrayContent(found ? File.ReadAllBytes(file) : new byte[0]);
            return System.Threading.Tasks.Task.FromResult(response);
        }
    }

    public class SceneRoot
    {
        public readonly string name;
        public readonly string tag;
        public readonly string[] components;

        public SceneRoot(string name, string tag, params string[] components)
        {
            this.name = name;
            this.tag = tag;
            this.components = components;
        }

        public static Type Find(string typeName)
        {
            return typeof(Engine).Assembly.GetType(typeName);
        }

        public GameObject Build()
        {
            var go = new GameObject(name);
            if (tag != null)
            {
                go.tag = tag;
            }
            foreach (var typeName in components)
            {
                Add(go, typeName);
            }
            return go;
        }

        // Adds the component of that class to go, its serialized fields filled (below). path is the Resources path of
        // go when go is a prefab, null for a scene object.
        public static Component Add(GameObject go, string typeName, string path = null)
        {
            var type = Find(typeName);
            if (type == null)
            {
                Debug.LogError("HOST : " + typeName + " is not in the build yet");
                return null;
            }
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            Fill(component, go, 0, path);
            return component;
        }

        // The scene (or prefab) holds the objects a root's serialized fields point at: each empty field of a component
        // or GameObject type gets a blank child object made for it (no art: nothing is drawn); the components made so
        // are filled the same way, a few levels deep. Arrays, lists and strings are empty rather than null, as Unity
        // saves them.
        private static void Fill(Component component, GameObject root, int depth, string path)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    var serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(HideInInspector), false);
                    if (!serialized || field.IsInitOnly || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(string))
                    {
                        field.SetValue(component, "");
                    }
                    else if (field.FieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                    else if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(component, Child(root, field.Name, path));
                    }
                    // In a prefab, a field of a view type points at a view elsewhere, not at a part of the prefab.
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                        && (path == null || !typeof(Alsanor.Strange.Mediators.IMediatableView).IsAssignableFrom(field.FieldType)))
                    {
                        var child = Child(root, field.Name, path);
                        var made = child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType);
                        field.SetValue(component, made);
                        if (depth < 3)
                        {
                            Fill(made, child, depth + 1, path == null ? null : path + "/" + field.Name);
                        }
                    }
                }
            }
        }

        // count blank children of a prefab, for an array field (name0, name1, ...).
        public static GameObject[] Children(GameObject root, string path, string name, int count)
        {
            var children = new GameObject[count];
            for (var i = 0; i < count; i++)
            {
                children[i] = Child(root, name + i, path);
            }
            return children;
        }

        // A blank child of root: a scene object, or for a prefab (path set) the placeholder Resources gives for
        // path/name.
        public static GameObject Child(GameObject root, string name, string path = null)
        {
            var child = path == null ? new GameObject(name) : (GameObject)Resources.Load(path + "/" + name, typeof(GameObject));
            child.transform.SetParent(root.transform, false);
            return child;
        }
    }
}
