/*
 * A passive surrender dialog. The mediator sets the texts, Refresh copies four of them onto the
 * labels, and the button handlers raise onRetry or onQuit only when something is subscribed.
 */
using System;

namespace TorreDor
{
	public class SurrenderView : WireableView, ISurrenderView
	{
		public event Action onRetry;

		public event Action onQuit;

		public UILabel title;
		public UILabel bubble;
		public UILabel main;
		public UILabel button;

		public string objectivesDescriptionText { private get; set; }

		public string titleText { private get; set; }

		public string bubbleText { private get; set; }

		public string mainText { private get; set; }

		public string buttonText { private get; set; }

		public override void Refresh()
		{
			title.text = titleText;
			bubble.text = bubbleText;
			main.text = mainText;
			button.text = buttonText;
		}

		public void OnRetry()
		{
			// The null check keeps a click without a subscriber from throwing.
			if (onRetry != null)
				onRetry();
		}

		public void OnClose()
		{
			if (onQuit != null)
				onQuit();
		}
	}
}
