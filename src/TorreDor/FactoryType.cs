/*
 * Factory item type string, with viral and spider as predefined values; ToString shows the type.
 */
namespace TorreDor {
	public class FactoryType : Hex4Component {
		public string type { get; set; }
        public static string VIRAL = "viral";
        public static string SPIDER = "spider";

        public override string ToString () {
			return string.Format ("[FactoryType: {0}", type);
		}
    }

}
