/*
 * Reward reads one reward entry from JSON and reports a random amount between its start and end
 * values. RewardDic loads every entry of the "content" collection into a dictionary keyed by id.
 * Mission rewards scale that random amount by the rate of a mission config, which is looked up
 * through ModelInstance. ShareAward is a plain holder for an amount and state to display.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor {
    public class Reward : IReward, IUpdateable {

        public int id { get; set; }
        public int num {
            get {
                // Unity's integer Random.Range excludes its upper bound, so end + 1 makes end
                // reachable. With start 2 and end 5, each read gives 2 to 5, and every read draws
                // anew.
                int count = UnityEngine.Random.Range (start, end + 1);
                return count;
            }
        }

        public enum REWARD_TYPE {
            DIAMOND = 0,
            HEART = 1,
            COIN = 2,
            GACHA_TICKET = 3,
            MAIL_FRIEND_POINT = 4,
            MAIl_FB_FRIEND_POINT = 5,
            // special
            ADD_HEART_LIMIT = 7,
            AVATAR_ITEM = 8,
            AVATAR_HEART = 9,
            REVIVE_TICKET = 10,
            GACAH_TICKET_3001 = 3001,
            GACAH_TICKET_3002 =  3002,
            GACAH_TICKET_3003 = 3003,
            GACAH_TICKET_3004 = 3004,
            GACAH_TICKET_3005 = 3005,
            GACAH_TICKET_3011 = 3011,
            GACAH_TICKET_3012 = 3012,
            GACAH_TICKET_3013 = 3013,
            GACAH_TICKET_3014 = 3014,
            GACAH_TICKET_3091 = 3091,
            GACHA_TICKE_3088 = 3088,
            GACHA_TICKE_3084 = 3084,
            GACHA_TICKE_3078 = 3078,
            //chrismas event
            CHRISMAS_EVENT_COIN = 21,
            CHRISMAS_EVENT_COIN_2017 = 81,
            CAT_AVATAR = 78

        }
        public int start { get; set; }
        public int end { get; set; }
        public int type { get; set; }
        public string icon { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string desc_key { get; set; }
        public string item { get; set; }
        public int time { get; set; }

        public void Update(JSONNode data) {
            id = data.GetInt("id", 0);
            start = data.GetInt("num_start", 0);
            end = data.GetInt("num_end", 0);
            type = data.GetInt("type", 0);
            icon = data.GetString("icon", null);
            // The JSON "desc" field goes to desc_key; Update never sets desc.
            desc_key = data.GetString("desc", null);
            name = data.GetString("name", null);
            // A missing item falls back to an empty string, and the value is trimmed of
            // surrounding whitespace.
            item = data.GetString("item", "").Trim();
            time = data.GetInt("time",0);

        }
        /// <summary>
        /// 在奖励基数上乘以倍数
        /// </summary>
        /// <returns>The mission reward.</returns>
        /// <param name="missionID">Mission I.</param>
        public int GetMissionRewardNum(int missionID) {
            var mission = ModelInstance.Instance.missionConfigs.GetMission(missionID);
            return this.GetMissionRewardNum(mission);
        }
        public int GetMissionRewardNum(IMissionConfig missionConfig) {
            if (missionConfig == null) {
                Debug.LogError("Reward GetMissionRewardNum error: mission config is null");
                // Without a mission config, the plain random amount is returned unscaled.
                return this.num;
            }
            // The cast truncates: an amount of 3 at rate 1.5 gives 4.5, which is returned as 4.
            return (int)((float)this.num * missionConfig.num_up_rate);
        }

        // spacial reward form server
        public static bool IsSpecialTicket(int id) {
            // True only for the thirteen listed ticket ids; the plain GACHA_TICKET value 3 is not
            // among them.
            bool isSpecial =
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3001 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3002 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3003 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3004 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3005 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3011 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3012 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3013 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3014 ||
                id == (int)Reward.REWARD_TYPE.GACAH_TICKET_3091 ||
                id == (int)Reward.REWARD_TYPE.GACHA_TICKE_3088 ||
                id == (int)Reward.REWARD_TYPE.GACHA_TICKE_3084 ||
                id == (int)Reward.REWARD_TYPE.GACHA_TICKE_3078;
            return isSpecial;
        }
    }


    public class RewardDic : IRewardDic, IUpdateable {
        //id, config
        private Dictionary<int, IReward> _itemDic = new Dictionary<int, IReward>();

        public Dictionary<int, IReward> itemDic {
            get {
                return _itemDic;
            }
        }

        public IReward GetItemByID(int id) {
            // A missing id is logged here, and the indexer below then throws KeyNotFoundException,
            // so callers must pass an id loaded by Update.
            if (!_itemDic.ContainsKey(id)) {
                Debug.LogWarning("id = " + id);
                Debug.LogError("cannot find reward id = " + id);
            }
            return itemDic[id];
        }

        public void Update(JSONNode data) {
            // The dictionary is rebuilt from scratch on each update; entries that share an id keep
            // the last one read.
            this.itemDic.Clear();
            var items = data.GetCollection("content");
            foreach(JSONNode node in items) {
                IReward reward = new Reward();
                reward.Update(node);
                this.itemDic[reward.id] = reward;
            }
        }
    }

    // for descript of share reward in share UI, because the reward is Random(a,b) format
    public class ShareAward {
        public enum State {
            Finish, // finish
            Avilable, // available
            No  // not avlilable
        }
        public IReward award;
        public State state;
        public bool isDirty;
        public int num;
        public int leftNum;
    }
}
