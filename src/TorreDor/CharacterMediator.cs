/*
 * Connects game-wide signals to the character view that shows the companion avatar. Registration
 * subscribes handlers for the show, expression, animation, start and end signals, and WireUp hooks
 * the view's request for its default animation. Each animation path looks up the current fight
 * avatar, its equipped item IDs and its map ID, and asks the animation list for the clip of a
 * named state. It then stores that state on the shared companion model and passes everything to
 * the view. Game start marks the character visible and game end hides it, and this visibility
 * gates the charge-position update.
 */
using System;
using System.Collections.Generic;

namespace TorreDor {
    public class CharacterMediator : OrientatedMediator<ICharacterView> {
        /// <summary>
        /// True only between game start and game end; while it is false, expression changes do not
        /// move the charge position.
        /// </summary>
        bool _isVisible = false;

        [Inject]
        public ShowCompanionCharacterSignal showCompanionAtPositionSignal { get; set; }
        [Inject]
        public SetCompanionCharacterStateSignal setCompanionCharacterStateSignal { get; set; }
        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimationSignal { get; set; }
        [Inject]
        public StartGameSignal startGame { get; set; }
        [Inject]
        public GameEndedSignal gameEnded { get; set; }
        [Inject]
        public ITutorial tutorial { get; set; }
        [Inject]
        public IUser user {get;set;}
        [Inject]
        public ICharacterInfoList avatarInfoList{ get; set; }
        [Inject]
        public IAvatarItemDic avatarItemDic{ get; set; }
        [Inject]
        public IAvatarAnimationList animationList{ get; set; }
		[Inject]
		public ICompanion companion{ get; set; }


        public override void OnRegister() {
            showCompanionAtPositionSignal.AddListener( OnShowCompanionCharacter );
            setCompanionCharacterStateSignal.AddListener( SetCompanionCharacterState );
            setCompanionCharacterAnimationSignal.AddListener( SetCompanionCharacterAnimation );
            startGame.AddListener( OnGameStart );
            gameEnded.AddListener( OnGameEnded );

            base.OnRegister();
        }

        /// <summary>
        /// Removes the same listeners that OnRegister added, so a removed mediator stops reacting
        /// to the shared signals.
        /// </summary>
        public override void OnRemove() {
            showCompanionAtPositionSignal.RemoveListener( OnShowCompanionCharacter );
            setCompanionCharacterStateSignal.RemoveListener( SetCompanionCharacterState );
            setCompanionCharacterAnimationSignal.RemoveListener( SetCompanionCharacterAnimation );
            startGame.RemoveListener( OnGameStart );
            gameEnded.RemoveListener( OnGameEnded );

            base.OnRemove();
        }

        protected override void WireUp() {
            view.PlayDefaultAnimation += HandlePlayDefaultAnimation;

            base.WireUp();
        }

        protected override void TearDown() {
            view.PlayDefaultAnimation -= HandlePlayDefaultAnimation;

            base.TearDown();
        }

        private void OnGameStart() {
            _isVisible = true;
            // The opening state is "idle" unless the companion is already Ready at start, in which
            // case it is "skill". The chosen name selects the animation and is also kept for the
            // same-state check in SetCompanionCharacterAnimation.
            companion.currentState = "idle";
            if (companion.state == CompanionState.Ready) {
                companion.currentState = "skill";
            }


            ICharacterInfo chara = avatarInfoList.GetCharacterByID( user.avatarData.currentFightAvatarID );
            List<int> itemIDSet = user.avatarData.GetItemIDOfAvatar(chara.id);
            int mapID = user.miniLevelData.GetMiniIDByAvatar(chara);
            IAvatarAnimation ani = animationList.GetAnimationOfType(user.avatarData.currentFightAvatarID, itemIDSet, mapID, companion.currentState);

            List<int> allUpgradeItems = new List<int>(chara.getItemsID());
            bool isMapGotCompletely = user.miniLevelData.isMapMiniGot(chara.miniChar);
            // A full set needs as many equipped items as the character has upgrade items, and also
            // a complete map. For example, 4 of 4 items with an incomplete map is still not a full
            // set.
            if (allUpgradeItems.Count == itemIDSet.Count && isMapGotCompletely) {
                // Fullset upgrade
                view.isFullSet = true;
            } else {
                view.isFullSet = false;
            }
            view.avatarID = chara.id;

			view.RefreshAvatar( chara, itemIDSet, mapID, ani );
        }

        private void OnGameEnded() {
            view.SetCharacterPosition( CharacterPosition.off, 0f, null );
            view.SetCharacterExpression( CharacterState.idle );
            _isVisible = false;
            view.DeleteAnimation ();
        }

        private void OnShowCompanionCharacter(CharacterPosition position, float delay, Action callback) {
            view.SetCharacterPosition( position, delay, callback );
        }

        private void SetCompanionCharacterState( CharacterState state, bool playOnce ) {
            view.SetCharacterExpression( state, playOnce );
            // The charge position follows the expression only outside tutorials and only while the
            // character is visible after game start.
            if(!tutorial.isActive && _isVisible) {
                view.SetCompanionChargePosition(state);
            }
        }

        private void SetCompanionCharacterAnimation( string state, bool isLoop ) {
            // A request for the state already stored on the companion does nothing, so repeated
            // dispatches of one state do not restart its animation.
            if (companion.currentState == state) {
                return;
            }

            ICharacterInfo chara = avatarInfoList.GetCharacterByID( user.avatarData.currentFightAvatarID );
            List<int> itemIDSet = user.avatarData.GetItemIDOfAvatar(chara.id);
            int mapID = user.miniLevelData.GetMiniIDByAvatar(chara);
            IAvatarAnimation ani = animationList.GetAnimationOfType(user.avatarData.currentFightAvatarID, itemIDSet, mapID, state );
            // Stored so that the next request for this same state is ignored.
            companion.currentState = state;

            view.SetCompanionAnimation (itemIDSet, mapID, ani, isLoop);
        }

        /// <summary>
        /// Answers the view's request by switching back to a looping "idle" animation, without the
        /// same-state check.
        /// </summary>
        private void HandlePlayDefaultAnimation()
        {
            ICharacterInfo chara = avatarInfoList.GetCharacterByID( user.avatarData.currentFightAvatarID );
            List<int> itemIDSet = user.avatarData.GetItemIDOfAvatar(chara.id);
            int mapID = user.miniLevelData.GetMiniIDByAvatar(chara);
            IAvatarAnimation ani = animationList.GetAnimationOfType(user.avatarData.currentFightAvatarID, itemIDSet, mapID, "idle" );
            companion.currentState = "idle";
            view.SetCompanionAnimation (itemIDSet, mapID, ani, true);

        }
    }
}
