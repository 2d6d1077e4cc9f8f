/*
 * A heart request view that raises send and select-all events and nothing else.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;


namespace TorreDor
{
	public interface IHeartRequestView : IWireableView, IMediatableView
	{
        event Action onSend;
		event Action onSelectAll;
	}

}
