/*
 * Shows one of four network status panels (wait, error, kickout, maintenance) with animated
 * transitions and forwards retry and restart clicks to listeners. SwitchTo tracks currentNode and
 * lastNode: the new node's Show trigger and the old node's Hide trigger fire together, and the old
 * node is disabled 0.5 s later. isShowError stops the wait panel from replacing an error, and
 * isNoHide keeps kickout and maintenance on screen until OnRestart clears it. Button handlers
 * share a 1.5 s input lock.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class NetScoutView : MediatableView, INetScoutView

	{
		protected bool _isAcceptInput = true;

		public event Action onRetry;
		public event Action onRestart;

		public GameObject waitNode;
		public GameObject errorNode;
		public GameObject kickoutNode;
		public GameObject maintainNode;
		public UILabel errorLabel;

		private GameObject currentNode;
		private GameObject lastNode;
		private bool isShowError;
		private bool isNoHide;

		private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
		private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";

		private void Awake()
		{
			waitNode.SetActive(value: false);
			errorNode.SetActive(value: false);
			kickoutNode.SetActive(value: false);
			maintainNode.SetActive(value: false);
			isShowError = false;
			isNoHide = false;
		}

		public void OnRetry()
		{
			// LockUI returns false while an earlier click's 1.5 s lock is running, so a double
			// click does nothing.
			if (LockUI(1.5f))
			{
				HideAll();
				if (this.onRetry != null)
				{
					this.onRetry();
				}
			}
		}

		public void OnRestart()
		{
			if (LockUI(1.5f))
			{
				// Clearing isNoHide first lets HideAll close a kickout or maintenance panel.
				isNoHide = false;
				HideAll();
				if (this.onRestart != null)
				{
					this.onRestart();
				}
			}
		}

		public void OnQuitClick()
		{
			if (LockUI(1.5f))
			{
				Application.Quit();
			}
		}

		public void ShowWait()
		{
			if (!isShowError && !isNoHide)
			{
				SwitchTo(waitNode);
			}
		}

		public void ShowNetError(string errorText)
		{
			if (!isNoHide)
			{
				// The pity sound is queued through Loom for 0.5 s later.
				Loom.QueueOnMainThread(delegate
				{
					DefaultButton.audioService.Play(AudioId.Pity, true);
				}, 0.5f);
				errorLabel.text = errorText;
				isShowError = true;
				SwitchTo(errorNode);
			}
		}

		public void ShowKickOut()
		{
			Loom.QueueOnMainThread(delegate
			{
				DefaultButton.audioService.Play(AudioId.Pity, true);
			}, 0.5f);
			isNoHide = true;
			SwitchTo(kickoutNode);
		}

		public void ShowMaintain()
		{
			Loom.QueueOnMainThread(delegate
			{
				DefaultButton.audioService.Play(AudioId.Pity, true);
			}, 0.5f);
			isNoHide = true;
			SwitchTo(maintainNode);
		}

		public void HideAll()
		{
			if (!isNoHide)
			{
				isShowError = false;
				// No animation is needed when no node is shown.
				if (!(currentNode == null))
				{
					SwitchTo(null);
				}
			}
		}

		public void SwitchTo(GameObject newNode)
		{
			if (!(currentNode == newNode))
			{
				// Stopping the coroutines can abandon an older node before its delayed disable, so
				// the node before last is disabled here directly.
				StopAllCoroutines();
				if (lastNode != null)
				{
					lastNode.gameObject.SetActive(value: false);
				}
				StartCoroutine(SwitchWindow(currentNode, newNode));
				lastNode = currentNode;
				currentNode = newNode;
			}
		}

		private System.Collections.IEnumerator SwitchWindow(GameObject oldNode, GameObject newNode)
		{
			if (newNode != null)
			{
				TriggerAnimation(newNode, ANIMATION_STATE_TRIGGER_SHOW);
			}
			if (oldNode != null)
			{
				TriggerAnimation(oldNode, ANIMATION_STATE_TRIGGER_HIDE);
				yield return new WaitForSeconds(0.5f);
				oldNode.gameObject.SetActive(value: false);
			}
		}

		private void ResetState(GameObject obj)
		{
			obj.transform.localScale = Vector3.one;
			UIWidget widget = obj.GetComponent<UIWidget>();
			if ((bool)widget)
			{
				widget.color = Color.white;
			}
		}

		private void TriggerAnimation(GameObject obj, string trigger)
		{
			// A node without an Animator is neither activated nor animated by this call.
			Animator animator = obj.GetComponent<Animator>();
			if (!(animator == null))
			{
				obj.SetActive(value: true);
				animator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
				animator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
				animator.SetTrigger(trigger);
			}
		}

		protected bool LockUI(float delayTime = 1f)
		{
			if (_isAcceptInput)
			{
				_isAcceptInput = false;
				// Invoke by name calls ResetInput after delayTime seconds.
				Invoke("ResetInput", delayTime);
				return true;
			}
			return false;
		}

		private void ResetInput()
		{
			_isAcceptInput = true;
		}
	}
}
