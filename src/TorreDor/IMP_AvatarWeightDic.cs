/*
 * Contract for the my page avatar weights, looked up by id or listed by background.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMP_AvatarWeightDic : IUpdateable
    {
        List<IMP_AvatarWeight> GetAvatarsOfBg(int bg_id);
        IMP_AvatarWeight GetAvatarWeightByID(int id);
    }
}
