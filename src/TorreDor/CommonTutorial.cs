/*
 * Command that starts or advances a tutorial and drives its on-screen steps. With a tutorial name,
 * it records the name in the user's seen list, looks the tutorial up, rebinds ITutorial to it and
 * blocks world map dragging. With an empty name, it advances the tutorial that is already bound.
 * Each run moves the tutorial one step forward and dispatches that step's view data; once past the
 * last step, it re-enables dragging and hides the tutorial.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils.Math;

namespace TorreDor {
	
    public class CommonTutorial : Command {
        private ITutorial currTutorial;
        
        [Inject]
        public string tutorialName { get; set; }

        [Inject]
        public ITutorial tutorial { get; set; }
        
        [Inject]
        public ITutorialList tutorials { get; set; }

        [Inject]
        public ShowCommonTutorialStepSignal showTutorialStep { get; set; }

        [Inject]
        public HideCommonTutorialSignal hideTutorial { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }

        [Inject]
        public IUser user { get; set; }
        
        [Inject]
        public ILevelList levelList { get; set; }
        

        public override void Execute() {
            var currTutorialSet = false;
            // An empty name means the injected tutorial is continued instead of a new one being
            // started.
            if (tutorialName != "") {
                //check if player has already seen the tutorial
                if (user.tutorials.Contains(tutorialName)) {
                    return;
                }
                
                //add tutorial to the player save
                user.tutorials.Add(tutorialName);

                // The name was recorded as seen before this lookup, so every later return still
                // counts the tutorial as shown.
                currTutorial = tutorials.GetTutorial(tutorialName);
                
                //always override Tutorial with another tutorial
                if (currTutorial == tutorial) {
                    // If the tutorial is already the bound instance, nothing is rebound and no
                    // step advances.
                    return;
                }

                // No Tutorial after welcome level
                if (LevelType.IsMainLevel(levelList.currentLevelIndex) == false) {
                    currTutorial = new Tutorial();
                }
                
                // Rebinding makes later injections of ITutorial, such as a following run with an
                // empty name, receive this tutorial.
                injectionBinder.Unbind<ITutorial>();
                injectionBinder.Bind<ITutorial>().To(currTutorial).ToSingleton();
                currTutorialSet = true;
            }
            else {
                currTutorial = tutorial;
            }

            // Tutorials without steps, or inactive ones, stop here, before any drag lock or step
            // dispatch.
            if (currTutorial.hasSteps == false) {
                return;
            }
            
            if (currTutorial.isActive == false) {
                return;
            }

            TrackProgress();

            if (currTutorialSet)
            {
                // Only a newly bound tutorial locks world map dragging; InitNextStep unlocks it
                // after the last step.
                forceWorldMapDragSignal.Dispatch(false, "CommonTutorial");
            }
            
            InitNextStep();
        }
        
        private void TrackProgress() {
        }
        
        private void InitNextStep() {
            // The step is incremented before it is read, so each Execute shows the next step; a
            // null step means the tutorial is finished.
            currTutorial.IncrementStep();

            var tutorialStep = currTutorial.GetCurrentStep();
            if (tutorialStep != null) {
                Log.Info("TUTORIAL : INITIALIZING NEXT STEP");
                tutorialStep.Reset();
                
                var viewData = new TutorialViewData {
                    text = tutorialStep.textKey,
                    helpingHand = ToScreenPositions(tutorialStep.helpingHand),
                    position = tutorialStep.companionPosition,
                    characterState = tutorialStep.characterState,
                    highlightButton = tutorialStep.highlightButton,
                    highlightPanel = tutorialStep.highlightPanel,
                    specialMethod = tutorialStep.specialMethod,
                    handIndex = tutorialStep.handIndex,
                    delay = tutorialStep.delay,
                    transparent = tutorialStep.transparent
                };
                
                showTutorialStep.Dispatch(viewData);
                trackFunnel.Dispatch(tutorialStep.trackId, tutorialStep.trackName);
            }
            else {
                forceWorldMapDragSignal.Dispatch(true, "CommonTutorial");
                hideTutorial.Dispatch();
            }
        }
        
        /// <summary>
        /// Coordinates above 1000 become 1000 minus the value, e.g. 1250 gives -250; values up to
        /// 1000 pass through unchanged.
        /// </summary>
        private IList<Vector2F> ToScreenPositions(IList<Vector2<int>> helpingHand) {
            var screenPositions = new List<Vector2F>();
            for (int i = 0, imax = helpingHand.Count; i < imax; i++) {
                var pos = helpingHand[i];
                var screenPos = new Vector2F {
                    x = pos.x > 1000 ? 1000 - pos.x : pos.x,
                    y = pos.y > 1000 ? 1000 - pos.y : pos.y
                };

                screenPositions.Add(screenPos);
            }
            return screenPositions;
        }
    }
}
