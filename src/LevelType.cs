/*
 * Sorts level numbers into kinds by numeric range and turns event levels into the number shown to
 * players. GetLevelType splits numbers by thousands below 10000, with fixed bands above that. The
 * Is…Level checks mostly test a 1000-wide band starting at a base constant. GetLevelViewIndex
 * depends on the static event fields, which start empty and can be reassigned at runtime.
 */
using System.Collections.Generic;

public class LevelType
{
    public enum TypeID
    {
        Normal,  //0
        Mini,    // 1
        Activity, // 2
        Treasure, // 3
        EventSpecial, //4
        Serial, //5
        LongChallenge, //6

        Test = 10,
    }
    public static readonly int LONG_CHALLENGE_BASE_LEVEL = 6000;
    public static readonly int SERIAL_BASE_LEVEL = 5000;
    public static readonly int EVENT_SPECIAL_BASE_LEVEL = 4000;
    public static readonly int TREASURE_BASE_LEVEL = 3000;
    public static readonly int EVENT_BASE_LEVEL = 2000;
    public static readonly int DEFAULE_EVENT_MAP_ID = (int)TorreDor.ActivityType.DefaultEventMap;


    public static int EVENT_AREAR_START_LEVEL = 2075;
    public static int EVENT_AREAR_MAX_LEVEL   = 2086;
    public static int EVENT_LEVEL_COUNT       = 12;
    public static List<int> EVENT_FREE_START_LEVEL = new List<int>();
    public static List<int> EVENT_START_LEVELS     = new List<int>();

    public static TypeID GetLevelType(int levelIndex)
    {
        if (levelIndex < 10000)
        {
            // Adding one before dividing moves each band down by one number, so 2999 gives
            // 3000/1000 = 3 (Treasure) and 999 gives 1 (Mini).
            return (TypeID)((levelIndex + 1) / 1000);
        }
        else if (levelIndex < 13000)
        {
            return TypeID.Normal;
        }
        else if (levelIndex < 20000)
        {
            return TypeID.Activity;
        }
        else
        {
            return TypeID.Test;
        }
    }

    public static bool IsMainLevel(int levelNum)
    {
        return GetLevelType(levelNum) == TypeID.Normal;
    }

    public static bool IsEventLevel(int levelNum)
    {
        // The second test also counts 13000 to 19999, and any number below 10000 whose shifted
        // division gives 2.
        return (levelNum >= EVENT_BASE_LEVEL && levelNum < EVENT_BASE_LEVEL + 1000) || GetLevelType(levelNum) == TypeID.Activity;
    }

    public static bool IsTreasureLevel(int levelNum)
    {
        return (levelNum >= TREASURE_BASE_LEVEL && levelNum < TREASURE_BASE_LEVEL + 1000);
    }

    public static bool IsEventSpecialLevel(int levelNum)
    {
        return (levelNum >= EVENT_SPECIAL_BASE_LEVEL && levelNum < EVENT_SPECIAL_BASE_LEVEL + 1000);
    }

    public static bool IsSerialLevel(int levelNum)
    {
        return (levelNum >= SERIAL_BASE_LEVEL && levelNum < SERIAL_BASE_LEVEL + 1000);
    }

    public static bool IsLongChallengeLevel(int levelNum)
    {
        return (levelNum >= LONG_CHALLENGE_BASE_LEVEL && levelNum < LONG_CHALLENGE_BASE_LEVEL + 1000);
    }

    public static int GetLevelViewIndex(int levelNum)
    {
        int result = 1;
        // With no start levels, the number is returned unchanged.
        if (EVENT_FREE_START_LEVEL.Count > 0)
        {
            // The scan runs from the last entry and returns at the first start below the shifted
            // number, so with an ascending list the nearest start wins. For example, with starts
            // {2000, 2080}, levelNum 10 becomes 2085, which exceeds 2080, giving 5.
            for(int i = EVENT_FREE_START_LEVEL.Count - 1; i >= 0; --i)
            {

                if(levelNum + EVENT_AREAR_START_LEVEL > EVENT_FREE_START_LEVEL[i])
                {
                    return levelNum + EVENT_AREAR_START_LEVEL - EVENT_FREE_START_LEVEL[i];
                }
            }
            // Reached when every start is at or above the shifted number.
            return result;
        }
        else
        {
            return levelNum;
        }
    }
}
