using System;
using System.IO;
using System.Text.Json.Nodes;
using PitayaServer;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;

namespace TorreDor.Tests
{
    // Starts the app as Unity does (Splash, Loading, Main and the AppContext chains) on a save folder, after resetting the
    // engine, the contexts and the process-wide state (broken-save flag, hot-update file index, a hot-update check the
    // engine reset cut off and the old app's event listeners, which would hold up or answer the next start's check, and
    // the analytics request pool, whose agents answer the old app's analytics) a previous start left;
    // with the host's --play player when asked.
    internal static class AppStart
    {
        public static IInjectionBinder StartApp(string save, int frames = 600, bool player = false)
        {
            Engine.Reset();
            SeedRandom();
            Context.firstContext = null;
            Pitaya.Services.PitayaUtils.DataError = false;
            calmefen.HotUpdateDataCache.unload();
            typeof(calmefen.HotUpdateImportInstance).GetField("_www", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(EvleRix.Data.UnityWebRequestComponent).GetField("m_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            ((System.Collections.IDictionary)typeof(EventManagerExtensionsClass).GetField("_listeners", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            Boot.Setup(save);
            if (player)
            {
                var host = new GameObject("Player");
                UnityEngine.Object.DontDestroyOnLoad(host);
                host.AddComponent<Player>();
            }
            Boot.LoadScene("Splash");
            Boot.Run(frames);
            return UnityEngine.Object.FindObjectOfType<AppView>().context.injectionBinder;
        }

        // The same random draws (the board's colours and refills) in every run, so a test's board plays the same.
        public static void SeedRandom()
        {
            UnityEngine.Random.InitState(1);
            Alsanor.Utils.SeededRandom.Init(1);
        }

        // The error and exception lines the log takes while action runs.
        public static string ErrorsWhile(Action action)
        {
            var errors = "";
            Application.LogCallback log = (text, trace, type) => errors += type == LogType.Error || type == LogType.Exception ? text + "\n" : "";
            Application.logMessageReceived += log;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return errors;
        }

        public static string NewSave()
        {
            return Path.Combine(Path.GetTempPath(), "torredor-" + Guid.NewGuid().ToString("N"));
        }

        // Start on the title, then on to the map as a player who has seen the opening story.
        public static IInjectionBinder StartOnMap(string save)
        {
            var app = StartApp(save);
            app.GetInstance<IUser>().storyPlayedData.Add("1");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            return app;
        }

        // Waits (up to 10 s) for the screen's view to be up, then, after its second of showing, taps it as the player does.
        public static void Tap<T>(Action<T> tap) where T : Component
        {
            for (var i = 0; i < 300; i++)
            {
                var view = UnityEngine.Object.FindObjectOfType<T>();
                if (view != null && view.gameObject.activeInHierarchy)
                {
                    Boot.Run(30);
                    tap(view);
                    Boot.Run(30);
                    return;
                }
                Boot.Run(1);
            }
            throw new Exception(typeof(T).Name + " never showed");
        }

        // Waits for the board to take input and returns the game's binder.
        public static IInjectionBinder WaitForBoard()
        {
            for (var i = 0; i < 600 && (UnityEngine.Object.FindObjectOfType<BoardView>() == null || !UnityEngine.Object.FindObjectOfType<BoardView>().acceptingInput); i++)
            {
                Boot.Run(1);
            }
            return UnityEngine.Object.FindObjectOfType<GameContextView>().context.injectionBinder;
        }

        // An activity the backend runs from two days ago to two days on.
        public static JsonNode Activity(int id, string data)
        {
            return JsonNode.Parse("{\"activity_id\":" + id + ",\"minver\":\"1.0.0\",\"usable\":1,\"data\":\"" + data + "\",\"start_time\":\""
                + DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm") + "\",\"over_time\":\"" + DateTime.Now.AddDays(2).ToString("yyyy/MM/dd HH:mm") + "\"}");
        }

        // Runs test while the backend runs the activity, and ends the activity after it.
        public static void WhileTheBackendRuns(JsonNode activity, Action test)
        {
            LocalPitayaServer.Shared.activities.Add(activity);
            try
            {
                test();
            }
            finally
            {
                LocalPitayaServer.Shared.activities.Remove(activity);
            }
        }

        // A player made on the backend, as another device's app makes one.
        public static string NewPlayer()
        {
            return (string)JsonNode.Parse(LocalPitayaServer.Shared.Handle("{\"api\":\"user/login\",\"uid\":\"\"}"))["content"]["user_id"];
        }

        // A request to the backend as the player uid, with its arguments (a JSON object).
        public static string Call(string api, string uid, string args = "{}")
        {
            return LocalPitayaServer.Shared.Handle("{\"api\":\"" + api + "\",\"uid\":\"" + uid + "\",\"args\":" + args + "}");
        }
    }
}
