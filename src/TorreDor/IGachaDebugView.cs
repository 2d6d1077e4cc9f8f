/*
 * A debug gacha view that holds a theme id, new and old item points and a gachaTimes count, with
 * one event to start a gacha.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;


namespace TorreDor
{
	public interface IGachaDebugView : IMediatableView
	{
		event Action onGacha;

		int themeID { get; set; }
		int newItemPoint { get; set; }

		int oldItemPoint { get; set; }

		int gachaTimes { get; set; }


	}

}
