/*
 * Tracks outstanding server calls and drives the network wait, error and restart screens. A
 * ServerCommunication report of false raises a counter and true lowers it. While the counter is
 * above zero, map dragging is disabled and the wait screen is shown. When it reaches zero, the
 * screen is hidden no earlier than MIN_SHOW_TIME after it first appeared. Error retry actions are
 * queued until the view's retry event replays them, and a save requested during communication is
 * deferred until communication ends.
 */
using Alsanor.Strange.Mediators;
using UnityEngine;
using System;
using TorreDor;
using System.Collections.Generic;

namespace TorreDor
{
    public class NetScoutMediator: Mediator<INetScoutView>
    {
        [Inject] public ILocalizationService localizationService { get; set; }
        [Inject] public IUser user { get; set; }

        [Inject] public ServerCommunicationErrorSignal serverCommunicationErrorSignal { get; set; }
        [Inject] public ServerCommunicationSignal serverCommunicationSignal { get; set; }
        [Inject] public ForceWorldMapDragSignal worldMapDragSignal { get; set; }
        [Inject] public IUserDataService userDataService { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public FBLoginOKSignal fbLoginOKSignal { get; set; }

        Action saveRetry;
        /// <summary>
        /// Retry actions from errors; the next OnRetry replays and clears them together.
        /// </summary>
        List<Action> retryList = new List<Action>();

        /// <summary>
        /// Count of outstanding communications. Every decrement is clamped, so it stays at zero or
        /// above.
        /// </summary>
        int commCount = 0;
        /// <summary>
        /// False from the moment a save is scheduled until SyncSaveData runs, so repeated requests
        /// in between collapse into one sync.
        /// </summary>
        bool saveOver = true;
        /// <summary>
        /// ANDed with each request's isLocal, so one non-local request since the last sync sends
        /// that sync to the network as well.
        /// </summary>
        bool localOnly = true;
        /// <summary>
        /// Time the wait screen was first shown; 0 while none is showing.
        /// </summary>
        float lastShowTime = 0;
        bool needSave = false;
        bool needRestart = false;

		const float MIN_SHOW_TIME = 1.2f;
		[Inject] public  Pitaya.Services.IPitayaService pitaya{ get; set; }
        [Inject] public IFacebookService facebookService { get;set;}

		public override void OnRegister()
        {
            serverCommunicationSignal.AddListener(ServerCommunication);
            serverCommunicationErrorSignal.AddListener(ServerCommunicationError);
            view.onRetry += OnRetry;
            view.onRestart += OnRestart;
        }

        public override void OnRemove()
        {
            serverCommunicationSignal.RemoveListener(ServerCommunication);
            serverCommunicationErrorSignal.RemoveListener(ServerCommunicationError);
            view.onRetry -= OnRetry;
            view.onRestart -= OnRestart;
        }
            

        void OnSave(bool isLocal = false)
        {
            localOnly &= isLocal;

            // During communication the save is only flagged. ServerCommunicationOver calls OnSave
            // again once the counter is zero.
            if (commCount > 0)
            {
                needSave = true;
                return;
            }

            if (!saveOver)
            {
                return;
            }

            saveOver = false;
            // Queues SyncSaveData through Loom with a 0.2 second delay argument.
            Loom.QueueOnMainThread(() => { SyncSaveData(); }, 0.2f);
        }

        void SyncSaveData()
        {
           

            userDataService.WriteToDisk(user.ExportLocal());
            
            // Always writes to disk, and syncs with the network only when some request was
            // non-local. The flags reset right away, without waiting for the network callback.
            if (!localOnly)
            {
                userDataService.SynchronizeWithNetwork(user.ExportToNetwork(), SaveCallback);
            }

            localOnly = true;
            saveOver = true;
            needSave = false;
        }

        void SaveCallback(bool success)
        {
           
            if (needRestart)
            {
                OnRestart();
            }
        }

        void OnRetry()
        {
            // Swapping in a fresh list first means retries that fail again queue into the new
            // list, not the one being iterated. Each non-null retry lowers the counter by one,
            // clamped at zero, before it runs.
            var pendingRetries = retryList;
            retryList = new List<Action>();

            foreach (var r in pendingRetries)
            {
                if (r != null)
                {
                    commCount = commCount < 1 ? 0 : commCount - 1;
                    r.Invoke();
                }
            }

            if (saveRetry != null)
            {
                saveRetry.Invoke();
                saveRetry = null;
            }

        }
            

        void OnFBLoginOKSignal()
        {


        }


        void OnRestart()
        {
            needRestart = false;
            Loom.QueueOnMainThread(() =>
            {
                Application.Quit();
            });
        }

        void ServerCommunicationError(Action retryAction, string status)
        {
            // The two matching status codes show their own screens and queue no retry. Any other
            // status queues its retry action, if given, and shows the network error screen.
            if(status == "1001"){
                view.ShowKickOut();
                return;
            }
            if(status == "10001"){
                view.ShowMaintain();
                return;
            }
            if (retryAction != null)
            {
                retryList.Add(retryAction);
            }
            view.ShowNetError(GetErrorMessage(status));
        }

        string GetErrorMessage(string status)
        {
            return "";
        }

        void ServerCommunication(bool success)
        {
            if (success)
            {
                commCount = commCount < 1 ? 0 : commCount - 1;
            }
            else
            {
                commCount++;

                // The show time is stamped only when the counter rises to 1 and no time is held,
                // so overlapping failures keep the first time.
                if (commCount == 1 && lastShowTime < 0.1f)
                {
                    lastShowTime = Time.time;
                }

				// This flag on the injected pitaya service stays true until
				// ServerCommunicationOver clears it.
				pitaya.isOnCommunication = true;
            }

            if (commCount > 0)
            {
                worldMapDragSignal.Dispatch(false, "NetScout");
                view.ShowWait();
            }
            else
            {
                // Keeps the wait screen up for at least MIN_SHOW_TIME. Example: shown at 10.0 and
                // cleared at 10.5, the end is scheduled 1.2 - 10.5 + 10.0 = 0.7 seconds later.
                if (Time.time - lastShowTime > MIN_SHOW_TIME)
                {
                    ServerCommunicationOver();
                }
                else
                {
                    Loom.QueueOnMainThread(ServerCommunicationOver, MIN_SHOW_TIME - Time.time + lastShowTime);
                }
            }
        }

        void ServerCommunicationOver()
        {
            // Re-checked because a new failure may have arrived during the delay. Otherwise the
            // screen is hidden, dragging is re-enabled and any deferred save runs.
            if (commCount > 0)
            {
                return;
            }

			pitaya.isOnCommunication = false;

            lastShowTime = 0f;
            worldMapDragSignal.Dispatch(true, "NetScout");
            view.HideAll();
            if (needSave)
            {
                OnSave();
            }
        }

        void SyncUserStars(System.Action callback)
        {
            int ct = user.levelStars.Count;
            int lastst = user.levelStars[user.levelStars.Count-1];
            int lastscore = user.levelScores[user.levelScores.Count - 1];

            int total = 0;
            foreach (int i in user.levelStars)
               total += i;
             foreach (int i in user.eventLevelStars)
                 total += i;
            if (string.IsNullOrEmpty(user.userName))
            {
                user.userName = localizationService.GetText("common_new_defaultname");
            }

        }
    }
}
