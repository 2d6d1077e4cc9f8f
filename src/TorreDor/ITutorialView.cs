/*
 * AnimateHelpingHand receives an IList<Vector2F> of waypoints, and HideHelpingHand takes no
 * argument.
 */
using Alsanor.Strange.Mediators;
using Alsanor.Utils.Math;
using System.Collections.Generic;

namespace TorreDor
{
    public interface ITutorialView : IMediatableView
	{
		void AnimateHelpingHand (IList<Vector2F> waypoints);
		void HideHelpingHand ();
    }
}
