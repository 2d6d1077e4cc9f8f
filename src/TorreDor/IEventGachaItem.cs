/*
 * One updateable event gacha entry with ids, theme, percent and an integer mini flag.
 */
using Alsanor.Foundation.Json;


namespace TorreDor
{
	public interface IEventGachaItem : IUpdateable 
	{
		int id { get; set; }
		int item_id { get; set; }
		int theme_id { get; set; }
		int percent { get; set; }
		int isMini { get; set; }
	}
}
