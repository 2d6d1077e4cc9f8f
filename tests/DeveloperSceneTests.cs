using System.Collections.Generic;
using System.IO;
using strange.extensions.context.impl;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The developer scenes as the host starts them by name: the scene's root built, the frames run, then driven by
    // keys and the OnGUI buttons.
    public class DeveloperSceneTests
    {
        private readonly List<string> log = new List<string>();

        private string save;

        private void StartScene(string name)
        {
            save = Path.Combine(Path.GetTempPath(), "torredor-dev-" + System.Guid.NewGuid().ToString("N"));
            Engine.Reset();
            Context.firstContext = null;
            GUILayout.pressed.Clear();
            Boot.Setup(save);
            Boot.LoadScene(name);
            Boot.Run(5);
        }

        private void Logged(string condition, string stackTrace, LogType type)
        {
            log.Add(condition);
        }

        [Fact]
        public void BehaviourTreeStepsMoveOnAnArrowKeyAndJumpOnSpace()
        {
            Application.logMessageReceived += Logged;
            try
            {
                StartScene("TestBehaviourTree");
                Input.SetKey(KeyCode.LeftArrow, true);
                Boot.Run(3);
                Input.SetKey(KeyCode.LeftArrow, false);
                Boot.Run(3);
                Assert.Contains("move left", log);
                Assert.DoesNotContain("move up", log);

                Input.SetKey(KeyCode.Space, true);
                Boot.Run(1);
                Input.SetKey(KeyCode.Space, false);
                Boot.Run(30);
                Assert.Contains("jumping...", log);
                Assert.Contains("jump end", log);
            }
            finally
            {
                Application.logMessageReceived -= Logged;
            }
        }

        [Fact]
        public void HotUpdatePanelCheckUpdateDownloadsTheListedFileIntoTheCache()
        {
            StartScene("HotUpdateTest");
            var panel = Object.FindObjectOfType<HotUpdateTest>();
            GUILayout.pressed.Add("Check Update");
            for (var i = 0; i < 300 && panel.LabelProgressImprecise.text != "1"; i++)
            {
                Boot.Run(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.Equal("1", panel.LabelProgressImprecise.text);
            var file = Path.Combine(calmefen.HotUpdateDataCache.root, "HotUpdateTest", "sample.txt");
            Assert.Equal(File.ReadAllText(Path.Combine(Boot.RepoRoot(), "host", "content", "HotUpdate", "HotUpdateTest", "sample.txt")), File.ReadAllText(file));
            Assert.Equal(File.ReadAllText(file), ((TextAsset)calmefen.HotUpdateDataCache.read("HotUpdateTest", "sample")).text);
        }

        [Fact]
        public void EditorLoaderStartsTheEditorAndSavingWritesTheLevelsIntoTheSave()
        {
            try
            {
                StartScene("EditorLoader");
                Boot.Run(600);
                var app = Object.FindObjectOfType<AppView>().context.injectionBinder;
                Assert.Contains(app.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("EditorHUD"));
                Assert.DoesNotContain(app.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));

                Object.FindObjectOfType<EditorHUDView>().OnSave();
                Boot.Run(30);
                var written = Path.Combine(save, "Resources", "Configuration", "normal_level_1.json");
                Assert.True(File.Exists(written));
                Assert.Contains("\"00000\"", File.ReadAllText(written));
            }
            finally
            {
                EditorLoader.isActive = false;
            }
        }
    }
}
