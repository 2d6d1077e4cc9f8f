/*
 * Plain holder for one string key and one string value.
 */
namespace TorreDor {
    public class StringPair {
        public string Key;
        public string Value;

        public StringPair() { }
        public StringPair(string key, string value) {
            Key = key;
            Value = value;
        }
    }
}
