/*
 * Plays the opening video behind a curtain animation. Awake loads the clip, starts the video and
 * freezes the opening curtain at its first frame. Play runs the curtain opening and shows the skip
 * button after 2 s. When the video reaches its end, or Skip is called, the closing curtain plays
 * and onAnimationEnd is raised with false or true respectively. The video clip is unloaded 0.9 s
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace TorreDor
{
    public class StoryPlayer : MonoBehaviour, IStoryPlayer
    {
        public event Action<bool> onAnimationEnd;

        public VideoPlayer videoTarget;
        public Animation curtainAnimation;
        public GameObject skipBt;
        private bool isLock = false;

        private void Awake()
        {
            var clip = calmefen.ResourcesEx.LoadResourcesOrLocal("Video/app_story_OP.mp4") as VideoClip;
            videoTarget.clip = clip;
            videoTarget.loopPointReached += OnTrigger;
            curtainAnimation.gameObject.SetActive(true);
            // Speed 0 holds story_1_1 at time 0 until Play sets its speed back to 1.
            curtainAnimation["story_1_1"].speed = 0f;
            curtainAnimation["story_1_1"].time = 0f;
            skipBt.SetActive(false);
            videoTarget.Play();
        }
		
		private void OnTrigger(VideoPlayer player)
        {
            // Unhooked so that reaching the video's end is handled only once.
            videoTarget.loopPointReached -= OnTrigger;
            curtainAnimation["story_1_2"].speed = 1f;
            curtainAnimation["story_1_2"].time = 0f;
            curtainAnimation.Play("story_1_2", PlayMode.StopAll);
            StartCoroutine(DelayRemove());

            if (this.onAnimationEnd != null)
				this.onAnimationEnd(false);
        }

        IEnumerator DelayRemove()
        {
            yield return new WaitForSeconds(0.9f);
            DestroyAllGAF();
        }

        private void OnAnimationEnd(GAFInternal.Core.IGAFMovieClip mc)
        {
            ((GAF.Core.GAFMovieClip)mc).on_stop_play -= OnAnimationEnd;
        }

        public void Play()
        {
            curtainAnimation["story_1_1"].speed = 1f;
            curtainAnimation["story_1_1"].time = 0f;
            curtainAnimation.Play("story_1_1", PlayMode.StopAll);
            Loom.QueueOnMainThread(()=>{
                // The Unity null check covers the button being destroyed during the 2 s wait.
                if(skipBt != null)
                    skipBt.SetActive(true);
            }, 2.0f);
        }

        public void Stop()
        {

        }

        public void Skip()
        {
            // isLock makes only the first Skip take effect; the closing curtain and the event
            // follow 0.25 s later.
            if (isLock)
                return;
            isLock = true;
            Loom.QueueOnMainThread(() =>
            {
                curtainAnimation["story_1_2"].speed = 1f;
                curtainAnimation["story_1_2"].time = 0f;
                curtainAnimation.Play("story_1_2", PlayMode.StopAll);
                StartCoroutine(DelayRemove());

                if (this.onAnimationEnd != null)
                    this.onAnimationEnd(true);

            }, 0.25f);
        }

        public void DeleteGAF(GAF.Core.GAFMovieClip mc)
        {
            if (mc != null)
            {
                ResourcesReloadManager.RemoveAllGafMovies(mc.gameObject);
            }
        }

        private void DestroyAllGAF()
        {
            // Unloads the video clip asset that Awake loaded.
            Resources.UnloadAsset(videoTarget.clip);
        }

        private void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
        }
    }
}
