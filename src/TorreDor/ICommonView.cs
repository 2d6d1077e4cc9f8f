/*
 * Contract for the generic message popup. Confirm, cancel, description and title texts are
 * write-only; it also has icon names, a count, a state, a texture name and a string-to-int map of
 * mail icons. ShowMessage and HideMessage switch it on and off, SetCloseBtn toggles the close
 * button, and TriggerAnimation takes a state name.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ICommonView : IWireableView, IMediatableView
    {
        event Action OnClose;
        event Action OnConfirm;
        string confirmStr { set; }
        string cancelStr { set; }
        string descStr { set; }
        string titleStr { set; }
        string iconStr { get; set; }
        string shopIconStr { get;set; }
        string collectIconStr { get;set; }
        int num { get; set; }
        int state{ get; set; }
        string imageTextureName { get; set; } 

        System.Collections.Generic.Dictionary<string, int> receiveAllMailIcons { get; set; }

        void ShowMessage();
        void HideMessage();

        void SetCloseBtn(bool visible);
        void TriggerAnimation(string state);
    }
}
