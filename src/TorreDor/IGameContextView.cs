/*
 * Game context view that exposes tutorial, debug, background and boost subviews, a write-only
 * position, a game-start hook and subview creation from a prefab id.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IGameContextView : IContextView, IMediatableView
	{
		ITutorialView tutorialView { get; }
		IDebugConnectorView debugView { get; }
		IMediatableView backgroundView { get; }
		IMediatableView boostsView { get; }
		IMediatableView boostBubbleView { get; }
		Vector2 position { set; }

		void OnGameStarted(bool editorActive);
		IMediatableView CreateSubView(string prefabId);
	}
}
