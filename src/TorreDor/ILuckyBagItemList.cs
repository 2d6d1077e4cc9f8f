/*
 * Contract for the lucky bag items, listed by bag id.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ILuckyBagItemList : IUpdateable
    {
        List<ILuckyBagItem> GetLuckyBagsByID(int bagID);
    }
}
