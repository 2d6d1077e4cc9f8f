/*
 * Looks up which combined piece two special pieces make when merged, using a static table over
 * Bomb, Bullet and Rainbow that holds a one-letter code for each pair. It also tests whether a
 * type counts as a special piece. InitMergeMap must run before GetMergedType, because the lookup
 * reads _mergeMap without building it. The class derives from MonoBehaviour, but all of its
 * members are static.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class BombMergeConstants : MonoBehaviour
    {
        static IDictionary<ItemTypeId, IDictionary<ItemTypeId, string>> _mergeMap;

        /// <summary>
        /// Builds the table only while _mergeMap is null, so repeated calls keep the first table.
        /// </summary>
        public static void InitMergeMap()
        {
            if (_mergeMap == null)
            {
                _mergeMap = new Dictionary<ItemTypeId, IDictionary<ItemTypeId, string>>();

                // The rows mirror each other, so argument order does not matter: Bomb then Bullet
                // and Bullet then Bomb both give Z.
                var item4Row = new Dictionary<ItemTypeId, string>();
                _mergeMap[ItemTypeId.Bomb] = item4Row;                          // 炸弹开始
                item4Row[ItemTypeId.Bomb] = "B";
                item4Row[ItemTypeId.Bullet] = "Z";
                item4Row[ItemTypeId.Rainbow] = "Y";

                var item7Row = new Dictionary<ItemTypeId, string>();
                _mergeMap[ItemTypeId.Bullet] = item7Row;                        // 子弹开始
                item7Row[ItemTypeId.Bomb] = "Z";
                item7Row[ItemTypeId.Bullet] = "S";
                item7Row[ItemTypeId.Rainbow] = "X";

                var item30Row = new Dictionary<ItemTypeId, string>();
                _mergeMap[ItemTypeId.Rainbow] = item30Row;                      // 彩虹开始
                item30Row[ItemTypeId.Bomb] = "Y";
                item30Row[ItemTypeId.Bullet] = "X";
                item30Row[ItemTypeId.Rainbow] = "R";
            }
        }

        /// <summary>
        /// Returns an empty string when either type is outside the table, e.g. DoubleBomb with
        /// Bomb.
        /// </summary>
        public static string GetMergedType(ItemTypeId typeA, ItemTypeId typeB)
        {
            string mergedType = "";
            if (_mergeMap.ContainsKey(typeA))
            {                
                var typeRow = _mergeMap[typeA];
                if (typeRow.ContainsKey(typeB))
                {
                    mergedType = typeRow[typeB];
                }
            }

            return mergedType;
        }

        /// <summary>
        /// True for the three base types and six combined ones, so Bullet and Rainbow count here
        /// too, not only bombs.
        /// </summary>
        public static bool IsBomb(ItemTypeId typeID)
        {
            if (typeID == ItemTypeId.Bullet || typeID == ItemTypeId.Bomb || typeID == ItemTypeId.BulletBomb || typeID == ItemTypeId.BulletStar ||
                typeID == ItemTypeId.RainBomb || typeID == ItemTypeId.Rainbow || typeID == ItemTypeId.RainBullet ||
                typeID == ItemTypeId.DoubleBomb || typeID == ItemTypeId.DoubleRainbow)
            {
                return true;
            }
            return false;
        }
    }
}
