/*
 * The texts are set-only so the mediator fills them in, and the user's choice comes back through
 * onRetry or onQuit.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface ISurrenderView : IWireableView , IMediatableView {
        string titleText { set; }
        string bubbleText { set; }
        string mainText { set; }
        string buttonText { set; }
        event Action onRetry;
		event Action onQuit;
	}
}
