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
        [Fact]
        public void AppStartsToTheMapAndTheNextStartLoadsItsSave()
        {
            var save = AppStart.NewSave();

            var first = AppStart.StartApp(save);
            Assert.Contains(first.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));
            var user = first.GetInstance<IUser>();
            Assert.True(user.isFirstVisit);
            user.isFirstVisit = false;
            first.GetInstance<SaveUserSignal>().Dispatch(false);

            var second = AppStart.StartApp(save);
            Assert.Contains(second.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));
            Assert.False(second.GetInstance<IUser>().isFirstVisit);
        }
    }
}
