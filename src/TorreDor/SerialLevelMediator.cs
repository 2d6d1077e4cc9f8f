/*
 * Drives the serial-level screen. Each refresh reads the player's progress through the serial
 * level list, picks a cover texture, and passes the marker index and the all-clear flag to the
 * view. When progress is unfinished, it also stores that level as current and dispatches the
 * change signal, which StartGame later checks. Button handlers play the button sound and forward
 * screen events.
 */
using calmefen;
using calmefen.Base;
using UnityEngine;

namespace TorreDor
{
    public class SerialLevelMediator : ManagedMediator<ISerialLevelView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }
        [Inject] public IUIState uiState { get; set; }

        /// <summary>
        /// Each handler added here is removed in TearDown, so the two lists must stay in step.
        /// </summary>
        protected override void WireUp()
        {
            view.onStart += StartGame;
            view.onCancel += Cancel;
        }

        protected override void TearDown()
        {
            view.onStart -= StartGame;
            view.onCancel -= Cancel;
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        public override void RefreshView()
        {
            base.RefreshView();
            // A result of 0 is treated below as every level finished; any other value is used as
            // the level to play next.
            int finishedId = uiState.serialLevel.GetSerialLevelState(levelList.serialLevelLevels);
            string show = "";
            // Builds the cover key by appending each level index plus one, so levels 0, 4 and 9
            // give "1510".
            for (int i = 0; i < levelList.serialLevelLevels.Count; i++)
            {
                show += (levelList.serialLevelLevels[i] + 1);
            }
            if (finishedId == 0)
            {
                // The "b" cover is the all-clear one; setting levelIndex to the level count makes
                // every marker show as done.
                Texture t = ResourcesEx.LoadResourcesOrLocal<Texture>("SerialLevelCover/" + show + "b");
                view.coverTex = t;
                view.levelIndex = levelList.serialLevelLevels.Count;
                view.isAllClear = true;
            }
            else
            {
                Texture t = ResourcesEx.LoadResourcesOrLocal<Texture>("SerialLevelCover/" + show + "a");
                view.coverTex = t;
                view.levelIndex = levelList.serialLevelLevels.IndexOf(finishedId);
                view.isAllClear = false;
                // Storing the level here and dispatching the signal is what lets StartGame pass
                // its currentLevelIndex check.
                levelList.currentLevelIndex = finishedId;
                currentLevelIndexChanged.Dispatch();
            }
            view.Refresh();

        }
        void StartGame()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // Nothing is dispatched unless the stored level index is above zero and is a serial
            // level.
            if (levelList.currentLevelIndex > 0 && LevelType.IsSerialLevel(levelList.currentLevelIndex))
            {
                managedViewEvent.Dispatch("!ShowSerialLevelPreStart");//预显示
            }
        }

        void Cancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Cancel");
        }
    }
}
