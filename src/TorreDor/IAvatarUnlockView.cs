/*
 * View contract for the avatar unlock popup: a cancel event, a settable avatar name and a label
 * set from a region flag.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor {
    public interface IAvatarUnlockView : IWireableView, IMediatableView {
        event Action onCancel;
        string avatarName { get; set; }
        void SetLabel(bool isJp);
    } 
}
