/*
 * Updateable config that returns all diamond package entries as a list of
 * DiamondPackagedShopConfigInfo.
 */
using System.Collections.Generic;

namespace TorreDor
{
    /// <summary>
    /// 钻石包商店数值表
    /// </summary>
    public interface IDiamondPackagesShopConfig : IUpdateable
    {
        IList<DiamondPackagesShopConfig.DiamondPackagedShopConfigInfo> GetAllDiamondPackages();
    }
}
