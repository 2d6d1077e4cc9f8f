/*
 * Keeps a small window of world-map chapter prefabs loaded around the current chapter.
 * UpdateShowMap converts level numbers to chapter numbers, creates any missing chapters, and
 * places each one in the middle, left or right slot. It then removes the chapters that fell
 * outside the window. currentMapList maps chapter numbers to instances parented under this object,
 * and preMap, nextMap and currentMap look chapters up around currentMapIndex. RemoveMap detaches
 * the avatar from a departing map before destroying it, then releases that map's assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using TorreDor;
using static UnityEngine.Debug;
using static UnityEngine.Mathf;

public class WorldMapList : MonoBehaviour
{
    public WorldMapTween worldMapTween; //地图移动效果
    public int MAX_MAP_NUM; // 当前最大章节数 

    [HideInInspector]
    public Dictionary<int, GameObject> currentMapList = new Dictionary<int, GameObject>();
    [HideInInspector]
    public int currentMapIndex;
    [SerializeField]
    public GameObject levelNode;
    [SerializeField]
    public GameObject picBubblePreb;
    public GameObject heartBubblePreb;

    /// <summary>
    /// 活动奖励章节
    /// </summary>
    public GameObject rewardLevelText;

    public const int SHOW_MAP_NUM = 3; //展示地图数
    public const int LEVEL_NUM_PER_MAP = 12; //每张地图关卡数
    public const float WORLD_MPA_POS_LEFT = -2048f;
    public const float WORLD_MPA_POS_RIGHT = 2048f;

    void Awake()
    {
        // The value -1 marks that no chapter has been shown yet.
        currentMapIndex = -1;
    }

    /// <summary>
    /// 根据当前关卡和最大关卡更新
    /// </summary>
    /// <param name="level">当前关卡</param>
    /// <param name="maxLevel">最大关卡</param>
    public void UpdateShowMap(int level, int maxLevel)
    {
        // Level numbers from 10000 up are shifted down by 9040. So level 10000 is treated as 960,
        // which is the first level of chapter 81 (960 / 12 = 80, plus one).
        if (level >= 10000)
        {
            level = level - 9040;
        }
        if (maxLevel >= 10000)
        {
            maxLevel = maxLevel - 9040;
        }

        // Chapter numbers are 1-based. With level 25 and maxLevel 30, myIndex is 25 / 12 = 2 and
        // currentMapIndex becomes 3, while maxIndex is 2, so the window is chapters 3 and 2. The
        // current chapter is always included.
        int maxIndex = maxLevel / LEVEL_NUM_PER_MAP;
        int myIndex = level / LEVEL_NUM_PER_MAP;
        myIndex = Clamp(myIndex, 0, MAX_MAP_NUM - 1);
        currentMapIndex = myIndex + 1;
        // A showMapNum of 1 means one neighbour on each side, so at most three chapters are
        // loaded. A neighbour numbered below 1 comes back null from CreateMap.
        int showMapNum = 1;
        GameObject map;
        List<int> indexList = new List<int>();
        indexList.Add(currentMapIndex);
        for (int i = 1; i <= showMapNum; i++)
        {
            if (currentMapIndex + i <= maxIndex)
            {
                indexList.Add(currentMapIndex + i);
            }
            if (currentMapIndex - i <= maxIndex)
            {
                indexList.Add(currentMapIndex - i);
            }
        }

        // On the first call, every chapter in the window is created and placed. A chapter whose
        // prefab fails to load is skipped.
        if (currentMapList.Count == 0)
        {
            for (int i = 0; i < indexList.Count; i++)
            {
                int mapNumber = indexList[i];
                map = CreateMap(mapNumber);
                if (map != null)
                {
                    AddMap(mapNumber, map);
                    if (mapNumber == currentMapIndex)
                    {
                        PlaceMiddle(map);
                    }
                    else if (mapNumber > currentMapIndex)
                    {
                        PlaceRight(map);
                    }
                    else
                    {
                        PlaceLeft(map);
                    }
                }
            }
        }
        else
        {
            // On later calls, loaded chapters are reused and only new ones are created. Every
            // chapter in the window is repositioned, because the middle chapter may have changed.
            for (int i = 0; i < indexList.Count; i++)
            {
                int mapNumber = indexList[i];
                if (!currentMapList.ContainsKey(mapNumber))
                {
                    map = CreateMap(mapNumber);
                    if (map != null)
                    {
                        AddMap(mapNumber, map);
                    }
                }
                else
                {
                    map = currentMapList[mapNumber];
                }
                if (map != null)
                {
                    if (mapNumber == currentMapIndex)
                    {
                        PlaceMiddle(map);
                    }
                    else if (mapNumber > currentMapIndex)
                    {
                        PlaceRight(map);
                    }
                    else
                    {
                        PlaceLeft(map);
                    }
                }
            }
            // The keys are copied first because RemoveMap changes the dictionary during the loop.
            List<int> loadedMapNumbers = new List<int>();
            loadedMapNumbers.AddRange(currentMapList.Keys);
            for (int i = 0; i < loadedMapNumbers.Count; i++)
            {
                int mapNumber = loadedMapNumbers[i];
                if (!indexList.Contains(mapNumber))
                {
                    RemoveMap(mapNumber);
                }
            }
        }
    }

    /// <summary>
    /// The three slots sit 2048 units apart horizontally. Each placement also activates the map and
    /// resets its scale.
    /// </summary>
    void PlaceMiddle(GameObject map)
    {
        map.SetActive(true);
        map.transform.localPosition = Vector3.zero;
        map.transform.localScale = Vector3.one;
    }

    public void PlaceRight(GameObject map)
    {
        map.SetActive(true);
        map.transform.localPosition = new Vector3(WORLD_MPA_POS_RIGHT, 0, 0);
        map.transform.localScale = Vector3.one;
    }

    public void PlaceLeft(GameObject map)
    {
        map.SetActive(true);
        map.transform.localPosition = new Vector3(WORLD_MPA_POS_LEFT, 0, 0);
        map.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 是否有上一张地图
    /// </summary>
    public bool CanMovePre()
    {
        if (preMap != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否有下一张地图
    /// </summary>
    public bool CanMoveNext()
    {
        if (nextMap != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// These lookups return null when that chapter is not loaded, which is what CanMovePre and
    /// CanMoveNext test.
    /// </summary>
    public GameObject preMap
    {
        get
        {
            GameObject map = null;
            currentMapList.TryGetValue(currentMapIndex - 1, out map);
            return map;
        }
    }

    public GameObject nextMap
    {
        get
        {
            GameObject map = null;
            currentMapList.TryGetValue(currentMapIndex + 1, out map);
            return map;
        }
    }

    public GameObject currentMap
    {
        get
        {
            GameObject map = null;
            currentMapList.TryGetValue(currentMapIndex, out map);
            return map;
        }
    }

    void AddMap(int index, GameObject map)
    {
        // Dictionary.Add throws if the number is already present. UpdateShowMap calls this only
        // for chapter numbers not yet in the dictionary.
        currentMapList.Add(index, map);
        map.transform.SetParent(transform);
    }

    void RemoveMap(int index)
    {
        GameObject preMap = null;
        currentMapList.TryGetValue(index, out preMap);
        if (preMap != null)
        {
            // The avatar may sit inside the map. It is moved to this object's parent and hidden
            // first so that destroying the map does not take it along.
            WorldMapPath_New preMapForAvatar = preMap.GetComponent<WorldMapPath_New>();
            if (preMapForAvatar._avatar != null)
            {
                preMapForAvatar._avatar.transform.SetParent(transform.parent);
                preMapForAvatar._avatar.gameObject.SetActive(false);
                preMapForAvatar._avatar = null;
            }

            currentMapList.Remove(index);
            Destroy(preMap);

            // Chapters below 37 are released with a general unused-asset sweep, and chapters from
            // 40 up by unloading their own bundle path. Chapters 37 to 39 get neither.
            if (index < 37)
            {
                Resources.UnloadUnusedAssets();
            }
            else if (index >= 40)
            {
                calmefen.ResourcesEx.UnloadAssetBundleResources("Prefabs/UI/NGUI/WorldMap/Map" + index, true);
            }
        }
    }

    GameObject CreateMap(int index)
    {
        // Returns null for chapter numbers below 1, or when the prefab cannot be loaded. Callers
        // skip null maps.
        if (index < 1)
        {
            return null;
        }

        GameObject prefab = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/WorldMap/Map" + index) as GameObject;

        if (prefab == null)
        {
            return null;
        }

        GameObject map = Instantiate(prefab);
        // The instance is named after its chapter number, matching the prefab path suffix.
        map.name = "Map" + index;
        return map;
    }
}
