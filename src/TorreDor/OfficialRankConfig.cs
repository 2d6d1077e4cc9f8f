/*
 * Loads the official ranking rows from the "content" array into OfficialRankData objects and
 * serves them filtered by activity id. Update rebuilds the list from scratch, so lookups see only
 * the latest data.
 */
using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
    public class OfficialRankConfig : IOfficialRankConfig, IUpdateable
    {
        private const string KEY_OFFICIAL_PACKAGES = "content";
        public IList<OfficialRankData> OfficialRankPackages { get; private set; }

        public OfficialRankConfig()
        {
            this.OfficialRankPackages = new List<OfficialRankData>();
        }

        public void Update(JSONNode data)
        {
            // The collection is fetched with null as the default and UpdateOfficialPackage reads
            // Count directly, so the node is expected to carry a content array.
            this.UpdateOfficialPackage(data.GetCollection(KEY_OFFICIAL_PACKAGES, null));
        }

        private void UpdateOfficialPackage(IList<JSONNode> collection)
        {
            // Clearing first makes a repeated Update replace rather than append; each row's index
            // is its position in the array.
            this.OfficialRankPackages.Clear();
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                JSONNode data = collection[i];
                OfficialRankData package = new OfficialRankData();
                package.Update(i, data);
                this.OfficialRankPackages.Add(package);
            }
        }

        /// <summary>
        /// Returns a new list on each call; when no row matches id it returns the rows for activity
        /// 73 instead, and an empty list if there are none of those either.
        /// </summary>
        public IList<OfficialRankData> GetPackageByActivityId(int id)
        {
            List<OfficialRankData> officialRankDatas = new List<OfficialRankData>();
            foreach (var data in OfficialRankPackages)
            {
                if (data.actibity_id == id)
                {
                    officialRankDatas.Add(data);
                }
            }

            if (officialRankDatas.Count <= 0)
            {
                foreach (var data in OfficialRankPackages)
                {
                    if (data.actibity_id == 73)
                    {
                        officialRankDatas.Add(data);
                    }
                }
            }

            return officialRankDatas;
        }
    }
}
