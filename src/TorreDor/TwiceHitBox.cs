/*
 * Box state: hit count, active flag and type string.
 */
using UnityEngine;

namespace TorreDor {
    public class TwiceHitBox : Hex4Component {
        public int count;
        public bool active;
        public string type;
    }
}
