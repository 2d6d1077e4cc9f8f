/*
 * A view that takes three write-only texts and an icon index, and raises a single event when the
 * player continues.
 */
using System;
using Alsanor.Strange.Mediators;
using TorreDor;
using UnityEngine;
using UnityEngine.UI;


namespace TorreDor
{
	public interface IEnergyAddedView : IWireableView, IMediatableView
	{
		event Action onContinue;
		string titleText {set;}
		string purchaseSuccessfulText {set;}
		string buttonContinueText {set;}
		int iconIndex {get;set;}
	}
}
