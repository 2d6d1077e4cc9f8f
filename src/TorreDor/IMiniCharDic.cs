/*
 * Contract for the mini characters read from config: looked up by id, by a list of ids or by the
 * mini level they belong to.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMiniCharDic : IUpdateable
    {
        ILocalizationService localizationService { get; set; }

        IMiniChar getMiniCharByID(int id);
        List<IMiniChar> GetMiniCharsByID(List<int> ids);
        IMiniChar GetMiniCharByLevel(int level);
    }
}
