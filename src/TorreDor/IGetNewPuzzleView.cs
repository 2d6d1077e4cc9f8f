/*
 * A view that shows a new picture by id, sets a oneBt button mode, and raises cancel and confirm
 * events.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IGetNewPuzzleView : IWireableView, IMediatableView
	{
		event Action onCancel;
		event Action onConfirm;
        void SetNewPic(int picId);
        void SetButtonType(bool oneBt);
	}

}
