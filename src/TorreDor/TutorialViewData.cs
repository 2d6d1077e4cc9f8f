/*
 * Data for one tutorial step. TutorialUIView compares position across steps to decide whether to
 * hide and re-show the bubble; helpingHand has the shape of the waypoint list
 * TutorialView.AnimateHelpingHand takes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
	using Vector2F = Alsanor.Utils.Math.Vector2F;

	public class TutorialViewData
	{
		public string text { get; set; }

		public IList<Vector2F> helpingHand { get; set; }

		public CharacterState characterState { get; set; }

		public string highlightButton { get; set; }

		public string highlightPanel { get; set; }

		public string specialMethod { get; set; }

		public int handIndex { get; set; }

		public float delay { get; set; }

		public bool transparent { get; set; }

		public CharacterPosition position;
	}
}
