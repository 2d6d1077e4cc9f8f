/*
 * Contract for the ad configuration table, keyed by int, with lookup by ad id and a global IsAdOn
 * check.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IAdConfigDic : IUpdateable
    {
        Dictionary<int, AdConfig> dic { get; }
        IAdConfig GetAdConfig(int adID);
        bool IsAdOn();
    }
}
