/*
 * One row of the mailbox: a server mail (friend request, heart, gift) or a local reward mail. A
 * local mail carries its reward and an optional count that overrides the reward's own.
 */
namespace TorreDor
{
    public class MailData
    {
        public string mid;
        public string type;
        public bool local;
        public bool opened;
        public int time;
        public string sender;
        public string name;
        public string showName;
        public string desc;
        public string avatar;
        public int num;
        public string giftJson;
        public IReward reward;
    }
}
