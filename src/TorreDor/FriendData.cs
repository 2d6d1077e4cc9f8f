/*
 * Holds one friend or ranking entry for display, with a validated avatar number.
 */
using UnityEngine;

namespace TorreDor
{
    public class FriendData
    {
        public string name { get; set; }
        public string fb_id { get; set; }
        public string uid { get; set; }
        public int stars { get; set; }
        public int level { get; set; }
        public int rank { get; set; }
        public bool is_local { get; set; }
        public UnityEngine.Sprite head;

        public string banner { get; set; }

        private int _avatar;
        public int avatar
        {
            get
            {
                return _avatar;
            }
            set
            {
                // Disallowed avatars become 1: zero, values between NormalHeadNum and 100, and
                // values between 100 + GiftHeadNum and 10000, all bounds exclusive. If
                // NormalHeadNum were 30 and GiftHeadNum 10, then 50 and 120 become 1 while 25, 105
                // and 10000 are kept.
                if (value == 0 || (value > (100 + Settings.GiftHeadNum) && value < 10000) || (value < 100 && value > Settings.NormalHeadNum))
                    _avatar = 1;
                else
                    _avatar = value;
            }
        }
    }
}
