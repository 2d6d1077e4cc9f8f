/*
 * Notice view that raises onCancel and onNotice and accepts an OnEsc call.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface INoticeView : IWireableView, IMediatableView
	{
		event Action onCancel;
        event Action onNotice;
        void OnEsc();
    }
}
