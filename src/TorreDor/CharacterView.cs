/*
 * Shows the player's avatar inside a container that slides up and down the screen. When isFullSet
 * is off, the avatar is a frame-animated prefab built from item layers; when it is on, it is a
 * Spine prefab with a "_max" suffix. RefreshAvatar rebuilds the avatar, SetCompanionAnimation
 * changes the playing clip, and DeleteAnimation destroys it and unloads its bundle. Vertical moves
 * run through one coroutine at a time, eased and timed by distance, and SetCharacterPosition can
 * fire a callback when the move should be done. When a frame animation ends, PlayDefaultAnimation
 * is raised; disabling the view sends the container back off screen and drops that subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using calmefen.Base;
using Spine.Unity;
using UnityEngine;

namespace TorreDor {
    public class CharacterView : WireableView, ICharacterView {
        public GameObject _positionContainer;
        CharacterState currentState;

        FrameAnimation frameAnimation;

        public Vector3 maxAniScale;
        public Vector3 maxAniOffset;

        public float bottom_Y_Offset = 80f;
        public GameObject bottomBar;

        /// <summary>
        /// Moving 1200 units takes 2 s, and shorter moves take proportionally less time.
        /// </summary>
        const float MAX_DISTANCE = 1200f;
        const float MAX_DURATION = 2.0f;

        public bool isFullSet { get; set; }

        public int avatarID { get; set; }

        Dictionary<CharacterState, float> companionChargePositionMapping;

        /// <summary>
        /// Local y for each position; off is below the screen.
        /// </summary>
        Dictionary<CharacterPosition, int> positionMapping = new Dictionary<CharacterPosition, int>(){
            {
                CharacterPosition.off,-620
            },
            {
                CharacterPosition.bottom,200
            },
            {
                CharacterPosition.middle,200
            },
            {
                CharacterPosition.top,1600
            },
        };

        public event Action PlayDefaultAnimation;

        void Start()
        {
            ForIPhoneX();
            // Every mapped state keeps the container at the bottom height. Other states are left
            // out, so SetCompanionChargePosition ignores them.
            companionChargePositionMapping = new Dictionary<CharacterState, float>() {
            {CharacterState.idle, positionMapping[CharacterPosition.bottom]},
            {CharacterState.idle_50, positionMapping[CharacterPosition.bottom]},
            {CharacterState.idle_75, positionMapping[CharacterPosition.bottom]},
            {CharacterState.loaded, positionMapping[CharacterPosition.bottom]}
            };

            _positionContainer.transform.localPosition = new Vector3 (-300, positionMapping[CharacterPosition.off], 0);
        }

        void ForIPhoneX()
        {
            // This is integer division. A 2436 by 1125 screen gives 2 and applies the offset,
            // while 1920 by 1080 gives 1 and leaves the bar as it is.
            if(Screen.height/Screen.width>=2)
            {
                Vector3 local_position = bottomBar.transform.localPosition;
                bottomBar.transform.localPosition = new Vector3(local_position.x, local_position.y + bottom_Y_Offset, local_position.z);
                bottomBar.transform.localScale = new Vector3(0.85f,0.85f,0.85f);
            }
        }

        void OnDisable() {
            if (_positionContainer != null && _positionContainer.transform != null) {
                _positionContainer.transform.localPosition = new Vector3 (-300, positionMapping[CharacterPosition.off], 0);
            }

            RemoveFrameDelegate();
        }

        void RemoveFrameDelegate () {
            if (frameAnimation != null && frameAnimation.spriteAnimation != null) {
                // Unsubscribing before the avatar is destroyed or replaced stops a stale frame
                // animation from raising PlayDefaultAnimation.
                frameAnimation.spriteAnimation.onAnimationEnd -= OnAniamtionEnd;
            }
        }

        public void DeleteAnimation()
        {
			NGUITools.DestroyChildren (_positionContainer.transform);
            // The bundle path must match the one the avatar was loaded from: the "_max" prefab for
            // a full set, the plain id otherwise.
            if(isFullSet)
            {
                calmefen.ResourcesEx.UnloadAssetBundleResources("Prefabs/Avatar/" + currentShowAvatarID.ToString() + "_max", true);
            }
            else
            {
                calmefen.ResourcesEx.UnloadAssetBundleResources("Prefabs/Avatar/" + currentShowAvatarID.ToString(), true);
            }
            Resources.UnloadUnusedAssets ();
        }

        /// <summary>
        /// Id of the avatar last shown, which DeleteAnimation uses to build the bundle path to
        /// unload.
        /// </summary>
        int currentShowAvatarID;

        public void RefreshAvatar (ICharacterInfo avatar, List<int> items, int miniID, IAvatarAnimation animation) {
            // The old delegate is removed before its avatar is destroyed, and then one new avatar
            // is added under the container.
            RemoveFrameDelegate ();
			NGUITools.DestroyChildren (_positionContainer.transform);
            if (isFullSet) {
                AddAvatarMaxTo (avatarID, _positionContainer.transform, animation.name);
            } else {
                AddAvatarTo (avatar.id, items, miniID, animation, _positionContainer.transform);
            }
            currentShowAvatarID = avatar.id;
        }

        SkeletonAnimation currentSpineAnim;

        void AddAvatarMaxTo (int avatarID, Transform parent, string aniName) {
			GameObject old = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + avatarID.ToString() + "_max") as GameObject;
            // A missing prefab leaves the container empty and currentSpineAnim unchanged.
            if(old == null)
            {
                return;
            }
            GameObject avatar = UnityEngine.Object.Instantiate(old);
            avatar.transform.SetParent(parent);
            avatar.transform.localPosition = maxAniOffset;
            avatar.transform.localScale = maxAniScale;
            avatar.gameObject.SetActive(true);
            avatar.name = avatarID.ToString ();
            SkeletonAnimation spine = avatar.GetComponent<SkeletonAnimation>();
            spine.state.SetAnimation(0, "normal", true);
            currentSpineAnim = spine;
        }

        GameObject GetAvatarByID(int id)
        {
            return UnityEngine.Object.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + id.ToString()) as GameObject);
        }

        void AddAvatarTo (int avatarID, List<int> items, int miniID, IAvatarAnimation animation, Transform parent) {
            List<int> items_temp = items;
            GameObject avatar = GetAvatarByID (avatarID);
            frameAnimation = avatar.GetComponent<FrameAnimation> ();
            // Layers are built from the item ids and the mini id. The end delegate added below is
            // removed again in RemoveFrameDelegate.
            Dictionary<int, IAnimationLayer> layers = animation.GetFrameAnimation (items_temp, miniID);
            frameAnimation.SetAnimationLayer (layers, 10, true);
            avatar.transform.SetParent(parent);
            avatar.transform.localPosition = Vector3.zero;
            avatar.transform.localScale = Vector3.one;
            avatar.gameObject.SetActive(true);
            avatar.name = avatarID.ToString ();
            frameAnimation.spriteAnimation.onAnimationEnd += OnAniamtionEnd;
		}

        /// <summary>
        /// charater 向上上或下移动
        /// </summary>
        /// <param name="position">Position.</param>
        public void SetCharacterPosition(CharacterPosition position, float delay, Action callback) {
            if (base.gameObject.activeInHierarchy) {
                if (_positionContainer != null) {
                    // Duration compares absolute heights. From off (-620) to bottom (200) that
                    // gives |620 - 200| = 420, and 420 / 1200 * 2 = 0.7 s.
                    float duration = Mathf.Abs (
                                         Mathf.Abs (Mathf.Abs (_positionContainer.transform.localPosition.y) - Mathf.Abs (positionMapping[position])) / MAX_DISTANCE *
                                         MAX_DURATION);

                    if (callback != null) {
                        // The callback is timed separately from the move, at duration plus delay,
                        // so it still fires if the move is stopped or skipped.
                        StartCoroutine (DelayCallback (callback, duration + delay));
                    }
                    SetCharactersVerticalPosition (duration, positionMapping[position], delay);
                } else {
                    Log.Warning ("CharacterView:: _positionContainer NullReference", "");
                }

            }
        }

        public void SetCharacterExpression(CharacterState state, bool once = false) {
        }

        public void SetCompanionChargePosition(CharacterState state)
        {
            float charactorPosition = 0.0f;
            if(companionChargePositionMapping.TryGetValue(state, out charactorPosition))
            {
                SetCharactersVerticalPosition(1.0f, charactorPosition, 0);
            }
        }

        void ResetToPrevious(Spine.AnimationState state, int index)
        {
            SetCompanionChargePosition(currentState);
        }

        Coroutine containerCoroutine;

        void SetCharactersVerticalPosition(float time, float targetPosition, float delay = 0) {
            // Stopping the running move first leaves only one coroutine writing the container
            // position.
            if (containerCoroutine != null) {
                StopCoroutine(containerCoroutine);
            }
            containerCoroutine = StartCoroutine(AnimateContainer(time, _positionContainer.transform.localPosition.y, targetPosition, Alsanor.Utils.Equations.QuadEaseInOut, delay));
        }

        IEnumerator AnimateContainer(float duration, float startValue, float endValue, Alsanor.Utils.EquationDelegate equation, float delay = 0) {
            // Exits without moving, and without waiting out the delay, when the container is
            // already at the target.
            if(startValue == endValue) yield break;

            float diff = endValue - startValue;

            float t = 0;

            // x and z are read before the delay and kept for the whole move.
            Vector3 pos = _positionContainer.transform.localPosition;

            yield return new WaitForSeconds (delay);
            while (t < duration) {
                // The easing function receives elapsed time, duration, a start of 0 and the change
                // diff; its result is added to the start height.
                pos.y = startValue + equation(t, duration, 0, diff);
                _positionContainer.transform.localPosition = pos;
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }

            // Ends exactly on the target, since the last step can stop short of it.
            pos.y = endValue;
            _positionContainer.transform.localPosition = pos;

        }

        IEnumerator DelayCallback (Action callback, float delay) {
            yield return new WaitForSeconds (delay);
            callback ();
        }

        public void SetCompanionAnimation (List<int> gotItemIDs, int miniID, IAvatarAnimation animation, bool isLoop) {
            if (isFullSet) {
                // Rebuilds the Spine avatar when none is held, for example after the container was
                // cleared.
                if (currentSpineAnim == null) {
                    NGUITools.DestroyChildren (_positionContainer.transform);
                    AddAvatarMaxTo (avatarID, _positionContainer.transform, animation.name);
                }
                // The Spine prefab names its idle clip "normal", so a request for "idle" is mapped
                // to it.
                if (animation.name == "idle") {
                    currentSpineAnim.state.SetAnimation (0, "normal", isLoop);
                } else {
                    currentSpineAnim.state.SetAnimation (0, animation.name, isLoop);
                }
            } else {
                // In frame mode nothing happens until AddAvatarTo has built an avatar.
                if (frameAnimation == null) {
                    return;
                }
                Dictionary<int, IAnimationLayer> layers = animation.GetFrameAnimation (gotItemIDs, miniID);
                frameAnimation.SetAnimationLayer (layers, 10, isLoop);
            }
        }

        void OnAniamtionEnd () {
            PlayDefaultAnimation ();
        }

        void OnDestroy()
        {
            ResourcesReloadManager. RemoveAllGafMovies(gameObject);
        }
    }
}
