/*
 * Resolves a save conflict between this device's copy of a bucket and the server's: given both, it
 * returns the data to keep.
 */
using Alsanor.Services.Core.Data;

namespace TorreDor
{
    public interface IMergeHandler
    {
        ISbsData HandleMerge(ISbsData myData, ISbsData serverData);
    }
}
