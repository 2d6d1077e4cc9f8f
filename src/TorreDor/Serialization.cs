/*
 * String key/value data for an item, created empty; only the class itself can replace the
 * dictionary.
 */
using System.Collections.Generic;

namespace TorreDor {
    public class Serialization : Hex4Component {
        public IDictionary<string, string> data { get; private set; }

        public Serialization() {
            data = new Dictionary<string, string>();
        }
    }
}
