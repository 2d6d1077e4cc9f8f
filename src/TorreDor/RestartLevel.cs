/*
 * Restarts the current level by first stopping the unlock popup, then removing the running game,
 * and then sending two view events. The first event, "!RestartCleanup" prefixed with screenId, is
 * the same for every supported type. The second event is chosen by the type of the current level
 * index. Unsupported types only log an error, but by then the game has already been removed.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class RestartLevel : Command
    {
        /// <summary>
        /// Used as a prefix for the cleanup event, so a screen id "Game" produces
        /// "Game!RestartCleanup".
        /// </summary>
        [Inject]
        public string screenId { get; set; }
        [Inject]
        public RemoveGameSignal removeGame { get; set; }
        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject]
        public ILevelList levelList { get; set; }
        [Inject]
        public IUser user { get; set; }
        [Inject]
        public IUIState uiState { get; set; }

        public override void Execute()
        {
            // ensure unlock level is disabled so re-completing a level doesn't show unlock window
            uiState.unlockLevel.state = ModalWindowState.NumStates;

            // The game is removed before any view event is sent, so the cleanup and restart
            // handlers run with the old game already gone.
            removeGame.Dispatch();
            // The level type is derived from the current level index each time. The default branch
            // reads it again only for its log message.
            switch (LevelType.GetLevelType(levelList.currentLevelIndex))
            {
                // Test levels fall through to Normal and restart the same way.
                case LevelType.TypeID.Test:
                case LevelType.TypeID.Normal:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!Restart");
                    break;
                case LevelType.TypeID.Mini:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!MiniRestart");
                    break;
                case LevelType.TypeID.Activity:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!StartEventLevel");
                    break;
                case LevelType.TypeID.Treasure:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    // For Treasure levels the restart event depends on a global singleton flag
                    // rather than an injected service. Inside the event map the event is
                    // "!EventRestart"; otherwise it is the main "!Restart".
                    if (ModelInstance.Instance.levelListService.isInEventMap)
                    {
                        managedViewEvent.Dispatch("!EventRestart");
                        break;
                    }else
                    {
                        managedViewEvent.Dispatch("!Restart");
                        break;
                    }
                case LevelType.TypeID.EventSpecial:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!ShowSpecialLevel");
                    break;
                case LevelType.TypeID.Serial:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!ShowSerialLevel");
                    break;
                case LevelType.TypeID.LongChallenge:
                    managedViewEvent.Dispatch(screenId + "!RestartCleanup");
                    managedViewEvent.Dispatch("!ShowLongChallengeLevel");
                    break;
                // An unknown type sends no view events at all, even though the unlock state has
                // already been changed and the game removed.
                default:
                    Debug.LogError("restart level error: unsupport type=" + LevelType.GetLevelType(levelList.currentLevelIndex));
                    break;
            }
        }
    }
}
