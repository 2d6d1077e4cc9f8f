/*
 * This is the shared contract: each implementer takes new state from a JSONNode passed to Update.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IUpdateable
    {
        void Update(JSONNode data);
    }
}
