/*
 * Describes the video-capture contract: capability, state and availability queries answer
 * asynchronously with a ResponseStatus, while IsCaptureSupported answers at once.
 */
using System;

namespace GooglePlayGames.BasicApi.Video
{
	public interface CaptureOverlayStateListener
	{
		void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
	}

	public interface IVideoClient
	{
		void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback);

		void ShowCaptureOverlay();

		void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback);

		void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);

		bool IsCaptureSupported();

		void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener);

		/// <summary>
		/// Takes no listener, so it cannot pick one of several registered listeners.
		/// </summary>
		void UnregisterCaptureOverlayStateChangedListener();
	}
}
