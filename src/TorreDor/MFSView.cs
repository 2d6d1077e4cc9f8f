/*
 * The friend picker (MFS): lists the friends the mediator gives, marks the ones whose last
 * request is still cooling down (requestInterval seconds from the time in requestCooldowns) as
 * not selectable, and lets the player pick friends one by one or all at once. Send raises onSend
 * with the picked uids (nothing when none is picked); close raises onClose.
 */
using System;
using System.Collections.Generic;

namespace TorreDor
{
    public class MFSView : WireableView, IMFSView
    {
        public event Action<List<string>> onSend;
        public event Action onClose;

        public UILabel titleLabel;
        public UILabel askLabel;
        public UILabel selectAllLabel;

        public string titleText { private get; set; }
        public string askText { private get; set; }
        public string selectAllText { private get; set; }

        public List<FriendData> friends { get; private set; }

        public readonly List<string> selected = new List<string>();

        private readonly HashSet<string> coolingDown = new HashSet<string>();

        public override void Refresh()
        {
            titleLabel.text = titleText;
            askLabel.text = askText;
            selectAllLabel.text = selectAllText;
        }

        public void SetFriends(List<FriendData> friends, Dictionary<string, string> requestCooldowns, int requestInterval)
        {
            this.friends = friends ?? new List<FriendData>();
            selected.Clear();
            coolingDown.Clear();
            foreach (FriendData friend in this.friends)
            {
                string time;
                DateTime last;
                if (requestCooldowns != null && requestCooldowns.TryGetValue(friend.uid, out time) && DateTime.TryParse(time, out last)
                    && last.AddSeconds(requestInterval) > DateTime.Now)
                {
                    coolingDown.Add(friend.uid);
                }
            }
        }

        public bool IsSelectable(string uid)
        {
            return !coolingDown.Contains(uid);
        }

        public void OnSelect(string uid)
        {
            if (selected.Contains(uid))
            {
                selected.Remove(uid);
            }
            else if (IsSelectable(uid))
            {
                selected.Add(uid);
            }
        }

        public void OnSelectAll()
        {
            selected.Clear();
            foreach (FriendData friend in friends)
            {
                if (IsSelectable(friend.uid))
                {
                    selected.Add(friend.uid);
                }
            }
        }

        public void OnSend()
        {
            if (selected.Count == 0 || !LockUI(0.4f))
            {
                return;
            }
            onSend(new List<string>(selected));
        }

        public void OnClose()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            onClose();
        }
    }
}
