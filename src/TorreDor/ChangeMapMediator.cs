/*
 * Plays a mask transition while the game moves between the normal world map and the event world
 * map. RefreshView starts the view's grow animation once and records the direction: toward the
 * event map unless "EventWorldMap" is already on the screen stack. When the view reports the mask
 * fully open, OnFadeInDone clears reloadable resources, dispatches the change event, and 0.1 s
 * later ChangeMap dispatches the matching show event. Hiding runs the view's shrink animation, and
 * OnFadeOutDone then finishes the real hide and re-arms RefreshView.
 */
using System;
using Pitaya;
using Pitaya.Services;
using strange.extensions.mediation.impl;

namespace TorreDor {
    public class ChangeMapMediator : ManagedMediator<IChangeMapView> {
        const string UI_EVENT_START_GAME = "!Start";

        Action _onGameLoaded;

        /// <summary>
        /// Guards RefreshView so a second refresh during a running transition is ignored; it is
        /// cleared only in OnFadeOutDone.
        /// </summary>
        private bool isStartedChange = false;
        /// <summary>
        /// Set after StartAnim, which is still early enough because the fade-in yields before it
        /// can raise onFadeInDone.
        /// </summary>
        private bool isToEventMap = false;

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }


        protected override void WireUp() {
            this.view.onFadeInDone += OnFadeInDone;
            this.view.onFadeOutDone += OnFadeOutDone;
        }

        protected override void TearDown() {
            this.view.onFadeInDone -= OnFadeInDone;
            this.view.onFadeOutDone -= OnFadeOutDone;
        }

        public override void RefreshView() {
            if (isStartedChange) {
                return;
            }
            isStartedChange = true;
            view.StartAnim(user.maxLevelIndex, activity.eventMap, activity.currentEventMapId);
            if (uiFlow.screenStack.Contains("EventWorldMap")) {
                isToEventMap = false;
            } else {
                isToEventMap = true;
                // The loading background is only swapped when heading into the event map.
                view.updateLoadingBackgound();
            }
        }

        private void OnFadeInDone() {
            ResourcesReloadManager.ClearAll();
            // Checked again here rather than reusing isToEventMap, so the change event follows the
            // screen stack as it stands when the mask is fully open.
            if (uiFlow.screenStack.Contains("EventWorldMap")) {
                this.managedViewEvent.Dispatch("!ChangeToNormalMap");
            } else {
                this.managedViewEvent.Dispatch("!ChangeToEventMap");
            }
            // The show event is delayed 0.1 s so the change event is dispatched first.
            Loom.QueueOnMainThread(() => {
                ChangeMap();
            }, 0.1f);
        }

        private void ChangeMap() {
            if (isToEventMap) {
                this.managedViewEvent.Dispatch("!ShowEventWorldMap");
            } else {
                this.managedViewEvent.Dispatch("!ShowWorldMap");
            }
        }

        private void OnFadeOutDone() {
            isStartedChange = false;
            // Calls the base hide directly, skipping the override below so OnDelete and a second
            // fade-out are not started again.
            base.OnHide();
        }

        protected override void OnHide() {
            _onGameLoaded = null;
            // Starts the view's shrink animation; the actual hide happens in OnFadeOutDone once it
            // ends.
            this.view.OnDelete();
        }

        private void Cancel() {

        }
    }
}
