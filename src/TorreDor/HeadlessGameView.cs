/*
 * The game container view for headless runs. It creates a HeadlessGameContext, has no subviews,
 * and its Show and Hide do nothing.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor {
	public class HeadlessGameView : HeadlessContextView, IGameContainerView
	{
		public IList<IManagedSubview> subviews => null;

		protected override IHeadlessHex4Context CreateContext () {
			return new HeadlessGameContext(this);
		}

		public void Show () {
		}
		
		public void Hide () {
		}
	}
}
