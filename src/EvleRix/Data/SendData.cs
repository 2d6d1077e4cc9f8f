/*
 * Queues analytics events per SDK version, caps them, persists them across sessions and hands them
 * out in batches. SendDataManager.PushEvent applies a per-tag trigger cap and a total capacity of
 * 300 queued events. It stamps each event with an id that rises by one per SDK version, taken from
 * SendDataCache.IncreaseProgressiveID. GetSendEvents takes up to 200 events from the front of each
 * version's list and records them in a SendDataRemoveInfo; RemoveSendedData later uses that record
 * and the consecutive ids to drop only the events still queued. SaveCache writes all queues as
 * JSON to PlayerPrefs, and Init reloads and clears them through LoadCacheData, rebuilding typed
 * events from their tags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvleRix.Data
{
    /// <summary>
    /// 发送的json
    /// </summary>
    public class SendData
    {
        public string app_key;
        public long timestamp;
        /// <summary>
        /// Holds the jsonData argument exactly as passed; nothing in this class encrypts it.
        /// </summary>
        public string encrypt; 

        public SendData(string appKey, long timeStamp, string jsonData)
        {
            app_key = appKey;
            timestamp = timeStamp;
            encrypt = jsonData; 
        }
    }

    public class SendDataCache
    {
        /// <summary>
        /// A single PlayerPrefs key, read by LoadCacheData and written by SaveCache and ClearCache,
        /// so all queued events share one stored JSON string.
        /// </summary>
        private const string c_CacheSaveKey = "StasticCache";
        /// <summary>
        /// Holds the last id handed out per SDK version, in memory only; a new SendDataCache starts
        /// every version again at 0.
        /// </summary>
        private Dictionary<int, int> m_DiffVersionMaxEventID = new Dictionary<int, int>();

        /// <summary>
        /// Flattens the per-version lists, in dictionary order and then list order, into one JSON
        /// array; each entry keeps its own tag and sdk_version, which LoadCacheData uses to regroup
        /// them.
        /// </summary>
        public void SaveCache(Dictionary<int, LinkedList<SdkVersionTagData>> allEvent)
        {
            List<SdkVersionTagData> tmpSaveCache = new List<SdkVersionTagData>();
            foreach (KeyValuePair<int, LinkedList<SdkVersionTagData>> keyValue in allEvent)
            {
                foreach (SdkVersionTagData tagData in keyValue.Value)
                {
                    tmpSaveCache.Add(tagData);
                }
            }
            PlayerPrefs.SetString(c_CacheSaveKey, LitJson.JsonMapper.ToJson(tmpSaveCache));
            PlayerPrefs.Save();
        }

        public void ClearCache()
        {
            // LoadCacheData treats an empty string as no cache.
            PlayerPrefs.SetString(c_CacheSaveKey, "");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The first call for a version returns 0 and records it, and later calls return 1, 2, 3,
        /// so ids within a version are consecutive in push order.
        /// </summary>
        public int IncreaseProgressiveID(int sdkVersion)
        {
            int progressiveId = 0;
            if (m_DiffVersionMaxEventID.TryGetValue(sdkVersion, out progressiveId))
            {
                ++progressiveId;
                m_DiffVersionMaxEventID[sdkVersion] = progressiveId;
            }
            else
            {
                m_DiffVersionMaxEventID.Add(sdkVersion, progressiveId);
            }
            return progressiveId;
        }

        /// <summary>
        /// Rebuilds each version's list from the stored array, assigning fresh ids in stored order,
        /// then clears the stored copy.
        /// </summary>
        public Dictionary<int, LinkedList<SdkVersionTagData>> LoadCacheData(int maxQueueCapacity, ref int eventCount)
        {
            string cacheData = PlayerPrefs.GetString(c_CacheSaveKey);
            Debug.Log("CS load DATA" + cacheData);
            Dictionary<int, LinkedList<SdkVersionTagData>> loadCacheData = new Dictionary<int, LinkedList<SdkVersionTagData>>();
            if (!string.IsNullOrEmpty(cacheData))
            {
                LitJson.JsonData jData = LitJson.JsonMapper.ToObject(cacheData);
                for (int dataIndex = 0; dataIndex < jData.Count; dataIndex++)
                {
                    InitTagDataByJsonData(jData, dataIndex, loadCacheData);
                    // eventCount is added to rather than reset, so it gains one for every stored
                    // entry on top of the caller's value.
                    eventCount++;
                }
            }

            // From here on the events exist only in memory until SaveCache writes them again; if
            // parsing threw earlier, this line is skipped and Init's catch clears the cache
            // instead.
            ClearCache();
            return loadCacheData;
        }

        /// <summary>
        /// Picks the event type from the entry's "tag" and rebuilds the event from "log"; an
        /// unknown tag matches no case, so nothing is queued and null is returned.
        /// </summary>
        private SdkVersionTagData InitTagDataByJsonData(LitJson.JsonData jsonData, int index, Dictionary<int, LinkedList<SdkVersionTagData>> sdkVersionOfEvents)
        {
            SdkVersionTagData tmpTagData = null;
            // The log is turned back into JSON text so that JsonMapper.ToObject<T> can map it onto
            // the chosen typed class.
            string logJson = LitJson.JsonMapper.ToJson(jsonData[index]["log"]);
            int sdkVersion = (int)jsonData[index]["sdk_version"];
            switch ((string)jsonData[index]["tag"])
            {
                case Tag.CHARGE_TAG:
                    tmpTagData = InitTagDataAndEnqueue<ChargeEvent>(Tag.CHARGE_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.DEVICE_TAG:
                    tmpTagData = InitTagDataAndEnqueue<DeviceEvent>(Tag.DEVICE_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.TICK_TAG:
                    tmpTagData = InitTagDataAndEnqueue<CommonEvent>(Tag.TICK_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.LEVEL_TAG:
                    tmpTagData = InitTagDataAndEnqueue<LevelEvent>(Tag.LEVEL_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.LOGIN_TAG:
                    tmpTagData = InitTagDataAndEnqueue<LoginEvent>(Tag.LOGIN_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.STARTUP_TAG:
                    tmpTagData = InitTagDataAndEnqueue<StartUpEvent>(Tag.STARTUP_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.TOKEN_TAG:
                    tmpTagData = InitTagDataAndEnqueue<TokenEvent>(Tag.TOKEN_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.CUSTOM_EVENT_TAG:
                    tmpTagData = InitTagDataAndEnqueue<CustomEvent>(Tag.CUSTOM_EVENT_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.MARKET_TAG:
                    tmpTagData = InitTagDataAndEnqueue<MarketEvent>(Tag.MARKET_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.MISSION_TAG:
                    tmpTagData = InitTagDataAndEnqueue<MissionEvent>(Tag.MISSION_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
                case Tag.PROCESS_TAG:
                    tmpTagData = InitTagDataAndEnqueue<MissionProcessEvent>(Tag.PROCESS_TAG, logJson, sdkVersion, sdkVersionOfEvents);
                    break;
            }
            return tmpTagData;
        }

        /// <summary>
        /// T needs a parameterless constructor for JsonMapper to build it. The id is taken before
        /// the event is appended, so list order and id order agree.
        /// </summary>
        private SdkVersionTagData InitTagDataAndEnqueue<T>(string tag, string json, int sdkVersion, Dictionary<int, LinkedList<SdkVersionTagData>> sdkVersionOfEvents) where T : class, new()
        {
            int eventProgressiveID = IncreaseProgressiveID(sdkVersion);
            T chargeData = LitJson.JsonMapper.ToObject<T>(json);
            SdkVersionTagData tagData = new SdkVersionTagData(tag, chargeData, sdkVersion, eventProgressiveID);
            AddEventAtLast(tagData,sdkVersion,sdkVersionOfEvents);
            return tagData;
        }

        /// <summary>
        /// Creates the version's list on first use; appending at the end keeps reloaded events in
        /// their stored order.
        /// </summary>
        private void AddEventAtLast(SdkVersionTagData tagData, int sdkVersion, Dictionary<int, LinkedList<SdkVersionTagData>> sdkVersionOfEvents)
        {
            LinkedList<SdkVersionTagData> getDatas;
            if (!sdkVersionOfEvents.TryGetValue(sdkVersion, out getDatas))
            {
                getDatas = new LinkedList<SdkVersionTagData>();
                sdkVersionOfEvents.Add(sdkVersion, getDatas);
            }

            getDatas.AddLast(tagData);
        }
    }

    public class SendDataManager
    {
        /// <summary>
        /// The most events taken from one version's list per GetSendEvents call.
        /// </summary>
        private const int c_MaxCountSendMsg = 200;
        /// <summary>
        /// The total number of queued events, across all versions, at which pushing a new event
        /// first evicts an old one.
        /// </summary>
        private const int c_MaxQueueCapacity = 300;
        /// <summary>
        /// Per-tag counters: each accepted push uses one slot, and a tag at its cap is rejected
        /// until ResetTriggerCount runs.
        /// </summary>
        private Dictionary<string, SendTagDataLimit> m_TriggerCountLimit = new Dictionary<string, SendTagDataLimit>();
        /// <summary>
        /// Counts queued events up to c_MaxQueueCapacity; LoadCacheData seeds it with the number of
        /// reloaded entries.
        /// </summary>
        private int m_CurrentEventCount = 0;
        private Dictionary<int, LinkedList<SdkVersionTagData>> m_SdkVersionOfEvents;
        private SendDataCache m_Cache;
        /// <summary>
        /// Must run once before any other method; a second call throws, because the per-tag limits
        /// are added with Dictionary.Add.
        /// </summary>
        public void Init()
        {
            try
            {
                InitEventSendLimitCount();
                m_Cache = new SendDataCache();
                m_SdkVersionOfEvents = m_Cache.LoadCacheData(c_MaxQueueCapacity, ref m_CurrentEventCount);
            }
            catch (Exception)
            {
                // The stored cache is discarded so the same bad data is not read again, the queue
                // map is left non-null, and a new exception reports the format problem.
                m_Cache.ClearCache();
                if (m_SdkVersionOfEvents == null)
                {
                    m_SdkVersionOfEvents = new Dictionary<int, LinkedList<SdkVersionTagData>>();
                }
                throw new Exception("cache statistic data formatter is error");
            }
        }

        public void SaveCache()
        {
            m_Cache.SaveCache(m_SdkVersionOfEvents);
        }
        /// <summary>
        /// add tagData at the end of linkdedlist
        /// </summary>
        public SdkVersionTagData PushEvent(string dataTag, object eventData, int sdkVersion)
        {
            if (FilterSameData(dataTag, eventData, sdkVersion))
            {
                return null;
            }
            // The tag's trigger counter is spent here, before capacity is checked; a tag at its
            // cap returns null and nothing is queued.
            if (CheckTriggerCondition(dataTag))
            {
                // Eviction and counting happen before the id is taken, so the new event gets the
                // next consecutive id for its version.
                WhenEventCountOverFlow(sdkVersion);
                int eventProgressiveID = m_Cache.IncreaseProgressiveID(sdkVersion);
                SdkVersionTagData tagData = new SdkVersionTagData(dataTag, eventData, sdkVersion, eventProgressiveID);
                AddEventAtLast(tagData, sdkVersion);
                return tagData;
            }
            return null;
        }

    /// <summary>
    /// For each version with events, takes up to 200 from the front, copies them into TagData
    /// grouped by version, shifts their times by timeDiff and records the batch in removeInfoList
    /// for RemoveSendedData; no queued event is removed here.
    /// </summary>
    public Dictionary<int, List<TagData>> GetSendEvents(long timeDiff, Dictionary<int, SendDataRemoveInfo> removeInfoList)
        {
            Dictionary<int, List<TagData>> needSendEvents = new Dictionary<int, List<TagData>>();
            foreach (KeyValuePair<int, LinkedList<SdkVersionTagData>> keyValue in m_SdkVersionOfEvents)
            {
                LinkedListNode<SdkVersionTagData> startPos = keyValue.Value.First;
                int sendCount = 0;
                if (startPos!=null)
                {
                    SendDataRemoveInfo currentSendDataInfo = new SendDataRemoveInfo(keyValue.Key, startPos.Value.id);
                    // removeInfoList must not already hold this version, because Dictionary.Add
                    // throws on a duplicate key.
                    removeInfoList.Add(keyValue.Key, currentSendDataInfo);
                    while (startPos != null)
                    {
                        sendCount++;
                        // With 250 queued events, the first 200 are taken and the loop stops on
                        // the 201st, leaving 50 for a later call.
                        if (sendCount <= c_MaxCountSendMsg)
                        {
                            TagData sendTagData = new TagData(startPos.Value.tag, startPos.Value.log);
                            // TagData keeps the same log object reference as the queued event, so
                            // the time shift is applied to the queued event itself.
                            ModifyTime(sendTagData, timeDiff);
                            AddDataByVersion(needSendEvents, sendTagData, keyValue.Key);
                            currentSendDataInfo.m_PreSendData.Add(startPos.Value);
                            startPos = startPos.Next;
                        }
                        else
                        {
                            break;
                        }
                    }

                }               
            }
            return needSendEvents;
        }

        /// <summary>
        /// Empties every version's list but keeps the keys and resets the count; ids keep rising
        /// from where they were.
        /// </summary>
        public void ClearCacheSendData()
        {
            foreach (KeyValuePair<int, LinkedList<SdkVersionTagData>> keyValue in m_SdkVersionOfEvents)
            {
                keyValue.Value.Clear();
            }
            m_CurrentEventCount = 0;
        }

        /// <summary>
        /// Removes the events of one batch that are still queued, using the consecutive ids to skip
        /// those already gone. Example: a batch that starts at id 10 with 5 events ends at 15; if
        /// the head is now id 12, removal starts at batch index 2, and if the head is 15 or more
        /// nothing is done.
        /// </summary>
        public void RemoveSendedData(SendDataRemoveInfo removeInfo)
        {
            // The batch's version must already be a key, or the indexer throws
            // KeyNotFoundException.
            LinkedList<SdkVersionTagData> accorvingVersionDatas = m_SdkVersionOfEvents[removeInfo.m_SdkVersion];
                if (accorvingVersionDatas.First != null)
                {
                    SdkVersionTagData firstTagData = accorvingVersionDatas.First.Value;
                    int sendEventEndID = removeInfo.m_StartIndex + removeInfo.m_PreSendData.Count;
                    int removeIndex = 0;
                    if (firstTagData.id >= sendEventEndID)
                    {
                        return;
                    }

                    if (firstTagData.id > removeInfo.m_StartIndex && firstTagData.id < sendEventEndID)
                    {
                        removeIndex = firstTagData.id - removeInfo.m_StartIndex;
                    }

                    for (int i = removeIndex; i < removeInfo.m_PreSendData.Count; i++)
                    {
                        // The count drops only for events actually found and removed, and never
                        // below 0.
                        if (accorvingVersionDatas.Remove(removeInfo.m_PreSendData[i]) && m_CurrentEventCount > 0)
                        {
                            m_CurrentEventCount--;
                        }
                    }
                }
        }
        
        /// <summary>
        /// Below capacity it only counts the new event. At capacity it removes the oldest event of
        /// the lowest version that has any, so the count stays at 300 while one old event gives way
        /// to the new one.
        /// </summary>
        private void WhenEventCountOverFlow(int sdkVersion)
        {
            if (m_CurrentEventCount >= c_MaxQueueCapacity)
            {
                int minSdkVersion = int.MaxValue;
                foreach (KeyValuePair<int, LinkedList<SdkVersionTagData>> keyValue in m_SdkVersionOfEvents)
                {
                    if (keyValue.Key < minSdkVersion && keyValue.Value.Count > 0)
                    {
                        minSdkVersion = keyValue.Key;
                    }
                }

                // If the lowest non-empty version is 0 or less, or no list has events, the oldest
                // event of the incoming version's list is dropped instead.
                if (minSdkVersion > 0 && minSdkVersion != int.MaxValue)
                {
                    m_SdkVersionOfEvents[minSdkVersion].RemoveFirst();
                }
                else
                {
                    if (m_SdkVersionOfEvents[sdkVersion].Count > 0)
                    {
                        m_SdkVersionOfEvents[sdkVersion].RemoveFirst();
                    }
                }
            }
            else
            {
                m_CurrentEventCount++;
            }
        }
        /// <summary>
        /// Caps each tag at between 100 and 2000 pushes; a tag missing from this table is always
        /// rejected by CheckTriggerCondition.
        /// </summary>
        private void InitEventSendLimitCount()
        {
            m_TriggerCountLimit.Add(Tag.CHARGE_TAG, new SendTagDataLimit(1000));
            m_TriggerCountLimit.Add(Tag.DEVICE_TAG, new SendTagDataLimit(100));
            m_TriggerCountLimit.Add(Tag.LEVEL_TAG, new SendTagDataLimit(1000));
            m_TriggerCountLimit.Add(Tag.LOGIN_TAG, new SendTagDataLimit(100));
            m_TriggerCountLimit.Add(Tag.STARTUP_TAG, new SendTagDataLimit(1000));
            m_TriggerCountLimit.Add(Tag.TICK_TAG, new SendTagDataLimit(100));
            m_TriggerCountLimit.Add(Tag.TOKEN_TAG, new SendTagDataLimit(2000));
            m_TriggerCountLimit.Add(Tag.CUSTOM_EVENT_TAG, new SendTagDataLimit(200));
            m_TriggerCountLimit.Add(Tag.MARKET_TAG, new SendTagDataLimit(500));
            m_TriggerCountLimit.Add(Tag.MISSION_TAG, new SendTagDataLimit(100));
            m_TriggerCountLimit.Add(Tag.PROCESS_TAG, new SendTagDataLimit(200));
        }

        /// <summary>
        /// Example: DEVICE_TAG allows 100, so pushes 1 to 100 pass and the 101st returns false; an
        /// unknown tag is logged as an error and rejected.
        /// </summary>
        private bool CheckTriggerCondition(string tag)
        {
            SendTagDataLimit countLimit;
            if (m_TriggerCountLimit.TryGetValue(tag, out countLimit))
            {
                if (countLimit.m_TriggerCount >= countLimit.m_MaxTriggerCount)
                {
                    return false;
                }
                else
                {
                    countLimit.m_TriggerCount++;
                    return true;
                }
            }
            else
            {
                Debug.LogError(string.Format("limit dic not contain {0}", tag));
                return false;
            }
        }

        /// <summary>
        /// Zeroes every counter, so each tag gets its full cap again.
        /// </summary>
        private void ResetTriggerCount()
        {
            foreach (KeyValuePair<string, SendTagDataLimit> data in m_TriggerCountLimit)
            {
                data.Value.m_TriggerCount = 0;
            }
        }
        /// <summary>
        /// 根据文档暂时不做过滤处理
        /// </summary>
        private bool FilterSameData(string tag, object pushData, int sdkVersion)
        {
            LinkedList<SdkVersionTagData> allListData;
            if (m_SdkVersionOfEvents.TryGetValue(sdkVersion, out allListData))
            {
                foreach (SdkVersionTagData tagData in allListData)
                {
                    if (tagData.tag == tag && pushData != null && tagData != null)
                    {
                        pushData.Equals(tagData.log);
                    }
                }
            }
            // Returns false in every case, so PushEvent never drops an event as a duplicate.
            return false;
        }

        /// <summary>
        /// Startup and custom events also carry event_time, which is shifted by timeDiff * 1000: a
        /// timeDiff of 5 adds 5 to timestamp and 5000 to event_time.
        /// </summary>
        private void ModifyTime(TagData tagData, long timeDiff)
        {
            switch (tagData.tag)
            {
                case Tag.STARTUP_TAG:
                    ModifyStartUpEventTime(tagData, timeDiff);
                    break;
                case Tag.CUSTOM_EVENT_TAG:
                    ModifyCustomEventTime(tagData, timeDiff);
                    break;
                default:
                    ModifyBaseEventTime(tagData, timeDiff);
                    break;
            }
        }

        private void ModifyBaseEventTime(TagData tagData, long timeDiff)
        {
            // Every tag other than startup and custom event must hold a BaseEvent; otherwise the
            // as cast gives null and the next line throws.
            BaseEvent tmpBaseEvent = tagData.log as BaseEvent;
            tmpBaseEvent.timestamp += timeDiff;
        }

        private void ModifyStartUpEventTime(TagData tagData, long timeDiff)
        {
            StartUpEvent tmpStartUpEvent = tagData.log as StartUpEvent;
            tmpStartUpEvent.timestamp += timeDiff;
            tmpStartUpEvent.event_time += timeDiff * 1000;
        }

        private void ModifyCustomEventTime(TagData tagData, long timeDiff)
        {
            CustomEvent tmpCustomEvent = tagData.log as CustomEvent;
            tmpCustomEvent.timestamp += timeDiff;
            tmpCustomEvent.event_time += timeDiff * 1000;
        }

        private void AddEventAtLast(SdkVersionTagData tagData, int sdkVersion)
        {
            LinkedList<SdkVersionTagData> getDatas;
            if (!m_SdkVersionOfEvents.TryGetValue(sdkVersion,out getDatas))
            {
                getDatas = new LinkedList<SdkVersionTagData>();
                m_SdkVersionOfEvents.Add(sdkVersion, getDatas);
            }

            getDatas.AddLast(tagData);
        }

        /// <summary>
        /// Groups items into one list per version, creating the list on first use, so items keep
        /// the order in which they are added.
        /// </summary>
        private void AddDataByVersion<T>(Dictionary<int,List<T>> needSendData, T tagData, int sdkVersion) where T : class
        {
            List<T> getDatas;
            if (needSendData.TryGetValue(sdkVersion, out getDatas))
            {
                getDatas.Add(tagData);
            }
            else
            {
                getDatas = new List<T>();
                getDatas.Add(tagData);
                needSendData.Add(sdkVersion, getDatas);
            }
        }
    }

    /// <summary>
    /// Record of one sent batch: its version, the id of its first event, and its events in id
    /// order.
    /// </summary>
    public class SendDataRemoveInfo
    {
        public int m_StartIndex;
        public List<SdkVersionTagData> m_PreSendData;
        public int m_SdkVersion;
        public SendDataRemoveInfo(int sdkVersion, int startIndex)
        {
            m_PreSendData = new List<SdkVersionTagData>();
            m_SdkVersion = sdkVersion;
            m_StartIndex = startIndex;
        }
    }

    /// <summary>
    /// m_TriggerCount starts at 0 and changes only in CheckTriggerCondition and ResetTriggerCount.
    /// </summary>
    public class SendTagDataLimit
    {
        public int m_TriggerCount;
        public int m_MaxTriggerCount;
        public SendTagDataLimit(int maxTriggerCount)
        {
            m_MaxTriggerCount = maxTriggerCount;
        }
    }
    /// <summary>
    /// 保存log数据
    /// </summary>
    public class CheckCodeTagData
    {
        /// <summary>
        /// Payload for one version's batch: a timestamp, the events, a nonce string and the SDK
        /// version.
        /// </summary>
        public long timestamp;
        public List<TagData> events;
        public string nonce;
        public int sdk_version;
        public CheckCodeTagData(long timeStamp, List<TagData> logData, string checkCode, int sdkVersion)
        {
            timestamp = timeStamp;
            events = logData;
            nonce = checkCode;
            sdk_version = sdkVersion;
        }
    }

    /// <summary>
    /// A queued event with its tag, SDK version and event object; this is also the shape SaveCache
    /// writes.
    /// </summary>
    public class SdkVersionTagData
    {
        public string tag;
        public int sdk_version;
        public object log;
        /// <summary>
        /// A per-version id from IncreaseProgressiveID; RemoveSendedData relies on the ids of one
        /// batch being consecutive.
        /// </summary>
        public int id;
        public SdkVersionTagData(string tag, object log, int sdkVersion,int id)
        {
            this.tag = tag;
            this.log = log;
            this.sdk_version = sdkVersion;
            this.id = id;
        }
    }
}
