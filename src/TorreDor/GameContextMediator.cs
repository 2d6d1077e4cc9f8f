/*
 * Builds and tears down the views around the game screen. Registration creates the board from a
 * prefab and sends it, the tutorial view, the boosts view and the bubble view to mediateView. It
 * also creates three NGUI sub-views and subscribes to the game-start, view-init and remove-game
 * signals. View-init sets each NGUI view's visibility from the level and tutorial, remove-game
 * hides them, and OnRemove removes every created view and unsubscribes.
 */
using Alsanor.Strange.Mediators;
using Alsanor.Foundation.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor
{
    public class GameContextMediator: Mediator<IGameContextView>
    {
        [Inject] public ILevel level { get; set;}
        [Inject] public ITutorial tutorial { get; set;}
        [Inject] public GameStartedSignal gameStarted { get; set;}
        [Inject] public InitGameViews initGameVies{ get; set; }
        [Inject] public RemoveGameSignal removeGameSignal { get; set;}

        /// <summary>
        /// These sub-views are created in OnRegister and owned here. OnRemove removes and nulls
        /// each one, and the other handlers assume they are set and are MediatableView instances.
        /// </summary>
        IMediatableView _companionView;
        IMediatableView _tutorialView;
        IMediatableView _companionCharacterView;
        IMediatableView _board;


        public override void OnRegister()
        {
            _board = view.CreateSubView("Prefabs/Game/Board");
            mediateView.Dispatch(_board);
            mediateView.Dispatch(view.tutorialView);
            mediateView.Dispatch(view.boostsView);
            mediateView.Dispatch(view.boostBubbleView);
            _companionView = CreateNGUISubView( "Prefabs/UI/NGUI/Companion" );
            _tutorialView = CreateNGUISubView("Prefabs/UI/NGUI/TutorialUIScreen");
            _companionCharacterView= CreateNGUISubView("Prefabs/UI/NGUI/CharacterScreen");
            gameStarted.AddListener(OnGameStarted);
            initGameVies.AddListener (OnInitGameViews);
            removeGameSignal.AddListener(OnRemoveGame);
            base.OnRegister();
           
        }

        private void OnGameStarted()
        {
            // editorActive is always false here, so the board shine plays whenever a shine object
            // is assigned.
            var editorActive = false;
            view.OnGameStarted(editorActive);
        }

        public override void OnRemove()
        {
            if(_companionView != null)
            {
                _companionView.Remove();
                _companionView = null;
            }

            if(_tutorialView != null)
            {
                _tutorialView.Remove();
                _tutorialView = null;
            }

            if(_companionCharacterView!=null)
            {
                _companionCharacterView.Remove();
                _companionCharacterView = null;
            }

            if(_board!=null)
            {
                _board.Remove();
                _board = null;
            }
            gameStarted.RemoveListener(OnGameStarted);
            initGameVies.RemoveListener (OnInitGameViews);
            removeGameSignal.RemoveListener(OnRemoveGame);
            base.OnRemove();
        }

        /// <summary>
        /// Only hides the views; they stay created until OnRemove, so a later OnInitGameViews can
        /// show them again.
        /// </summary>
        void OnRemoveGame()
        {
            (_companionView as MediatableView).gameObject.SetActive(false);

            (_tutorialView as MediatableView).gameObject.SetActive(false);
            view.tutorialView.HideHelpingHand();
            (_companionCharacterView as MediatableView).gameObject.SetActive(false);
        }

        /// <summary>
        /// The companion view shows when the level has a companion, the tutorial view when the
        /// tutorial has steps, and the character view when either holds. Example: with no companion
        /// and a tutorial that has steps, the tutorial and character views show and the companion
        /// view hides.
        /// </summary>
        void OnInitGameViews()
        {
            var view = _companionView as MediatableView;
            if ( level.companionType != LevelCompanionType.none )
            {
                view.gameObject.SetActive( true );
            }
            else
            {
                view.gameObject.SetActive( false );
            }

            view = _tutorialView as MediatableView;


            if (tutorial.hasSteps)
            {
                view.gameObject.SetActive( true );
            }
            else
            {
                view.gameObject.SetActive( false );
            }

            view = _companionCharacterView as MediatableView;

            if(level.companionType != LevelCompanionType.none || tutorial.hasSteps)
            {
                view.gameObject.SetActive( true );
            }
            else
            {
                view.gameObject.SetActive( false );
            }

            // Each init also moves the context view to local position (0, 1.4). this.view is
            // needed because the local variable shadows the property.
            Vector2 position = new Vector2(0,1.4f);
            this.view.position = position;
        }

        /// <summary>
        /// The sub-view is created under the NGUI root rather than this context, and is sent for
        /// mediation before it is returned.
        /// </summary>
        IMediatableView CreateNGUISubView( string viewId )
        {
            IMediatableView subView = ViewUtilitites.GetUIRootView( UIScreenTypeId.NGUI ).CreateSubView( viewId );
            mediateView.Dispatch( subView );
            return subView;
        }
    }
}
