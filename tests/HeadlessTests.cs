using System.IO;
using Alsanor.Foundation.Json;
using strange.extensions.context.impl;
using TorreDor.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorreDor.Tests
{
    // The headless app as a headless run starts it (host/Headless.cs drives it as a headless driver does), and levels
    // played through it to a win and to a loss.
    public class HeadlessTests
    {
        // The engine reset first, so no object an app started by an earlier test left runs in this app's frames (the
        // models' shared instance points at this app's models).
        private static Headless Start()
        {
            UnityEngine.Engine.Reset();
            AppStart.SeedRandom();
            Context.firstContext = null;
            Boot.Setup(Path.Combine(Path.GetTempPath(), "torredor-headless-" + System.Guid.NewGuid().ToString("N")));
            return Headless.Start();
        }

        [Fact]
        public void HeadlessAppStartsWithTheShippedConfigsApplied()
        {
            var headless = Start();
            try
            {
                Assert.True(headless.app.GetInstance<ILevelList>().levels.Count >= 26);
                Assert.Equal(4, headless.app.GetInstance<ISettings>().comboMinLength);
                Assert.Same(ModelInstance.Instance.levelListService, headless.app.GetInstance<ILevelList>());
            }
            finally
            {
                headless.Stop();
            }
        }

        [Fact]
        public void FirstLevelIsWonWithStarsAndTheProgressKept()
        {
            var headless = Start();
            try
            {
                var result = headless.PlayLevel(0, 20000);

                Assert.True(result.won);
                Assert.InRange(result.stars, 1, 3);
                Assert.True(result.score > 0);
                Assert.True(result.moves <= result.maxMoves);
                var user = headless.app.GetInstance<IUser>();
                Assert.Equal(result.stars, user.GetStars(0));
                Assert.Equal(result.score, user.GetScore(0));
            }
            finally
            {
                headless.Stop();
            }
        }

        [Fact]
        public void LevelIsLostWhenTheMovesRunOut()
        {
            var headless = Start();
            try
            {
                var result = headless.PlayLevel(4, 20000);

                Assert.True(result.lost);
                Assert.Equal(result.maxMoves, result.moves);
                Assert.Equal(0, result.stars);
            }
            finally
            {
                headless.Stop();
            }
        }

        [Fact]
        public void StarsCountTheScoreThresholdsReached()
        {
            var level = new Level(new Settings(), new GameConfig(), new Colors());
            level.Update(JSON.Deserialize("{\"n\":0,\"width\":3,\"height\":3,\"maxMoves\":5,\"starThresholds\":[100,200,300]}"));

            Assert.Equal(0, level.GetStarsForScore(99));
            Assert.Equal(1, level.GetStarsForScore(100));
            Assert.Equal(2, level.GetStarsForScore(299));
            Assert.Equal(3, level.GetStarsForScore(5000));
        }
    }
}
