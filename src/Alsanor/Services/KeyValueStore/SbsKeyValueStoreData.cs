/*
 * The data of one bucket as the key-value store reads it; Dictionary parses the data string as
 * JSON (null when there is none).
 */
using Alsanor.Foundation.Json;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.KeyValueStore
{
    public class SbsKeyValueStoreData : SbsRichData
    {
        public SbsKeyValueStoreData(string data, int formatVersion) : base(data, formatVersion) { }

        public JSONNode Dictionary
        {
            get { return string.IsNullOrEmpty(Data) ? null : JSON.Deserialize(Data); }
        }
    }
}
