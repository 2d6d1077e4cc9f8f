/*
 * Intro view with start, edit and animation-end events, three write-only texts and a switch for
 * the login incentive text.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IIntroNewView : IWireableView, IMediatableView
	{
		event Action onStart;
		event Action onEdit;
		event Action onAnimationFinished;
		string loginIncentiveText { set; }

		string startButtonText { set; }

		string facebookLoginText { set; }
        void SetLoginIncentiveTextAction(bool isActive);
	}
}
