/*
 * Holds a key-value store record that pairs two string identifiers with an SbsKeyValueStoreData
 * payload.
 */

namespace Alsanor.Services.KeyValueStore
{
    public class SbsKeyValueStoreFbData
    {
        public string fb_id;
        public string user_id;
        public SbsKeyValueStoreData data;
    }
}
