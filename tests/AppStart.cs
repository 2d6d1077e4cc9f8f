using System;
using System.IO;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;

namespace TorreDor.Tests
{
    // Starts the app as Unity does (Splash, Loading, Main and the AppContext chains) on a save folder, after resetting the
    // engine, the contexts and the process-wide state (broken-save flag, hot-update file index) a previous start left;
    // with the host's --play player when asked.
    internal static class AppStart
    {
        public static IInjectionBinder StartApp(string save, int frames = 600, bool player = false)
        {
            Engine.Reset();
            Context.firstContext = null;
            Pitaya.Services.PitayaUtils.DataError = false;
            calmefen.HotUpdateDataCache.unload();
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

        public static string NewSave()
        {
            return Path.Combine(Path.GetTempPath(), "torredor-" + Guid.NewGuid().ToString("N"));
        }
    }
}
