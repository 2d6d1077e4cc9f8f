/*
 * Updateable config of OfficialRankData packages, with a lookup that returns a list of packages
 * for an activity id.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IOfficialRankConfig : IUpdateable
    {
        IList<OfficialRankData> OfficialRankPackages { get; }

        IList<OfficialRankData>  GetPackageByActivityId(int id);
    }
}
