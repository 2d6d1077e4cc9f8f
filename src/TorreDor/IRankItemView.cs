/*
 * One row in the friend list. It holds its FriendData and user and exposes RefreshCD as an
 * IEnumerator, a form that suits a Unity coroutine, taking the last send time and an int interval.
 */
using System;
using UnityEngine;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IRankItemView : IMediatableView
    {
        FriendData data { get; set; }
        IUser user { get; set; }

        System.Collections.IEnumerator RefreshCD(System.DateTime lastSendTime, int send_interval);
    }
}
