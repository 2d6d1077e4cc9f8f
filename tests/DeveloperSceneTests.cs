/*
 * Loads developer scenes by name in the host and drives them as a person would: keys through the
 * host's Input, OnGUI buttons queued in GUILayout.pressed, finger gestures on board cells, and
 * direct calls on views. StartScene clears the static engine and context state, gives each scene a
 * fresh save directory and runs a few frames. StartEditor builds on it and returns the app
 * context's binder once the editor has loaded. Log-based checks collect Unity log messages into a
 * list through Logged, and Dispose clears the static editor flag after each test.
 */
using System.Collections.Generic;
using System.IO;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The developer scenes as the host starts them by name: the scene's root built, the frames run, then driven by
    // keys and the OnGUI buttons.
    public class DeveloperSceneTests : System.IDisposable
    {
        /// <summary>
        /// Condition text of every Unity log message received while Logged is subscribed.
        /// </summary>
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// This test's save directory, where the editor tests look for the level files that saving
        /// writes.
        /// </summary>
        private string save;

        private void StartScene(string name)
        {
            // A new GUID per scene, so no test reads another's save.
            save = Path.Combine(Path.GetTempPath(), "torredor-dev-" + System.Guid.NewGuid().ToString("N"));
            // Clears static state a previous scene may have left: the engine, the first strange
            // context and GUI buttons queued as pressed but not yet consumed.
            Engine.Reset();
            Context.firstContext = null;
            GUILayout.pressed.Clear();
            Boot.Setup(save);
            Boot.LoadScene(name);
            Boot.Run(5);
        }

        // The level editor started as the host starts it, its app context once it has loaded.
        private IInjectionBinder StartEditor()
        {
            StartScene("EditorLoader");
            // Frames for the editor scene to load its contexts before AppView is looked up.
            Boot.Run(600);
            return Object.FindObjectOfType<AppView>().context.injectionBinder;
        }

        public void Dispose()
        {
            // Static, so it would stay set for the next test if not cleared.
            EditorLoader.isActive = false;
        }

        /// <summary>
        /// Matches Unity's log callback signature; only the message text is kept.
        /// </summary>
        private void Logged(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
        }

        [Fact]
        public void BehaviourTreeStepsMoveOnAnArrowKeyAndJumpOnSpace()
        {
            // Subscribed before the scene starts, so messages logged at startup are caught too.
            Application.logMessageReceived += Logged;
            try
            {
                StartScene("TestBehaviourTree");
                Input.SetKey(KeyCode.LeftArrow, true);
                Boot.Run(3);
                Input.SetKey(KeyCode.LeftArrow, false);
                Boot.Run(3);
                Assert.Contains("move left", log);
                // Only the held direction may be logged.
                Assert.DoesNotContain("move up", log);

                Input.SetKey(KeyCode.Space, true);
                Boot.Run(1);
                Input.SetKey(KeyCode.Space, false);
                // Space is held one frame, and the 30 frames after let the jump log both its start
                // and end.
                Boot.Run(30);
                Assert.Contains("jumping...", log);
                Assert.Contains("jump end", log);
            }
            finally
            {
                // Unsubscribed even on failure, so later tests don't write into this instance's
                // list.
                Application.logMessageReceived -= Logged;
            }
        }

        [Fact]
        public void HotUpdatePanelCheckUpdateDownloadsTheListedFileIntoTheCache()
        {
            StartScene("HotUpdateTest");
            var panel = Object.FindObjectOfType<HotUpdateTest>();
            // Queues the OnGUI button labelled "Check Update" as pressed.
            GUILayout.pressed.Add("Check Update");
            // Polls for up to 300 frames until the progress label reads "1"; the 5 ms sleep lets
            // real time pass between frames.
            for (var i = 0; i < 300 && panel.LabelProgressImprecise.text != "1"; i++)
            {
                Boot.Run(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.Equal("1", panel.LabelProgressImprecise.text);
            var file = Path.Combine(calmefen.HotUpdateDataCache.root, "HotUpdateTest", "sample.txt");
            // The cached file must match the source under host/content byte for byte as text.
            Assert.Equal(File.ReadAllText(Path.Combine(Boot.RepoRoot(), "host", "content", "HotUpdate", "HotUpdateTest", "sample.txt")), File.ReadAllText(file));
            // The cache's read takes the name without its extension and returns the same text as a
            // TextAsset.
            Assert.Equal(File.ReadAllText(file), ((TextAsset)calmefen.HotUpdateDataCache.read("HotUpdateTest", "sample")).text);
        }

        [Fact]
        public void EditorLoaderStartsTheEditorAndSavingWritesTheLevelsIntoTheSave()
        {
            var app = StartEditor();
            Assert.Contains(app.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("EditorHUD"));
            // The editor must start straight into its HUD, never through the world map.
            Assert.DoesNotContain(app.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));

            Object.FindObjectOfType<EditorHUDView>().OnSave();
            Boot.Run(30);
            var written = Path.Combine(save, "Resources", "Configuration", "normal_level_1.json");
            Assert.True(File.Exists(written));
            // The saved level is keyed "00000", the key the round-trip test reads back.
            Assert.Contains("\"00000\"", File.ReadAllText(written));
        }

        // The editor's whole job: brushes picked by key place and remove a blocker on the tapped cells, the settings form
        // sets the moves and the name, and a colour goal, a spawn ratio and a colour's order typed into its rows, Play
        // plays the edited level, quitting it brings the editor back, and Save writes the level, which reads back the same.
        [Fact]
        public void EditorEditsALevelPlaysItAndSavesIt()
        {
            var app = StartEditor();
            var game = Object.FindObjectOfType<GameContextView>().context.injectionBinder;
            var board = game.GetInstance<IBoard>();
            var level = app.GetInstance<ILevelList>().level;
            // Only cells on the board count, so indices 10 and 11 of this array are visible cells.
            var cells = System.Array.FindAll(Object.FindObjectsOfType<TouchIndex>(), cell => !board.IsInvisible(cell.index));
            int placed = cells[10].index, removed = cells[11].index;

            // With brush 1, cells 10 and 11 get "+"; after Escape, cell 11 is tapped again and
            // goes back to "*".
            Press(KeyCode.Alpha1);
            TapCell(cells[10]);
            TapCell(cells[11]);
            Press(KeyCode.Escape);
            TapCell(cells[11]);
            Assert.Equal("+", level.GetFromLayer("items", "types", board.GetGridX(placed), board.GetGridY(placed)));
            Assert.Equal("*", level.GetFromLayer("items", "types", board.GetGridX(removed), board.GetGridY(removed)));

            Object.FindObjectOfType<EditorHUDView>().OnLevelSettings();
            Boot.Run(30);
            var form = Object.FindObjectOfType<LevelSettingsView>();
            form.title = "edited";
            form.moves = 7;
            // Row 1 of the goals gets 15, row 0 of the spawn ratios 30 (checked as Dirt_1 below)
            // and row 4 of the order 4 (checked as colours[4] at position 4).
            Type(form.colorObjectiveGrid, 1, 15);
            Type(form.spawnRatioGrid, 0, 30);
            Type(form.colorOrderGrid, 4, 4);
            Object.FindObjectOfType<EditorHUDView>().OnPlay();
            AppStart.Tap<PreStartView>(view => view.OnStart());
            Boot.Run(300);
            AppStart.Tap<GameHUDView>(view => view.OnPause());
            var played = game.GetInstance<ILevel>();
            var colors = app.GetInstance<IColors>().allColors;
            Assert.Equal(7, played.maxMoves);
            Assert.Equal("edited", played.name);
            Assert.Contains(played.colorWinningConditions, goal => goal.colors.Contains(colors[1]) && goal.amount == 15);
            Assert.Equal(30, played.itemSpawnPercentages["Dirt_1"]);
            Assert.Equal(colors[4], played.colorSpawningOrder[4]);
            Assert.True(board.GetItemAt(LayerId.Items, placed).HasComponent(CId.Blocking));
            Assert.False(board.GetItemAt(LayerId.Items, removed).HasComponent(CId.Blocking));

            // Leaving the game goes through pause, surrender and defeat before the editor HUD is
            // back.
            AppStart.Tap<PauseView>(view => view.OnQuit());
            AppStart.Tap<SurrenderView>(view => view.OnClose());
            AppStart.Tap<DefeatView>(view => view.OnClose());
            Assert.Equal("Game|EditorHUD", app.GetInstance<IUIFlow>().screenStack);

            Object.FindObjectOfType<EditorHUDView>().OnSave();
            Boot.Run(30);
            var written = Alsanor.Foundation.Json.JSON.Deserialize(File.ReadAllText(Path.Combine(save, "Resources", "Configuration", "normal_level_1.json")));
            // A new level built from the same services reads the saved content; equal serialised
            // JSON shows that nothing was lost in the round trip.
            var read = new Level(app.GetInstance<ISettings>(), app.GetInstance<IGameConfig>(), app.GetInstance<IColors>());
            read.Update(written.GetDictionary("content")["00000"]);
            Assert.Equal(LitJson.JsonMapper.ToJson(level.Serialize()), LitJson.JsonMapper.ToJson(read.Serialize()));
            Assert.Equal("edited", read.name);
            Assert.Equal("+", read.GetFromLayer("items", "types", board.GetGridX(placed), board.GetGridY(placed)));
        }

        // Closing the settings form with its own close keeps the level (its colour goal, a goal typed before the close and
        // its colour order): Play plays it on a board that takes input.
        [Fact]
        public void EditorSettingsFormClosedKeepsTheLevelThatPlayPlays()
        {
            var app = StartEditor();
            var level = app.GetInstance<ILevelList>().level;
            var colors = app.GetInstance<IColors>().allColors;
            // Copied before the form is opened, to compare with the played level.
            var order = new List<ColorId>(level.colorSpawningOrder);
            var goal = level.colorWinningConditions[0];

            Object.FindObjectOfType<EditorHUDView>().OnLevelSettings();
            Boot.Run(30);
            Type(Object.FindObjectOfType<LevelSettingsView>().colorObjectiveGrid, 5, 15);
            Object.FindObjectOfType<LevelSettingsView>().OnClose();
            Object.FindObjectOfType<EditorHUDView>().OnPlay();
            AppStart.Tap<PreStartView>(view => view.OnStart());
            var played = AppStart.WaitForBoard().GetInstance<ILevel>();

            Assert.True(Object.FindObjectOfType<BoardView>().acceptingInput);
            Assert.Equal(order, played.colorSpawningOrder);
            Assert.Contains(played.colorWinningConditions, kept => kept.colors.Contains(goal.colors[0]) && kept.amount == goal.amount);
            Assert.Contains(played.colorWinningConditions, typed => typed.colors.Contains(colors[5]) && typed.amount == 15);
        }

        // Types number into the input of the settings form's row under grid.
        private static void Type(UIGrid grid, int row, int number)
        {
            // Rows are the grid's children in order; the first UIInput under the row gets the
            // number as text.
            grid.transform.GetChild(row).GetComponentInChildren<UIInput>().value = number.ToString();
        }

        /// <summary>
        /// Held for one frame and released for one, so the key goes down once.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Boot.Run(1);
            Input.SetKey(key, false);
            Boot.Run(1);
        }

        private static void TapCell(TouchIndex cell)
        {
            // Finger 0 goes down and up on the cell's own object; the position is unused, so it is
            // zero.
            FingerGestures.FingerDown(0, Vector2.zero, cell.gameObject);
            FingerGestures.FingerUp(0, Vector2.zero, cell.gameObject);
            Boot.Run(5);
        }
    }
}
