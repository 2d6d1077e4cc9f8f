/*
 * A special level intro view with start and cancel events, write-only texts, a cover texture, and
 * objectives through IObjectivesView.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public interface IEventSpecialLevelView : IWireableView, IMediatableView,IObjectivesView
	{
		event Action onStart;
		event Action onCancel;

		string titleText { set; }
		string subTitleText { set; }

		string descriptionText { set; }

		string btnText{ set; }

		Texture coverTex { set; }


	}
}
