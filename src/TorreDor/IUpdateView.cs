/*
 * The texts are set-only, and the single onUpdate event carries the user's response.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IUpdateView : IWireableView , IMediatableView {
		event Action onUpdate;
		string titleText { set; }
		string updateText { set; }
		string captionText { set; }
	}
}
