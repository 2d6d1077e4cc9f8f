/*
 * Assigns five countdown rainbow entries the one-letter string IDs "a" to "e", in declaration
 * order.
 */
namespace TorreDor
{
	public class CountDownRainbowTypeID
	{
		public static readonly string baixiong = "a";
		public static readonly string qie = "b";
		public static readonly string zhupai = "c";
		public static readonly string mao = "d";
		public static readonly string xiyi = "e";
	}
}
