/*
 * Updateable general config that exposes a read-only config version.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IGeneral : IUpdateable 
	{
		int configVersion { get; }
	}
}
