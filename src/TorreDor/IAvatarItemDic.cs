/*
 * Contract for the avatar item table: items keyed by int id, lookup by id, the items for a list of
 * obtained ids, and per-avatar item states as item-flag pairs. It also holds a settable
 * localization service.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IAvatarItemDic : IUpdateable
    {
        ILocalizationService localizationService { get; set; }
         IDictionary<int, IAvatarItem> avatarItems { get; }
        IAvatarItem GetAvatarItemByID(int itemID);
        List<IAvatarItem> GetAvatarGotItems(IList<int> gotItemsID);
        List<KeyValuePair<IAvatarItem, bool>> GetAvatarItemState(ICharacterInfo avatar, IList<int> gotItemsID);
    }
}
