/*
 * One updateable infinite item with an id and a time.
 */
using Alsanor.Foundation.Json;


namespace TorreDor
{
	public interface IInfiniteItem : IUpdateable 
	{
		int id { get; set; }
		int time { get; set; }
	}
}
