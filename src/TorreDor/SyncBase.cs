/*
 * Base for commands that sync with the network under an optional timeout. Execute resets the
 * shared state and calls ReadData, then either triggers the sync at once (timeout <= 0) or retains
 * the command and polls every frame through tickService. OnUpdate ends the run with Finish(false)
 * once the timeout has passed; otherwise, while coreService is authenticated, it hands control to
 * the subclass. Finish unsubscribes, dispatches updateAppUI only when told to, invokes callback
 * and releases. A retained run lasts until Finish is called.
 */
using System;
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public abstract class SyncBase : Command
    {
        [Inject]
        public float timeout               { get; set; }

        [Inject]
        public Action callback             { get; set; }

        [Inject]
        public ISbsCoreService coreService { get; set; }

        [Inject]
        public IConfigService        configService { get; set; }

        [Inject]
        public ITickService          tickService   { get; set; }

        [Inject]
        public UpdateAppUISignal     updateAppUI   { get; set; }

        /// <summary>
        /// Seconds added up from frame deltas since Execute and compared against timeout.
        /// </summary>
        protected float _secondsPassed = 0f;

        /// <summary>
        /// Set by a subclass's TriggerSync, so polling triggers the sync only once.
        /// </summary>
        protected bool _syncTriggered = false;

        protected abstract void ReadData();

        protected abstract void TriggerSync();

        protected abstract void UpdateOnAuthenticated();

        public override void Execute()
        {
            Log.Info("APP : SYNCING DATA WITH NETWORK ...");

            _secondsPassed = 0f;
            _syncTriggered = false;

            ReadData();

            if(timeout > 0f)
            {
                tickService.onFrameUpdate += OnUpdate;
                // Retain keeps the command alive across frames until Finish calls Release.
                Retain();
            }
            else
            {
                // Without a timeout, no frame handler is added and the command is not retained.
                TriggerSync();
            }
        }

        protected void OnUpdate(float deltaTime)
        {
            _secondsPassed += deltaTime;
            // Strictly greater: with timeout 5, the run ends on the first frame where the total
            // exceeds 5 seconds.
            if (_secondsPassed > timeout)
            {
                Log.Info("APP : SYNCING DATA TIME OUT " + _secondsPassed);
                Finish(false);
                return;
            }
            else if (coreService.state == AuthState.Authenticated)
            {
                UpdateOnAuthenticated();
            }
        }

        protected void Finish(bool updated)
        {
            Log.Info("APP : SYNCING DATA WITH NETWORK DONE");
            // Unsubscribed before the callback and Release, so OnUpdate runs no more after
            // finishing.
            tickService.onFrameUpdate -= OnUpdate;
            if (updated) updateAppUI.Dispatch();
            callback.Invoke();
            Release();
        }
    }
}
