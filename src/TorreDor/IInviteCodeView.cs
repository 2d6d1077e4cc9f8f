/*
 * An invite code view that raises a cancel event and an event carrying a string code, with an
 * escape handler.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IInviteCodeView : IWireableView, IMediatableView
	{
		event Action onCancel;
        event Action<string> onInviteCode;

        void OnEsc();
	}

}
