/*
 * Something that adds its own parameters to a tracking event's data.
 */
using System.Collections.Generic;

namespace Alsanor.Tracking.Parameters
{
    public interface IParameterProvider
    {
        void AddParametersTo(Dictionary<string, object> data);
    }
}
