// The host: it plays Unity's part and no more. It builds each scene's root objects (the scenes themselves are not
// written: a scene here is the list of its root objects and the classes of their components), runs the frames and
// prints the log. `dotnet run --project host [-- SCENE]` starts the app from the Splash scene (or the scene named);
// `-- --headless` starts HeadlessAppView as a headless run does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
                return Boot.StartHeadless() ? 0 : 1;
            }
            Boot.LoadScene(scene);
            Boot.Run(600);
            return 0;
        }
    }

    public static class Boot
    {
        // Each scene's root objects: name, tag and the classes of their components, as the scene file would hold them.
        public static readonly Dictionary<string, SceneRoot[]> scenes = new Dictionary<string, SceneRoot[]>
        {
            { "Splash", new[] { new SceneRoot("Splash", null, "SplashLoading") } },
            { "Loading", new[] { new SceneRoot("Loading", null, "LoadingHandler"), new SceneRoot("IAPService", null, "TorreDor.IAPService") } },
            { "Main", new[] {
                new SceneRoot("AppView", null, "TorreDor.AppView"),
                new SceneRoot("Services", "Services", "TorreDor.TickService", "TorreDor.LifeCycleService", "TorreDor.TrackingService",
                    "TorreDor.SbsCoreService", "TorreDor.ConfigService", "TorreDor.UserDataService", "TorreDor.CommandBucketService",
                    "TorreDor.LocalizationService", "TorreDor.FacebookService", "TorreDor.NotificationService",
                    "TorreDor.ImageCachingService", "TorreDor.AudioService", "TorreDor.AchievementsService", "Pitaya.Services.PitayaService"),
                new SceneRoot("UI Root", null, "TorreDor.NGUIRootView"),
                new SceneRoot("Main Camera", "MainCamera", "UnityEngine.Camera") } },
            { "EditorLoader", new[] { new SceneRoot("EditorLoader", null, "EditorLoader") } },
            { "HotUpdateTest", new[] { new SceneRoot("HotUpdateTest", null, "HotUpdateTest") } },
            { "TestBehaviourTree", new[] { new SceneRoot("TestBehaviourTree", null, "TestBehaviourTree") } },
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
            Engine.sceneLoader = BuildScene;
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
                var type = Find(typeName);
                if (type == null)
                {
                    Debug.LogError("HOST : " + typeName + " is not in the build yet");
                    continue;
                }
                Fill(go.AddComponent(type), go);
            }
            return go;
        }

        // The scene holds the objects a root's serialized fields point at: each empty field of a component or
        // GameObject type gets a blank child object made for it (no art: nothing is drawn).
        private static void Fill(Component component, GameObject root)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    var serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (!serialized || field.IsInitOnly || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(component, Child(root, field.Name));
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                    {
                        field.SetValue(component, Child(root, field.Name).AddComponent(field.FieldType));
                    }
                }
            }
        }

        private static GameObject Child(GameObject root, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(root.transform, false);
            return child;
        }
    }
}
