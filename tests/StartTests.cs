using System.IO;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The app as Unity starts it (Splash, Loading, Main, the AppContext chains) up to the map, then a second start from
    // the save the first one wrote.
    public class StartTests
    {
        private static IInjectionBinder StartApp(string save)
        {
            Engine.Reset();
            Context.firstContext = null;
            Boot.Setup(save);
            Boot.LoadScene("Splash");
            Boot.Run(600);
            return Object.FindObjectOfType<AppView>().context.injectionBinder;
        }

        [Fact]
        public void AppStartsToTheMapAndTheNextStartLoadsItsSave()
        {
            var save = Path.Combine(Path.GetTempPath(), "torredor-start-" + System.Guid.NewGuid().ToString("N"));

            var first = StartApp(save);
            Assert.Contains(first.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));
            var user = first.GetInstance<IUser>();
            Assert.True(user.isFirstVisit);
            user.isFirstVisit = false;
            first.GetInstance<SaveUserSignal>().Dispatch(false);

            var second = StartApp(save);
            Assert.Contains(second.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));
            Assert.False(second.GetInstance<IUser>().isFirstVisit);
        }
    }
}
