/*
 * Keeps named arguments in a string-keyed dictionary: AddArg stores or overwrites a value, and
 * PopArg hands each one back once by removing it.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor {
    public class CommonArgs : ICommonArgs {
        public Dictionary<string, object> args { get; set; }

        public CommonArgs() {
            Reset();
        }

        //case 4, clear dic to free
        public void Reset(){
            args = new Dictionary<string, object>();
        }

        public void AddArg(string key, object value) {
            args[key] = value;
        }

        public object PopArg(string key) {
            // Returns null both for a missing key and for a stored null, so the two cases cannot
            // be told apart; after a pop, the same key returns null.
            object ret = null;
            if (args.ContainsKey (key)) {
                ret = args [key];
                args.Remove (key);
            }
            return ret;
        }
    }

}
