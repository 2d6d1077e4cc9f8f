/*
 * A special victory view with a quit event, write-only texts, a cover texture and an objectives
 * display.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public interface IEventSpecialVictoryView : IWireableView, IMediatableView,IObjectivesView
	{
        event Action onQuit;

		string titleText { set; }
		string subTitleText { set; }

		string descriptionText { set; }

		Texture coverTex { set; }


	}
}
