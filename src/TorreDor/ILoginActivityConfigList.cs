/*
 * Contract for the login activity configs.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ILoginActivityConfigList : IUpdateable
    {
        IList<ILoginConfig> LoginActivityConfigs { get; }
    }
}
