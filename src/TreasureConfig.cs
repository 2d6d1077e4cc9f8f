/*
 * Loads weighted treasure entries from the treasure JSON config on first use, grouped by box id,
 * and draws one entry per call by weighted random. Each entry's draw count is kept in PlayerPrefs
 * under the formatted key, and entries with a repeat limit drop out of the draw once that count
 * passes the limit. clearRandomRecord deletes those counts for every loaded entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class TreasureConfig
{
    #region singleton 

    /// <summary>
    /// Created and filled by init on the first getInstance call; every static method goes through
    /// getInstance.
    /// </summary>
    private static TreasureConfig _instance;
    #endregion

    // !!!!此键名不可修改，一旦修改会导致运营拿不到宝箱数据，切记!!!
    public readonly string KEY_FORMAT_TREASURE_BOX_ID = "TreasureConfig_TreasureBoxID_{0}";

    // boxId => treasure list
    private Dictionary<int, List<TreasureInfo>> _mapTreasureInfo = new Dictionary<int, List<TreasureInfo>>();

    /// <summary>
    /// Loads the config if needed, then removes the stored draw count of every entry in every box.
    /// </summary>
    public static void clearRandomRecord()
    {
        string key = "";
        foreach (List<TreasureInfo> treasureInfoList in getInstance()._mapTreasureInfo.Values)
        {
            for (int j = 0; j < treasureInfoList.Count; j++)
            {
                key = string.Format(getInstance().KEY_FORMAT_TREASURE_BOX_ID, treasureInfoList[j].id);
                if (PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.DeleteKey(key);
                }
            }
        }
    }
    public static TreasureInfo getByRandom(int boxId)
    {
        var instance = getInstance();
        TreasureInfo returnNode = null;
        if (!instance._mapTreasureInfo.ContainsKey(boxId))
        {
            UnityEngine.Debug.LogError("not find TreasureInfo by box id=" + boxId);
            return returnNode;
        }
        List<TreasureInfo> _listTreasureInfo = instance._mapTreasureInfo[boxId];

        if (_listTreasureInfo.Count == 0)
        {
            UnityEngine.Debug.LogError("no treasure in config !");
            return returnNode;
        }
        // Works on a copy so that removing over-limit entries doesn't change the cached list for
        // later draws.
        List<TreasureInfo> _listTreasureInfotTemp = new List<TreasureInfo>();
        _listTreasureInfotTemp.AddRange(_listTreasureInfo);
        float allRate = 0; //总比重
        // Walks backwards so that RemoveAt doesn't shift entries that are still to be visited;
        // allRate sums only the entries that are kept.
        for (int i = _listTreasureInfotTemp.Count - 1; i >= 0; i--)
        {
            TreasureInfo node = _listTreasureInfotTemp[i];
            bool isValid = true;

            // A reapeatAgain of 0 or less means the entry is never excluded; PlayerPrefs.GetInt
            // returns 0 for a key that was never set.
            if (node.reapeatAgain > 0)
            {
                if (PlayerPrefs.GetInt(string.Format(instance.KEY_FORMAT_TREASURE_BOX_ID, node.id)) > node.reapeatAgain)
                {
                    _listTreasureInfotTemp.RemoveAt(i);
                    isValid = false;
                }
            }
            if (isValid)
                allRate += _listTreasureInfotTemp[i].randomRate;
        }
        // When every entry was excluded, null is returned without an error log.
        if (_listTreasureInfotTemp.Count == 0)
        {
            return returnNode;
        }
        if (allRate <= 0)
        {
            UnityEngine.Debug.LogError("random rate is invalid ! allRate=" + allRate);
            return returnNode;
        }
        // Random.Range with floats includes both ends, so the value can equal allRate.
        float randomNumber = UnityEngine.Random.Range(0f, allRate);
        // 机率区间
        float randomRateL = 0f, randomRateR = 0f;
        // 判断命中在哪个机率中
        for (int j = 0; j < _listTreasureInfotTemp.Count; j++)
        {
            // Builds cumulative intervals: weights 0.2, 0.5 and 0.3 give [0,0.2], [0.2,0.7] and
            // [0.7,1.0], so a roll of 0.65 picks the second entry, and a roll exactly on a
            // boundary goes to the earlier entry.
            randomRateR += _listTreasureInfotTemp[j].randomRate;
            // 命中区间
            if (randomNumber >= randomRateL && randomNumber <= randomRateR)
            {
                returnNode = _listTreasureInfotTemp[j];
                break;
            }
            randomRateL = randomRateR;
        }
        if (returnNode == null)
        {
            UnityEngine.Debug.LogError("noting can be rand, please check your config");
        }
        else
        {
            // Only a successful draw increments the entry's count, which is what the repeat limit
            // above compares against.
            int alreadyRandCount = PlayerPrefs.GetInt(string.Format(instance.KEY_FORMAT_TREASURE_BOX_ID, returnNode.id));
            PlayerPrefs.SetInt(string.Format(instance.KEY_FORMAT_TREASURE_BOX_ID, returnNode.id), alreadyRandCount + 1);
        }
        return returnNode;
    }

    private void init()
    {
        //先读取配置文件
        LitJson.JsonData tryModelRawJson = LitJson.JsonMapper.ToObject((calmefen.ResourcesEx.LoadResourcesOrLocal("Configuration/treasure") as TextAsset).text);
        LitJson.JsonData tryModeJson = tryModelRawJson["content"];
        for (var i = 0; i < tryModeJson.Count; i++)
        {
            TreasureInfo node = new TreasureInfo();
            node.id = tryModeJson[i]["id"].ToString().ToInt();
            node.boxId = tryModeJson[i]["boxid"].ToString().ToInt();
            node.reapeatAgain = tryModeJson[i]["repeat_gain"].ToString().ToInt();
            // The weight is divided by 10000, so 2500 becomes 0.25; only the ratios between
            // entries in the same box affect the pick.
            node.randomRate = tryModeJson[i]["weight"].ToString().ToInt() / 10000f;
            node.rewardId = tryModeJson[i]["rewardid"].ToString().ToInt();
            // Entries are grouped by their boxid in file order, which is also the interval order
            // used in getByRandom.
            if (!_mapTreasureInfo.ContainsKey(node.boxId))
            {
                _mapTreasureInfo.Add(node.boxId, new List<TreasureInfo>());
            }
            _mapTreasureInfo[node.boxId].Add(node);
        }
    }

    private static TreasureConfig getInstance()
    {
        if (_instance == null)
        {
            _instance = new TreasureConfig();
            _instance.init();
        }
        return _instance;
    }
    public class TreasureInfo
    {
        public int id; //宝箱ID
        public int boxId; //宝箱对应的惊喜包ID
        public int reapeatAgain; //可重复领取的次数（最大）
        public float randomRate; //随机到的比率
        public int rewardId; //宝箱的奖励ID
    }
}
