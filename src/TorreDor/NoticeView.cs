/*
 * Toggles a "Mail" animation open or closed on notice taps and reports the taps to listeners,
 * while OnEsc only closes it before reporting. A private acceptInput flag blocks repeated notice
 * taps for a second. This flag is separate from the LockUI gate that OnEsc and OnCancel pass
 * through.
 */
using UnityEngine;
using System;

namespace TorreDor
{
	public class NoticeView : WireableView, INoticeView
	{
		public event Action onCancel;
		public event Action onNotice;

		private bool isNotice;
		
		public void OnEsc()
		{
			if (!LockUI(0.4f)) {
				return;
			}

			if (onNotice != null) {
				Animation a = GetComponent<Animation>();
				if (isNotice == true) {
					// Playing the clip backwards from its end closes the mail.
					a["Mail"].speed = -1.0f;
					a["Mail"].time = a["Mail"].length;
					a.wrapMode = WrapMode.Once;
					a.Play("Mail");
					isNotice = false;
					// Reopens notice taps at once, because the mail is now closed.
					ResetInput();
				}
				onNotice();
			}
		}
		public void OnCancel()
		{
			if (!LockUI(0.4f)) {
				return;
			}
			
			StartCoroutine(DelayInvoke(onCancel, 0.2f));
		}

		public void OnNotice()
		{
			// After an accepted tap, further taps are dropped until ResetInput runs a second
			// later.
			if (acceptInput == true) {
                acceptInput = false;

				if (onNotice != null) {
					onNotice();

					Animation a = GetComponent<Animation>();
					if (isNotice == true) {
						a["Mail"].speed = -1.0f;
						a["Mail"].time = a["Mail"].length;
						a.wrapMode = WrapMode.Once;
						a.Play("Mail");
						isNotice = false;
					}
					else {
						a["Mail"].speed = 1.0f;
						a["Mail"].time = 0;
						a.wrapMode = WrapMode.Once;
						a.Play("Mail");
						isNotice = true;
					}
				}
                Invoke("ResetInput", 1.0f);
			}
		}

        private bool acceptInput = true;

		private void ResetInput()
		{
			acceptInput = true;
		}
	}
}
