/*
 * Holds avatar items keyed by id, rebuilt from the "content" collection, and resolves lists of
 * owned item ids into item objects. GetAvatarItemState takes an avatar's item ids from
 * ICharacterInfo.getItemsID and checks them against the owned ids to tell which of that avatar's
 * items the player has.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{
    /// <summary>
    /// Avatar item list
    /// </summary>
    public class AvatarItemDic : IAvatarItemDic, IUpdateable
    {

        public enum SKILL_TYPE
        {
            NONE = 0,
            ACTIVE = 1,
            NEGATIVE = 2
        }

        private Dictionary<int, IAvatarItem> _avatarItems = new Dictionary<int, IAvatarItem>();

        public ILocalizationService localizationService { get; set; }

        public IDictionary<int, IAvatarItem> avatarItems
        {
            get{
                return _avatarItems;
            }
        }

        public IAvatarItem GetAvatarItemByID(int itemID)
        {
            // A missing id is logged as an error and answered with null, so callers must check the
            // result.
            if(!avatarItems.ContainsKey(itemID))
            {
                Debug.LogError("avatar items config has no item id " +itemID);
                return null;
            }
            return avatarItems[itemID];
        }

        public List<IAvatarItem> GetAvatarGotItems(IList<int> gotItemsID)
        {
            List<IAvatarItem> gotItems = new List<IAvatarItem>();
            // A null id list ends the loop at once, giving an empty result.
            for (int i=0; gotItemsID != null && i < gotItemsID.Count;i++)
            {
                // Checking first keeps unknown ids out of the result without triggering the error
                // log. An id listed twice yields the item twice.
                if (avatarItems.ContainsKey(gotItemsID[i]))
                {
                    gotItems.Add(this.GetAvatarItemByID(gotItemsID[i]));
                }

            }
            return gotItems;
        }

        // 角色能使用的道具状态，是否拥有
        public List<KeyValuePair<IAvatarItem, bool>> GetAvatarItemState(ICharacterInfo avatar, IList<int> gotItemsID)
        {
            // A null avatar returns null rather than an empty list.
            if (avatar == null)
            {
                return null;
            }
            IList<int> itemsID = avatar.getItemsID();
            List<KeyValuePair<IAvatarItem, bool>> result = new List<KeyValuePair<IAvatarItem, bool>>();
            for (int i = 0; i < itemsID.Count; i++)
            {
                int partID = itemsID[i];
                // An id not in the table yields a null Key in the pair, after the lookup logs an
                // error.
                IAvatarItem part = GetAvatarItemByID(partID);
                KeyValuePair<IAvatarItem, bool> state;
                // With no owned ids, every pair is marked false. Otherwise the flag says whether
                // the item id appears in gotItemsID, and pairs follow the avatar's item order.
                if (gotItemsID == null || gotItemsID.Count == 0)
                {
                    state = new KeyValuePair<IAvatarItem, bool>(part, false);
                }
                else
                {
                    //有此配饰
                    if (gotItemsID.Contains(partID))
                    {
                        state = new KeyValuePair<IAvatarItem, bool>(part, true);
                    }
                    else
                    {
                        state = new KeyValuePair<IAvatarItem, bool>(part, false);
                    }
                }

                result.Add(state);
            }
            return result;
        }

        public void Update(JSONNode data)
        {
            // Clearing first makes items absent from the new data disappear; a duplicate id keeps
            // the last entry.
            avatarItems.Clear();
            foreach (JSONNode item in data.GetCollection("content"))
            {
                IAvatarItem avatarItem = new AvatarItem();
                avatarItem.Update(item);
                avatarItems[avatarItem.id] = avatarItem;
            }

        }
    }

}
