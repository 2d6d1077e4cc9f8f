/*
 * Keeps the gold, silver, bronze and guaranteed box ids for each treasure level in two static
 * dictionaries. Update rebuilds both dictionaries from a JSON collection. The static lookups then
 * read them. Before Update has run, GetBaseBoxID returns 0 and GetBoxID returns 0, and
 * GetBoxIDType defaults to gold.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Json = Alsanor.Foundation.Json;
using Hex4 = TorreDor;

public class TreasureBoxConstants : ITreasureBoxConstants, TorreDor.IUpdateable {
    public const int TREASURE_BOX_BRONZE = 0;
    public const int TREASURE_BOX_SILBER = 1;
    public const int TREASURE_BOX_GOLD = 2;

    public static Dictionary<int, int[]> treasureBoxMap = new Dictionary<int, int[]>();

    public static Dictionary<int, int> baseTreasureBoxMap = new Dictionary<int, int>();

    /// <summary>
    /// Entries run opposite to the Drop numbering, so index 0 holds TreasureBoxDrop3.
    /// </summary>
    public static Hex4.ItemTypeId[] treasureItemTypeID = new Hex4.ItemTypeId[] {Hex4.ItemTypeId.TreasureBoxDrop3, Hex4.ItemTypeId.TreasureBoxDrop2, Hex4.ItemTypeId.TreasureBoxDrop1 };

    public static int GetBaseBoxID(int levelId) {
        int boxId = 0;
        // A missing level leaves boxId at 0.
        baseTreasureBoxMap.TryGetValue(levelId, out boxId);
        return boxId;
    }

    public static int GetBoxID(int leveId, int index) {
        int[] boxIds = null;
        treasureBoxMap.TryGetValue(leveId, out boxIds);
        if (boxIds == null) {
            Debug.LogError("GetBoxID Error ----- No level id " + leveId);
            return 0;
        }
        // Index follows the order stored by Update: 0 gold, 1 silver, 2 copper. Any other index
        // throws.
        return boxIds[index];
    }

    public static int GetBoxIDType(int levelId, int boxId) {
        int[] boxIds = null;
        treasureBoxMap.TryGetValue(levelId, out boxIds);
        if (boxIds == null) {
            Debug.LogError("GetBoxIDType Error ----- No level id " + levelId);
            return TREASURE_BOX_GOLD;
        }

        int boxIdType = TREASURE_BOX_GOLD;

        for (int i = 0; i < boxIds.Length; i++) {
            if (boxIds[i] == boxId) {
                // Position 0 (gold) gives 2, 1 gives silver, 2 gives bronze. An id that is not
                // found stays gold.
                boxIdType = TREASURE_BOX_GOLD - i;
                break;
            }
        }

        return boxIdType;
    }

    public void Update(Json.JSONNode data) {
        // Both maps are cleared first, because Add throws on a repeated level_id. A repeated id in
        // the data stops the loop and leaves the maps partly filled.
        treasureBoxMap.Clear();
        baseTreasureBoxMap.Clear();
        
        foreach (JSONNode item in data.AsCollection()) {
            int levelId = item["level_id"].AsInt();
            int goldBoxId = item["gold_box_id"].AsInt();
            int silverBoxId = item["silver_box_id"].AsInt();
            int copperBoxId = item["copper_box_id"].AsInt();
            int baseBoxId = item["guarantees_box_id"].AsInt();

            treasureBoxMap.Add(levelId, new int[] { goldBoxId, silverBoxId, copperBoxId });
            baseTreasureBoxMap.Add(levelId, baseBoxId);
        }
    }
}
