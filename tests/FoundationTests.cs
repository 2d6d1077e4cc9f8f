/*
 * Calls the game's base utilities the way game code does and checks what comes back. It covers
 * JSON parsed into a UI flow and into plain nodes, a signed save that notices an edited file, a
 * seeded generator that replays its values, random gem colours and movement easing. The generator
 * is static, so its sequence depends on the most recent Init call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Storage;
using Alsanor.Utils;
using Xunit;

namespace TorreDor.Tests
{
    // The game's own foundation classes, through the callers that use them: config parsing, the signed save, random play, easing.
    public class FoundationTests
    {
        [Fact]
        public void UIFlowConfigIsReadFromJson()
        {
            var flow = new UIFlow();
            // The flag "recreate" arrives as the string "true" and is still read as a boolean;
            // "lazyInstantiate" is not in the JSON, so its assertion checks the value an absent
            // key leaves.
            flow.Update(JSON.Deserialize(
                "{\"screens\":[{\"id\":\"Map\",\"prefabId\":\"WorldMap\",\"recreate\":\"true\"},{\"id\":\"Pause\",\"prefabId\":\"Pause\",\"type\":\"UGUI\"}]," +
                "\"transitions\":[{\"from\":\"Map\",\"to\":\"Pause\",\"eventId\":\"!Pause\"}],\"defaultFinalState\":\"Map\"}"));

            Assert.Equal(2, flow.screens.Count);
            Assert.True(flow.screens["Map"].recreate);
            Assert.True(flow.screens["Map"].lazyInstantiate);
            Assert.Equal(UIScreenTypeId.UGUI, flow.screens["Pause"].type);
            Assert.Equal("!Pause", flow.transitions[0].eventId);
            Assert.Equal("Map", flow.defaultFinalState);
            Assert.Equal("Pause", flow.GetScreenId("Pause"));
        }

        [Fact]
        public void JsonNodesWriteAndReadBack()
        {
            var node = JSON.Deserialize("{\"coins\":\"12\",\"stars\":[3,2],\"name\":\"\u3042\",\"nested\":{\"on\":true}}");

            // The coins are stored as the string "12", yet GetInt returns 12, so numeric strings
            // are converted.
            Assert.Equal(12, node.GetInt("coins"));
            Assert.Equal(7, node.GetInt("missing", 7));
            Assert.Equal(2, node.GetCollection("stars")[1].AsInt());
            Assert.Null(node.GetCollection("missing"));
            Assert.True(node.GetNode("nested").GetBoolean("on"));
            var again = JSON.Deserialize(JSON.Serialize(node));
            Assert.Equal("\u3042", again.GetString("name"));
            // GetString on an array node gives its JSON text, which deserializes back to [3, 2].
            Assert.Equal(new List<int> { 3, 2 }, JSON.Deserialize<List<int>>(again.GetString("stars")));
            Assert.Equal(new Dictionary<int, int> { { 1, 5 } }, JSON.Deserialize<Dictionary<int, int>>("{\"1\":5}"));
        }

        [Fact]
        public void SignedSaveLoadsWhatItSavedAndRejectsAnEditedFile()
        {
            // A fresh folder for each run keeps files from earlier runs out of the file search
            // below.
            var folder = Path.Combine(Path.GetTempPath(), "torredor-signed-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var storage = new SbsSignedStorage(new SbsBasePathStorage(folder, new SbsFileStorage()), "SIGNED_STORAGE_SECRET");

            storage.Save("userData", "{\"coins\":5}", 2);
            Assert.Equal("{\"coins\":5}", storage.Load("userData").Data);

            var file = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)[0];
            // The file is edited without being signed again, so its stored signature no longer
            // matches and Load must throw.
            File.WriteAllText(file, File.ReadAllText(file).Replace("5", "9999"));
            Assert.Throws<SbsInvalidSignatureException>(() => storage.Load("userData"));
        }

        [Fact]
        public void SeededRandomRepeatsItsSequence()
        {
            SeededRandom.Init(42);
            var first = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
            first.Shuffle();
            var draws = new[] { SeededRandom.NextInt(100), SeededRandom.NextInt(100) };

            // Reseeding with 42 and repeating the same calls in the same order must give the same
            // shuffle and the same two draws.
            SeededRandom.Init(42);
            var second = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
            second.Shuffle();

            Assert.Equal(first, second);
            Assert.Equal(draws, new[] { SeededRandom.NextInt(100), SeededRandom.NextInt(100) });
        }

        // The colour a cannon or question box made from an uncoloured item takes: any of the six gem colours.
        [Fact]
        public void ARandomGemColourCanBeAnyOfTheSix()
        {
            var colors = new Colors();
            var drawn = new HashSet<ColorId>();
            // If the six colours are equally likely, a given one is missed in 200 draws with
            // probability (5/6)^200, about 1.5e-16.
            for (var i = 0; i < 200; i++)
            {
                drawn.Add(colors.GetRandColor());
            }

            Assert.True(drawn.SetEquals(colors.allColors));
        }

        [Fact]
        public void EasingEquationsOfAMoveStartEndAndTurnBack()
        {
            var moving = new Moving();

            // With start 10, change 8 and duration 2, the values 10, 12 and 18 at times 0, 1 and 2
            // fit 10 + 8 × (t/2)²: at t = 1 that is 10 + 8 × 0.25 = 12.
            Assert.Equal(10f, moving.equation(0f, 2f, 10f, 8f), 3);
            Assert.Equal(12f, moving.equation(1f, 2f, 10f, 8f), 3);
            Assert.Equal(18f, moving.equation(2f, 2f, 10f, 8f), 3);
            // At half the duration the value is 14, the start plus half the change of 8, and at
            // the full duration it is back at the start, 10.
            Assert.Equal(14f, moving.LinearHalfReturn(1f, 2f, 10f, 8f, 0.5f), 3);
            Assert.Equal(10f, moving.LinearHalfReturn(2f, 2f, 10f, 8f, 0.5f), 3);
        }
    }
}
