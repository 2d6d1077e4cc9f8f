/*
 * Holds nine anchor points of a unit rectangle as Vector3 values, with x running from 0 at the
 * left to 1 at the right and y from 0 at the bottom to 1 at the top.
 */
using UnityEngine;

namespace calmefen {
    public class Pivot {
        /// <summary>
        /// The two-argument Vector3 constructor leaves z at 0 for every pivot.
        /// </summary>
        public static Vector3 LeftTop = new Vector3(0, 1);
        public static Vector3 MiddleTop = new Vector3(0.5f, 1);
        public static Vector3 RightTop = new Vector3(1, 1);
        public static Vector3 LeftMiddle = new Vector3(0, 0.5f);
        public static Vector3 Middle = new Vector3(0.5f, 0.5f);
        public static Vector3 RightMiddle = new Vector3(1, 0.5f);
        public static Vector3 LeftBottom = new Vector3(0, 0);
        public static Vector3 MiddleBottom = new Vector3(0.5f, 0);
        public static Vector3 RightBottom = new Vector3(1, 0);
    }
}
