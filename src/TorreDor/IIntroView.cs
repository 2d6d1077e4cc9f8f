/*
 * Intro view contract. It raises GPGC login, start, first start, music, quit and app link events,
 * exposes StartGame, and takes write-only login and app link flags.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IIntroView : IWireableView, IMediatableView
	{
		event Action onLoginGPGC;
        event Action onStart;
        event Action onFirstStart;
        event Action onPlayerBtnMusic;
        event Action onApplicationQuit;
		event Action onAppLink;
		void StartGame();

        bool isGPGCLogin{ set;}
		bool showAppLink {set;}

	}
}
