/*
 * Config holder whose Update accepts a JSON node and reads nothing from it.
 */
using Alsanor.Foundation.Json;
using Alsanor.Utils;
namespace TorreDor
{
    public class BoostConfig : IUpdateable
    {
        public void Update(JSONNode data)
        {

        }
    }
}
