/*
 * Identity conflict dialog contract. It raises one event for keeping the current id and one for
 * the other choice. It shows or hides the conflict and a waiting state, and takes write-only
 * texts.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using GAF.demoFont.scripts;


namespace TorreDor
{
	public interface IIdentityConflictView : IMediatableView
	{
        event Action chooseCurrentId;

        event Action chooseNewId_ow_client;
        string titleText
        {
            set;
        }

        string infoText
        {
            set;
        }
        string chooseNewText_S2C { set;}

        void Hide ();
        void ShowConflict();
        void ShowWaitView();

        void HideWaitView();
	}
}
