/*
 * A thin view over a StoryPlayer: it starts playback 0.2 s after Start, reports when the story
 * ends, and turns the Escape key into onApplicationQuit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class StoryManagerView : WireableView, IStoryManagerView
	{
		public event Action<bool> onAnimationFineshed;
		
		public event Action onApplicationQuit;
		
		public StoryPlayer storyPlayer;

		public void OnEsc()
		{
			storyPlayer.Skip();
		}

		private void Start(){
			StartCoroutine( DelayPlay() );
		}

		private void Update(){
			// GetKey is true on every frame the key is held, so the event is raised only when
			// LockUI(0.4f) returns true.
			if(Input.GetKey(KeyCode.Escape))
            {
                if( LockUI( 0.4f ) ){
                    onApplicationQuit();
                }
            }
		}

		IEnumerator DelayPlay()
		{
			yield return new WaitForSeconds(0.2f);
			Play("");
		}
		
		public void Play(string story)
		{
			// Subscribes on each call; OnAnimationEnd unsubscribes, so each Play reports its end
			// once.
			storyPlayer.onAnimationEnd += OnAnimationEnd;
			storyPlayer.Play();
		}

		public void OnAnimationEnd(bool isSkip)
		{
			storyPlayer.onAnimationEnd -= OnAnimationEnd;
			onAnimationFineshed(isSkip);
		}

		public void Stop()
		{
			// Only detaches the end handler; playback itself is not stopped.
			storyPlayer.onAnimationEnd -= OnAnimationEnd;
		}
	}
}
