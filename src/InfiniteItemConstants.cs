/*
 * Tests whether an item ID falls in the block of infinite-heart item IDs.
 */
using calmefen;
using UnityEngine;

public class InfiniteItemConstants : MonoBehaviour
{
    // 道具 TYPE_START
    public const int INFINITE_FREE_HEART_ITEM_START = 5000;

    // 道具类型范围
    public const int ITEM_TYPE_SCAPE = 1000;

    /// <summary>
    /// 是否为无限体力道具的ID
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static bool IsInfiniteHeartItem(int id)
    {
        // For example, 5999 gives v = 999 and passes, while 6000 gives 1000 and fails.
        int v = id - INFINITE_FREE_HEART_ITEM_START;
        return v >= 0 && v < ITEM_TYPE_SCAPE;
    }
}
