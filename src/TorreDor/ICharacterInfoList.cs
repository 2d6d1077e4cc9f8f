/*
 * Updateable catalog of ICharacterInfo keyed by int id, looked up by id or by mini id. Several
 * queries take the owned avatar ids together with all mini ids. GetAvatarMapOfType pairs
 * characters of one type with a bool, GetAllAvatarID returns ids, and GetAvatarTypes maps ids to
 * types.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ICharacterInfoList : IUpdateable
    {
        Dictionary<int, ICharacterInfo> characters { get; }

        ILocalizationService localizationService { get; set; }

        ICharacterInfo GetCharacterByID(int id);
        ICharacterInfo GetCharacterByMiniID(int miniId);
        List<KeyValuePair<ICharacterInfo,bool>> GetAvatarMapOfType(IList<int> gotIDs, List<int> allMini,int avatarType);
        List<int> GetAllAvatarID(List<int> gotIDs, List<int> allMini);
        List<int> GetAvatarTypes(List<int> avatarIDs);
        int GetAvatarType(int avatarID);
        /// <summary>
        /// 等级>=level解锁的头像（邮件中的）
        /// </summary>
        List<int> GetOpenAvatarIDByLevel(int level);
        /// <summary>
        /// Returns a single id, unlike GetOpenAvatarIDByLevel, which returns a list.
        /// </summary>
        int GetCurrentOpenAvatarIDByLevel(int level);
    }
}
