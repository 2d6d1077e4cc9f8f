/*
 * An updateable config that holds a single settable gacha cost.
 */
using Alsanor.Foundation.Json;


namespace TorreDor
{
	public interface IEtc : IUpdateable
	{		
		int gacha_cost { get ; set ; }
	}
		
}
