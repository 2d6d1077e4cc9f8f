/*
 * One updateable gacha entry with item and theme ids, a percent and an end percent, a first flag
 * and a theme order.
 */
using Alsanor.Foundation.Json;


namespace TorreDor
{
	public interface IGachaItem : IUpdateable 
	{
        int item_id { get; set; }
        int theme_id { get; set; }
        int percent { get; set; }

        int endPercent { get; set; }
        bool isFirst { get; set; }
        int theme_order { get; set; }
    }
}
