/*
 * One pending merge: the local data, the data found on the server, and the merged data once a
 * handler has made it.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.KeyValueStore
{
    public class SbsMergeOperation
    {
        public ISbsData MyData { get; private set; }
        public ISbsData ServerData { get; private set; }
        public ISbsData MergedData { get; private set; }

        public SbsMergeOperation(ISbsData myData, ISbsData serverData)
        {
            MyData = myData;
            ServerData = serverData;
        }

        public ISbsData Merge(SbsMergeHandler handler)
        {
            MergedData = handler(MyData, ServerData);
            return MergedData;
        }
    }
}
