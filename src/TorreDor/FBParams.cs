/*
 * Key names used to read Facebook request and friend payloads, such as the sender under from and a
 * request's custom fields under data.
 */
namespace TorreDor
{
	public class FBParams
	{
		public const string TYPE = "type";
		public const string DATA = "data";
		public const string ID = "id";
		public const string FROM = "from";
		public const string NAME = "name";
		public const string FRIENDS = "friends";
		public const string FIRST_NAME = "first_name";
		public const string INSTALLED = "installed";
		public const string BOOST_TYPE = "boost_type";
		public const string LEVEL = "level";
	}
}
