/*
 * The friend picker (MFS: multi friend selector) that asks friends for hearts, sends them or
 * invites them. It lists the friends with their request cooldowns and reports the chosen ids.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMFSView : IWireableView, IMediatableView
    {
        event Action<List<string>> onSend;
        event Action onClose;

        string titleText { set; }
        string askText { set; }
        string selectAllText { set; }

        void SetFriends(List<FriendData> friends, Dictionary<string, string> requestCooldowns, int requestInterval);
    }
}
