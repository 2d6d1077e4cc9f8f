/*
 * Lookup of infinite heart minutes for an item id.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IInfiniteItemList : IUpdateable 
	{
		int GetInfiniteHeartMinutes(int id);

	}
}
