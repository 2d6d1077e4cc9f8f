/*
 * Declares a share view whose award lists are get-only and whose button presses arrive as Action
 * events. The two award events pass an int that tells listeners which award was picked.
 */
using System;
using Alsanor.Strange.Mediators;

using System.Collections.Generic;

namespace TorreDor {
	public interface IShareView : IWireableView , IMediatableView {
		event Action onCancel;
		List<ShareAward> friendNumAward {get;}
		List<ShareAward> friendLevelAward {get;}
		event Action<int> onGetLevelAward;
		event Action<int> onGetNumAward;

		event Action onFaceBook;
		event Action onLine;
		event Action onTwitter;
		event Action onMessage;
		event Action onRank;

		string progressText {get;set;}
		float progress {get;set;}
		bool isInviteDataOK {get;set;}
	}
}
