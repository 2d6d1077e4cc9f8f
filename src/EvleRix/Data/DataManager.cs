/*
 * Defines the analytics event payloads and the EventManager that builds and sends them. Each
 * public EventManager method first validates its arguments with a matching Check method. It then
 * fills a new event object from the PermanentDataManager singleton, sets the event-specific
 * fields, and passes the event with an event-name string and the SDK version to
 * WebRequestManager.Insatnce.PushEvent. Login and SetLevel also write account and level values
 * back into PermanentDataManager, and OnResume reads those values to resend the device and login
 * events. A heartbeat event goes out from the update callback about every 30 seconds of
 * accumulated frame time, but only after the server-time callback has fired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvleRix;
using System.Collections.Concurrent;
using System.Text;

namespace EvleRix.Data
{
    /// <summary>
    /// Holds a version string given at construction and a fixed SDK version number; the string is
    /// checked only when it is read, not when it is stored.
    /// </summary>
    public class Version
    {
        private string version;
        /// <summary>
        /// Fixed at 3 for every instance; nothing in this class changes it.
        /// </summary>
        private int sdkVersion = 3;
        public Version(string versionNumber)
        {
            version = versionNumber;
        }

        /// <summary>
        /// Returns the constant 3 whatever string was passed to the constructor.
        /// </summary>
        public int GetCurrentSdkVersion()
        {
            return sdkVersion;
        }

        /// <summary>
        /// Validates on every read rather than in the constructor, so a Version built with null or
        /// a long string constructs without error and throws only here. For example, a 32-character
        /// string is returned, while a 33-character string throws.
        /// </summary>
        public string GetVersion()
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new Exception("unityVersion is null");
            }
            if (!string.IsNullOrEmpty(version) && version.Length > 32)
            {
                throw new Exception("unityVersion length out of 32");
            }
            return this.version;
        }
    }

    /// <summary>
    /// Fields shared by every event payload. Several subclass Equals overrides read them; for
    /// example, DeviceEvent and StartUpEvent compare channel and platform, and most others compare
    /// timestamp.
    /// </summary>
    public class BaseEvent
    {
        /// <summary>
        /// 当前系统时间(UTC),以秒级的Unix时间戳表示,支持修改时间事件。
        /// </summary>
        public Int64 timestamp;

        /// <summary>
        /// 设备的操作系统 ios, android，pc-web, gmae-web, windows, linux.
        /// </summary>
        public string platform;
        /// <summary>
        /// 应用渠道，Bundle name
        /// </summary>
        public string channel;
        /// <summary>
        /// 应用版本。
        /// </summary>
        public string version;
    }
    /// <summary>
    /// Payment payload built by EventManager.Charge; it inherits the account, device, server and
    /// five level fields from CommonEvent.
    /// </summary>
    public class ChargeEvent : CommonEvent
    {
        /// <summary>
        /// 平台内购订单号
        /// </summary>
        public string orderid;
        /// <summary>
        /// 产品ID
        /// </summary>
        public string iapid;
        /// <summary>
        /// 人民币单价
        /// </summary>
        public Double amount;
        /// <summary>
        /// 充值币种
        /// </summary>
        public string currency_type;
        /// <summary>
        /// 充值方式
        /// </summary>
        public string payment_type;

        /// <summary>
        /// Returns false for every argument, even the same instance, so no two ChargeEvent values
        /// compare equal. This replaces CommonEvent's field comparison for this type.
        /// </summary>
        public override bool Equals(object obj)
        {
            return false;
        }

        /// <summary>
        /// Concatenates order id, product id, amount and timestamp as text and hashes the result; a
        /// null string appends nothing. Because Equals is always false, the hash only affects
        /// bucket placement in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.orderid).Append(this.iapid).Append(this.amount).Append(this.timestamp);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Adds the account, device, server and five level fields. EventManager fills them through
    /// PermanentDataManager.SetEventCommonData, and HeartBeat sends this type directly.
    /// </summary>
    public class CommonEvent : BaseEvent
    {
        /// <summary>
        /// 账号ID
        /// </summary>
        public string account;
        /// <summary>
        /// 设备ID
        /// </summary>
        public string deviceid;
        /// <summary>
        /// 所属服区
        /// </summary>
        public string region;
        /// <summary>
        /// 所属游戏网服
        /// </summary>
        public string gameserver;
        /// <summary>
        /// 当前玩家等级
        /// </summary>
        public int level1;
        /// <summary>
        /// 当前玩家自定义等级2
        /// </summary>
        public int level2;
        /// <summary>
        /// 当前玩家自定义等级3
        /// </summary>
        public int level3;
        /// <summary>
        /// 当前玩家自定义等级4
        /// </summary>
        public int level4;
        /// <summary>
        /// 当前玩家自定义等级5
        /// </summary>
        public int level5;

        /// <summary>
        /// Two events are equal when account, timestamp and all five level values match; deviceid,
        /// region, gameserver and the BaseEvent strings are ignored. account must be non-null on
        /// this instance, or the Equals call on it throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            CommonEvent localCaptain = obj as CommonEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.account.Equals(localCaptain.account);
            bool c = this.timestamp.Equals(localCaptain.timestamp);
            bool d = this.level1.Equals(localCaptain.level1);
            bool e = this.level2.Equals(localCaptain.level2);
            bool f = this.level3.Equals(localCaptain.level3);
            bool g = this.level4.Equals(localCaptain.level4);
            bool h = this.level5.Equals(localCaptain.level5);
            if (b && c && d && e && f && g && h)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses account, level1 and timestamp, all of which Equals also compares, so equal events
        /// hash equal. The values are joined without a separator. For example, account "a3", level1
        /// 1 and timestamp 100 give "a31100", the same text as account "a", level1 31 and timestamp
        /// 100; such collisions only mean the two events share a bucket.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.account).Append(this.level1).Append(this.timestamp);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Custom event payload built by EventManager.Event. event_time is set from
    /// PermanentDataManager.GetMillisecond, while timestamp comes from the common data.
    /// </summary>
    public class CustomEvent : CommonEvent
    {
        /// <summary>
        /// 自定义事件ID
        /// </summary>
        public string eventid;

        /// <summary>
        /// 自定义事件数据
        /// </summary>
        public Dictionary<string, object> event_data;
        /// <summary>
        /// 事件上报时间
        /// </summary>
        public Int64 event_time;


        /// <summary>
        /// Compares only eventid, event_time and event_data, replacing CommonEvent's account and
        /// level comparison. Dictionary does not override Equals, so event_data matches only when
        /// both events hold the same dictionary instance; two separately built dictionaries with
        /// identical contents make the events unequal. eventid and event_data must be non-null on
        /// this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            CustomEvent localCaptain = obj as CustomEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.eventid.Equals(localCaptain.eventid);
            bool d = this.event_time.Equals(localCaptain.event_time);
            bool c = this.event_data.Equals(localCaptain.event_data);
            if (b && d && c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// StringBuilder.Append(object) calls ToString, which for a Dictionary yields its type name
        /// rather than its contents, so the hash varies only with eventid and event_time. This
        /// stays consistent with Equals, because reference-equal dictionaries produce the same
        /// text.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.eventid).Append(this.event_time).Append(this.event_data);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Device description payload built by EventManager.Device through
    /// PermanentDataManager.SetDeviceEvent. It extends BaseEvent directly, so it carries no account
    /// or level fields.
    /// </summary>
    public class DeviceEvent : BaseEvent
    {
        // COMMON FIELD

        /// <summary>
        /// 设备ID
        /// </summary>
        public string deviceid;
        /// <summary>
        /// 机型
        /// </summary>
        public string model;
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string os;
        /// <summary>
        /// 分辨率,举例:1334x750
        /// </summary>
        public string display;
        /// <summary>
        /// 内存,单位MB
        /// </summary>
        public string ram;
        /// <summary>
        /// Cpu架构
        /// </summary>
        public string cpu;
        /// <summary>
        /// 服务器地区
        /// </summary>
        public string region;

        /// <summary>
        /// Equal when timestamp, deviceid, channel and platform match; model, os, display, ram, cpu
        /// and region are ignored. deviceid, channel and platform must be non-null on this
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            DeviceEvent localCaptain = obj as DeviceEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool d = this.timestamp.Equals(localCaptain.timestamp);
            bool a = this.deviceid.Equals(localCaptain.deviceid);
            bool b = this.channel.Equals(localCaptain.channel);
            bool c = this.platform.Equals(localCaptain.platform);
            if (d && a && b && c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes deviceid followed by timestamp, a subset of the fields Equals compares, so equal
        /// events hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.deviceid).Append(this.timestamp);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Public entry point for sending events. Each constructed instance adds its own handlers to
    /// the WebRequestManager singleton's callbacks, and each instance keeps its own heartbeat
    /// timer.
    /// </summary>
    public class EventManager
    {
        /// <summary>
        /// Seconds accumulated since the last heartbeat; it starts at 0 and is reset to 0 after
        /// each heartbeat.
        /// </summary>
        private float m_HeartCurrentTime;
        /// <summary>
        /// Heartbeat period in seconds, compared against m_HeartCurrentTime in Update.
        /// </summary>
        private float m_HeartInterval = 30;
        /// <summary>
        /// Stays true until OnServerTimeUpdate runs. While it is true, Update sends no heartbeat,
        /// and OnResume does nothing after its PC-web check.
        /// </summary>
        private bool m_WaitServerTime = true;      

        /// <summary>
        /// Initializes the web request layer with the dev flag from PermanentDataManager, then
        /// subscribes OnResume, Update and OnServerTimeUpdate to its callbacks;
        /// PermanentDataManager.Instance must be usable when this runs.
        /// </summary>
        public EventManager()
        {
            WebRequestManager.Insatnce.Init(PermanentDataManager.Instance.IsDev);
            WebRequestManager.Insatnce.OnResume += OnResume;
            WebRequestManager.Insatnce.OnUpdate += Update;
            WebRequestManager.Insatnce.ServerTimeUpdate += OnServerTimeUpdate;
        }

        /// <summary>
        /// Forwards the flag to WebRequestManager; this class keeps no paused state of its own.
        /// </summary>
        public void Pause(bool pause)
        {
            WebRequestManager.Insatnce.Pause = pause;
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="orderId">平台内购订单号</param>
        /// <param name="itemID">产品ID(项目方的产品标识,如果是虚拟货币的话,该字段是指的虚拟货币的类型</param>
        /// <param name="price">人民币单价(单价如果是小数的话会丢失精度,请务必传入分)</param>
        /// <param name="currencyType">充值币种</param>
        /// <param name="paymentType">充值方式</param>
        public void Charge(string orderId, string itemID, double price, string currencyType, string paymentType)
        {
            // Validation runs first, so an invalid argument throws before any event is built or
            // sent.
            CheckChageParam(orderId, itemID, price, currencyType, paymentType);
            PermanentDataManager local1 = PermanentDataManager.Instance;
            ChargeEvent local2 = new ChargeEvent();
            // The pushed object is the one returned here, so the charge fields below are set on
            // that returned instance.
            local2 = local1.SetEventCommonData(local2);
            local2.amount = price;
            local2.currency_type = currencyType;
            local2.iapid = itemID;
            local2.orderid = orderId;
            local2.payment_type = paymentType;
            // "charge" is the event name sent alongside the payload and the SDK version from
            // PermanentDataManager; every public method follows this pattern with its own name.
            WebRequestManager.Insatnce.PushEvent("charge", local2, local1.GetSdkVersion());
        }

        /// <summary>
        /// 设置等级
        /// </summary>
        /// <param name="level">等级</param>
        /// <param name="levelType">等级类型, 例如level1,level2,level3,level4,level5</param>
        public void SetLevel(int level, string levelType)
        {
            // Only the init state and the 0 to 1000 range of level are checked; levelType is
            // passed on unchecked.
            CheckLevelParam(level, levelType);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            // The new level is stored before the event is built, so SetLevelEvent and any later
            // OnResume replay see the updated value.
            permanentData.SetLevel(level, levelType);
            LevelEvent levelEvent = new LevelEvent();
            // LevelEvent derives from BaseEvent rather than CommonEvent, so it is filled by
            // SetLevelEvent instead of SetEventCommonData.
            levelEvent = permanentData.SetLevelEvent(levelEvent);
            levelEvent.level = level;
            levelEvent.level_type = levelType;
            WebRequestManager.Insatnce.PushEvent("level", levelEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// 设备
        /// </summary>
        public void Device()
        {
            // Device has no Check method; the same init check that opens every Check method is
            // done inline here.
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            DeviceEvent deviceEvent = new DeviceEvent();
            // All device fields come from PermanentDataManager; the caller supplies nothing.
            deviceEvent = permanentData.SetDeviceEvent(deviceEvent);
            WebRequestManager.Insatnce.PushEvent("device", deviceEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// 转化
        /// </summary>
        /// <param name="conversionKey">转化</param>
        public void StartUp(string conversionKey)
        {
            CheckStartUpParam(conversionKey);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            StartUpEvent startUpEvent = new StartUpEvent();
            startUpEvent = permanentData.SetStartUpEvent(startUpEvent);
            // key is the caller's conversion key, which is checked only for null or empty.
            startUpEvent.key = conversionKey;
            WebRequestManager.Insatnce.PushEvent("startup", startUpEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// token
        /// </summary>
        /// <param name="itemAmount">数值</param>
        /// <param name="isIncrease">增减类型</param>
        /// <param name="itemName">自定义货币等项目方自定义货币名称(建议大写),长度不超过32
        /// </param>
        /// <param name="alterQuantity">数量</param>
        /// <param name="isFree">是否免费</param>
        public void Token(long itemAmount, bool isIncrease, string itemName, long alterQuantity, bool isFree)
        {
            // isIncrease and isFree are booleans and need no check; itemName must be 1 to 32
            // characters, and both counts must be non-negative.
            CheckTokenParam(itemAmount, itemName, alterQuantity);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            TokenEvent tokenEvent = new TokenEvent();
            tokenEvent = permanentData.SetEventCommonData(tokenEvent);
            // A fresh tokenid comes from GenerateTokenId on every call. key is always the literal
            // "token", and the caller's item name goes into alter_key.
            tokenEvent.tokenid = permanentData.GenerateTokenId();
            tokenEvent.key = "token";
            tokenEvent.quantity = itemAmount;
            // The booleans are encoded as text and as numbers: isIncrease true gives "increase"
            // and false gives "decrease", while isFree true gives 1 and false gives 0.
            tokenEvent.operate = isIncrease ? "increase" : "decrease";
            tokenEvent.alter_key = itemName;
            tokenEvent.alter_quantity = alterQuantity;
            tokenEvent.free = isFree ? 1 : 0;
            WebRequestManager.Insatnce.PushEvent("token", tokenEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// 账户登录
        /// </summary>
        /// <param name="accountId">账户ID</param>
        /// <param name="accountType">账户类型</param>
        /// <param name="serverName">游戏服务器</param>
        /// <param name="level">账户所处等级,level1</param>
        /// <param name="customizeLevel1">account level2</param>
        /// <param name="customizeLevel2">account level3</param>
        /// <param name="customizeLevel3">account level4</param>
        /// <param name="customizeLevel4">account level5</param>
        public void Login(string accountId, string accountType, string serverName,
            int level, int customizeLevel1, int customizeLevel2,
            int customizeLevel3, int customizeLevel4)
        {
            // All arguments are validated before anything is stored, so a rejected login leaves
            // the saved account data unchanged.
            CheckLoginParam(accountId, accountType, serverName, level,
                customizeLevel1, customizeLevel2, customizeLevel3, customizeLevel4);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            // The account, levels, server and account type are stored for later events, and
            // OnResume reads them back to resend this login. The four customize levels map to
            // level2 through level5 in order.
            permanentData.SetAccountID(accountId);
            permanentData.SetLevel(level, "level1");
            permanentData.SetLevel(customizeLevel1, "level2");
            permanentData.SetLevel(customizeLevel2, "level3");
            permanentData.SetLevel(customizeLevel3, "level4");
            permanentData.SetLevel(customizeLevel4, "level5");
            permanentData.SetGameServer(serverName);
            permanentData.SetAccountType(accountType);
            LoginEvent loginEvent = new LoginEvent();
            // Common data is applied after SetAccountID and the SetLevel calls, so it can draw on
            // the values just stored. account and account_type are then set explicitly from the
            // arguments.
            loginEvent = permanentData.SetEventCommonData(loginEvent);
            loginEvent.account = accountId;
            loginEvent.account_type = accountType;
            WebRequestManager.Insatnce.PushEvent("login", loginEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// 自定义事件
        /// </summary>
        /// <param name="eventId">事件 ID</param>
        /// <param name="eventAssist">事件内容</param>
        public void Event(string eventId, Dictionary<string, object> eventAssist)
        {
            // eventId must be 1 to 32 characters; the dictionary is passed to
            // PitayaDataUtils.CheckDicValueIsNumOrStr with the number 50.
            CheckCustomEventParam(eventId, eventAssist);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            CustomEvent customEvent = new CustomEvent();
            customEvent = permanentData.SetEventCommonData(customEvent);
            customEvent.eventid = eventId;
            // The caller's dictionary reference is stored as is, so CustomEvent.Equals later
            // compares this exact instance.
            customEvent.event_data = eventAssist;
            // event_time is filled here from GetMillisecond, separately from the timestamp set by
            // the common data.
            customEvent.event_time = permanentData.GetMillisecond();
            WebRequestManager.Insatnce.PushEvent("event", customEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// Market
        /// </summary>
        /// <param name="marketId">商店ID</param>
        /// <param name="quantity">商店物品数量</param>
        /// <param name="isIncrease">增减类型  是否增加</param>
        /// <param name="productKey">产品ID,不可以和商店ID相同 Length不能超过32字符(若有虚拟币,可复用token)</param>
        /// <param name="productCount">产品数量</param>
        /// <param name="isFree">是否免费</param>
        public void Market(string marketId, long quantity, bool isIncrease, string productKey, long productCount, bool isFree)
        {
            // marketId and productKey must each be 1 to 32 characters and must differ; quantity
            // and productCount must be non-negative.
            CheckMarketEventParam(marketId, quantity, productKey, productCount);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            MarketEvent marketEvent = new MarketEvent();
            marketEvent.marketid = marketId;
            marketEvent.quantity = quantity;
            marketEvent.operate = isIncrease ? "increase" : "decrease";
            marketEvent.alter_key = productKey;
            marketEvent.alter_quantity = productCount;
            marketEvent.free = isFree ? 1 : 0;
            // Unlike Charge, the market fields are set before the common data call, and the
            // returned object replaces marketEvent before it is pushed.
            marketEvent = permanentData.SetEventCommonData(marketEvent);
            WebRequestManager.Insatnce.PushEvent("market", marketEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// Mission Overview
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="taskProcess">任务进度,begin(开始)、success(成功)、fail(失败)</param>
        /// <param name="reason">任务原因,不可为null</param>
        public void Mission(string taskId, string taskProcess, string reason)
        {
            // taskProcess must be exactly "begin", "success" or "fail", case-sensitive, and reason
            // may be empty but not null.
            CheckTaskOverviewParam(taskId, taskProcess, reason);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            MissionEvent missionEvent = new MissionEvent();
            missionEvent.missionid = taskId;
            missionEvent.reason = reason;
            missionEvent.operate = taskProcess;
            // A sequence number is taken from PermanentDataManager for every mission event,
            // whatever taskProcess is.
            missionEvent.sequence = permanentData.GetSequenceID();
            missionEvent = permanentData.SetEventCommonData(missionEvent);
            WebRequestManager.Insatnce.PushEvent("mission", missionEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// Mission Detail
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="taskAssist">任务中其他参数(key-value形式)</param>
        public void MissionProcess(string taskId, Dictionary<string, object> taskAssist)
        {
            // The dictionary goes through the same PitayaDataUtils check with 50 that custom
            // events use.
            CheckMissionProcessParam(taskId, taskAssist);
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            MissionProcessEvent missionProcessEvent = new MissionProcessEvent();
            missionProcessEvent.missionid = taskId;
            // Stored by reference, so MissionProcessEvent.Equals compares this exact dictionary
            // instance.
            missionProcessEvent.mission_data = taskAssist;
            missionProcessEvent = permanentData.SetEventCommonData(missionProcessEvent);
            // Sent under the name "process", not "mission".
            WebRequestManager.Insatnce.PushEvent("process", missionProcessEvent, permanentData.GetSdkVersion());
        }

        /// <summary>
        /// 心跳
        /// </summary>
        private void HeartBeat()
        {
            // Sends a CommonEvent carrying only common data under the name "tick". There is no
            // init check here; it is called from Update and OnResume.
            PermanentDataManager permanentData = PermanentDataManager.Instance;
            CommonEvent commonEvent = new CommonEvent();
            commonEvent = permanentData.SetEventCommonData(commonEvent);
            WebRequestManager.Insatnce.PushEvent("tick", commonEvent, permanentData.GetSdkVersion());
        }
        /// <summary>
        /// Every Check method follows the same order: the PermanentDataManager init flag first,
        /// then the arguments, and the first failure throws a plain Exception. Here a zero price is
        /// accepted, and currencyType and paymentType are not checked.
        /// </summary>
        private void CheckChageParam(string orderId, string itemID,
                double price, string currencyType, string paymentType)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (string.IsNullOrEmpty(orderId))
            {
                throw new Exception("orderId is null");
            }
            if (string.IsNullOrEmpty(itemID))
            {
                throw new Exception("itemID is null");
            }
            if (price < 0)
            {
                throw new Exception("quantity Not less than 0");
            }
        }
        private void CheckLevelParam(int level, string levelType)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            // Both ends are inclusive: 0 and 1000 pass, while -1 and 1001 throw.
            if (level < 0 || level > 1000)
            {
                throw new Exception("level out of range(0-1000)");
            }
        }
        private void CheckStartUpParam(string conversionKey)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (string.IsNullOrEmpty(conversionKey))
            {
                throw new Exception("conversionKey is null");
            }
        }
        private void CheckTokenParam(long itemAmount,
                 string itemName, long alterQuantity)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (alterQuantity < 0)
            {
                throw new Exception("quantity Not less than 0");
            }
            if (itemAmount < 0)
            {
                throw new Exception("itemAmount Not less than 0");
            }
            // Null, empty or longer than 32 characters throws; exactly 32 passes.
            if (string.IsNullOrEmpty(itemName) || itemName.Length > 32)
            {
                throw new Exception("productKey length out of 32, or productKey is null");
            }
        }
        private void CheckCustomEventParam(string eventId, Dictionary<string, object> eventAssist)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (string.IsNullOrEmpty(eventId) || eventId.Length > 32)
            {
                throw new Exception("eventId length out of 32, or eventId is null");
            }
            // The helper receives 50 as its second argument; what it enforces is defined in
            // PitayaDataUtils.
            PitayaDataUtils.CheckDicValueIsNumOrStr(eventAssist, 50);
        }
        private void CheckMarketEventParam(string marketId, long quantity, string productKey, long productCount)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (string.IsNullOrEmpty(marketId) || marketId.Length > 32)
            {
                throw new Exception("marketId length out of 32, or marketId is null");
            }
            if (quantity < 0)
            {
                throw new Exception("quantity Not less than 0");
            }
            if (string.IsNullOrEmpty(productKey) || productKey.Length > 32)
            {
                throw new Exception("productKey length out of 32, or productKey is null");
            }
            if (productCount < 0)
            {
                throw new Exception("productCount Not less than 0");
            }
            // String equality here is ordinal and case-sensitive, so "Shop" and "shop" count as
            // different ids.
            if (productKey == marketId)
            {
                throw new Exception("productKey can not equal marketId");
            }
        }
        private void CheckLoginParam(string accountId, string accountType, string serverName,
                 int level, int customizeLevel1, int customizeLevel2,
                int customizeLevel3, int customizeLevel4)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            // accountId must be 1 to 64 characters.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new Exception("accountId is null ");
            }
            if (!string.IsNullOrEmpty(accountId) && accountId.Length > 64)
            {
                throw new Exception("accountId length out of 64");
            }
            // Each of the five levels must lie in 0 to 1000 inclusive, the same range
            // CheckLevelParam applies.
            if (level < 0 || level > 1000)
            {
                throw new Exception("level out of range(0-1000)");
            }
            if (customizeLevel1 < 0 || customizeLevel1 > 1000)
            {
                throw new Exception("customizeLevel1 out of range(0-1000)");
            }
            if (customizeLevel2 < 0 || customizeLevel2 > 1000)
            {
                throw new Exception("customizeLevel2 out of range(0-1000)");
            }
            if (customizeLevel3 < 0 || customizeLevel3 > 1000)
            {
                throw new Exception("customizeLevel3 out of range(0-1000)");
            }
            if (customizeLevel4 < 0 || customizeLevel4 > 1000)
            {
                throw new Exception("customizeLevel4 out of range(0-1000)");
            }
            if (string.IsNullOrEmpty(accountType))
            {
                throw new Exception("accountType is null");
            }
            // serverName must be 1 to 16 characters, while accountType only needs to be non-empty.
            if (string.IsNullOrEmpty(serverName))
            {
                throw new Exception("serverName is null");
            }
            if (!string.IsNullOrEmpty(serverName) && serverName.Length > 16)
            {
                throw new Exception("account length out of 16");
            }
        }
        private void CheckMissionProcessParam(string taskId, Dictionary<string, object> taskAssist)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            // Only an upper bound of 32 characters is applied to taskId here.
            if (taskId.Length > 32)
            {
                throw new Exception("taskId length out of 32");
            }
            PitayaDataUtils.CheckDicValueIsNumOrStr(taskAssist, 50);
        }
        private void CheckTaskOverviewParam(string taskId, string taskProcess, string reason)
        {
            if (PermanentDataManager.Instance.IsInited == false)
            {
                throw new Exception("please call init method at first");
            }
            if (string.IsNullOrEmpty(taskId) || taskId.Length > 32)
            {
                throw new Exception("taskId length out of 32, or taskId is null");
            }
            // The length check runs before the null check, so it guards against null itself. For
            // example, a 16-character reason passes and a 17-character reason throws.
            if (reason != null && reason.Length > 16)
            {
                throw new Exception("reason length out of 32");
            }
            if (reason == null)
            {
                throw new Exception("reason can not be null, can be empty");
            }
            if (taskProcess != "begin" && taskProcess != "success" && taskProcess != "fail")
            {
                throw new Exception("taskProcess must is begin or success or fail");
            }
        }
        /// <summary>
        /// Invoked through WebRequestManager.OnUpdate, with Time.deltaTime giving the seconds since
        /// the previous frame. At a steady 0.02 s per frame, the count climbs from 0 toward 30, and
        /// the first call that sees 30 or more sends the heartbeat and resets the count, so a beat
        /// goes out roughly every 30 seconds plus one frame. Nothing accumulates while
        /// m_WaitServerTime is true.
        /// </summary>
        private void Update()
        {
            if (m_WaitServerTime == false)
            {
                if (m_HeartCurrentTime < m_HeartInterval)
                {
                    m_HeartCurrentTime += UnityEngine.Time.deltaTime;
                }
                else
                {
                    HeartBeat();
                    // Reset to 0 rather than reduced by the interval, so any overshoot past 30 is
                    // dropped.
                    m_HeartCurrentTime = 0;
                }
            }
        }
        /// <summary>
        /// Invoked through WebRequestManager.OnResume. On PC-web it returns at once. Otherwise,
        /// once server time has arrived, a known account gets Device and Login resent from stored
        /// values, and a heartbeat is sent whether or not an account is known.
        /// </summary>
        private void OnResume()
        {
            PermanentDataManager dataManager = PermanentDataManager.Instance;
            // The stored platform string is compared with the enum member's name as returned by
            // ToString.
            if (dataManager.GetPlatform() == Account.PlatformType.PCWeb.ToString())
                return;

            if (m_WaitServerTime == false)
            {
                if (string.IsNullOrEmpty(dataManager.GetAccountID()) == false)
                {
                    this.Device();
                    // Replays the login with values read back from PermanentDataManager. It
                    // therefore runs through CheckLoginParam again and stores the same values
                    // again, so a stored value outside the Login limits throws here.
                    this.Login(dataManager.GetAccountID(), dataManager.GetAcctounType(),
                        dataManager.GetServerName(), dataManager.GetLevel("level1"),
                        dataManager.GetLevel("level2"), dataManager.GetLevel("level3"),
                        dataManager.GetLevel("level4"), dataManager.GetLevel("level5"));
                }
                // This heartbeat does not reset m_HeartCurrentTime, so the Update timer keeps its
                // count.
                HeartBeat();
            }
        }
        /// <summary>
        /// Only ever sets the flag to false; nothing in this class sets it back to true.
        /// </summary>
        private void OnServerTimeUpdate()
        {
            m_WaitServerTime = false;
        }
    }    
    /// <summary>
    /// Level change payload built by SetLevel. It extends BaseEvent and declares its own account,
    /// device, region and server fields instead of inheriting CommonEvent's five level fields.
    /// </summary>
    public class LevelEvent : BaseEvent
    {
        //COMMON FIELD

        /// <summary>
        /// 账号ID
        /// </summary>
        public string account;
        /// <summary>
        /// 设备ID
        /// </summary>
        public string deviceid;
        /// <summary>
        /// 所属服区
        /// </summary>
        public string region;
        /// <summary>
        /// 所属游戏网服
        /// </summary>
        public string gameserver;
        /// <summary>
        /// 等级
        /// </summary>
        public int level;
        /// <summary>
        /// 等级类型
        /// </summary>
        public string level_type;

        /// <summary>
        /// Equal when account, timestamp, level, level_type and gameserver match; account,
        /// level_type and gameserver must be non-null on this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            LevelEvent localCaptain = obj as LevelEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.account.Equals(localCaptain.account);
            bool c = this.timestamp.Equals(localCaptain.timestamp);
            bool d = this.level.Equals(localCaptain.level);
            bool e = this.level_type.Equals(localCaptain.level_type);
            bool f = this.gameserver.Equals(localCaptain.gameserver);
            if (b && c && d && e && f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes account, level, timestamp and level_type, all of which Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.account).Append(this.level).Append(this.timestamp).Append(this.level_type);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Login payload built by EventManager.Login; it adds account_type to the CommonEvent fields.
    /// </summary>
    public class LoginEvent : CommonEvent
    {
        /// <summary>
        /// ACCOUNT TYPE:Login账号类型。
        /// </summary>
        public string account_type;

        /// <summary>
        /// Compares account, account_type, gameserver, timestamp and level1; levels 2 to 5 are
        /// ignored, unlike CommonEvent.Equals, which compares all five.
        /// </summary>
        public override bool Equals(object obj)
        {
            LoginEvent localCaptain = obj as LoginEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.account.Equals(localCaptain.account);
            bool c = this.account_type.Equals(localCaptain.account_type);
            bool d = this.gameserver.Equals(localCaptain.gameserver);
            bool e = this.timestamp.Equals(localCaptain.timestamp);
            if (b && c && d && e && this.level1 == localCaptain.level1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses four of the fields Equals compares and leaves out level1, which still keeps equal
        /// events hashing equal.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.account).Append(this.account_type).Append(this.gameserver).Append(this.timestamp);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Market payload built by EventManager.Market; operate and free carry the same text and 1/0
    /// encodings as TokenEvent.
    /// </summary>
    public class MarketEvent : CommonEvent
    {
        /// <summary>
        /// 商店ID
        /// </summary>
        public string marketid;
        /// <summary>
        /// 商店物品数量
        /// </summary>
        public long quantity;
        /// <summary>
        /// 购买的道具增减类型,increase还是decrease 2类
        /// </summary>
        public string operate;
        /// <summary>
        /// 产品ID,不可以和商店ID相同 Length不能超过32字符(若有虚拟币,可复用token)
        /// </summary>
        public string alter_key;
        /// <summary>
        /// 产品数量 
        /// </summary>
        public long alter_quantity;
        /// <summary>
        /// 是否免费(1免费,0收费)
        /// </summary>
        public int free;

        /// <summary>
        /// Compares marketid, alter_key, quantity, alter_quantity and free; operate, timestamp and
        /// the CommonEvent fields are ignored, so the same amounts sent at different times compare
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MarketEvent localCaptain = obj as MarketEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool d = this.marketid.Equals(localCaptain.marketid);
            bool e = this.alter_key.Equals(localCaptain.alter_key);
            bool c = this.quantity.Equals(localCaptain.quantity);
            bool f = this.alter_quantity.Equals(localCaptain.alter_quantity);
            bool g = this.free.Equals(localCaptain.free);
            if (d && e && c && f && g)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes the same five fields that Equals compares, in a different order.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.marketid).Append(this.alter_key).
                Append(this.alter_quantity).Append(this.quantity).Append(this.free);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Mission payload built by EventManager.Mission; sequence comes from
    /// PermanentDataManager.GetSequenceID.
    /// </summary>
    public class MissionEvent : CommonEvent
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string missionid;
        /// <summary>
        /// 任务进度,begin（开始）、success(成功）、fail（失败）
        /// </summary>
        public string operate;
        /// <summary>
        /// 任务原因
        /// </summary>
        public string reason;
        /// <summary>
        /// 任务步骤(开始或者完成任务的需要携带任务的唯一 ID
        ///  如果开始任务携带本数值，完成任务需要包含对应任何的唯一 ID。
        /// </summary>
        public int sequence;

        /// <summary>
        /// Equal when missionid, operate and reason match; sequence, timestamp and the CommonEvent
        /// fields are ignored. All three strings must be non-null on this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            MissionEvent localCaptain = obj as MissionEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.missionid.Equals(localCaptain.missionid);
            bool c = this.operate.Equals(localCaptain.operate);
            bool d = this.reason.Equals(localCaptain.reason);
            if (b && c && d)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes exactly the three fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.missionid).Append(this.operate).Append(this.reason);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Mission detail payload built by EventManager.MissionProcess and sent under the name
    /// "process".
    /// </summary>
    public class MissionProcessEvent : CommonEvent
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string missionid;
        /// <summary>
        /// 任务中其他参数(key-value形式)
        /// </summary>
        public Dictionary<string, object> mission_data;

        /// <summary>
        /// mission_data is compared by Dictionary's inherited reference equality, so only events
        /// sharing the same dictionary instance can be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MissionProcessEvent localCaptain = obj as MissionProcessEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool b = this.missionid.Equals(localCaptain.missionid);
            bool c = this.mission_data.Equals(localCaptain.mission_data);
            if (b && c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appending a Dictionary adds its type name, not its contents, so the hash varies only
        /// with missionid.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.missionid).Append(this.mission_data);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Startup payload built by EventManager.StartUp. It extends BaseEvent and is filled by
    /// PermanentDataManager.SetStartUpEvent.
    /// </summary>
    public class StartUpEvent : BaseEvent
    {
        /// <summary>
        /// 用于唯一标识本次转化的字符串(其他字段中与其相同的会被过滤)
        /// </summary>
        public string key;
        /// <summary>
        /// 设备ID
        /// </summary>
        public string deviceid;
        /// <summary>
        /// 所属服区
        /// </summary>
        public string region;
        /// <summary>
        /// 序列号
        /// </summary>
        public int sequence;
        /// <summary>
        /// 	机型
        /// </summary>
        public string model;
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string os;
        /// <summary>
        /// 事件上报时间
        /// </summary>
        public Int64 event_time;

        /// <summary>
        /// Equal when key, timestamp, deviceid, channel and platform match; sequence, model, os,
        /// region and event_time are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            StartUpEvent localCaptain = obj as StartUpEvent;
            if (localCaptain == null)
            {
                return false;
            }
            bool e = this.key.Equals(localCaptain.key);
            bool d = this.timestamp.Equals(localCaptain.timestamp);
            bool a = this.deviceid.Equals(localCaptain.deviceid);
            bool b = this.channel.Equals(localCaptain.channel);
            bool c = this.platform.Equals(localCaptain.platform);
            if (e && d && a && b && c)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes key, timestamp and deviceid, all of which Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.key).Append(this.timestamp).Append(this.deviceid);
            return sb.ToString().GetHashCode();
        }
    }
    /// <summary>
    /// Token payload built by EventManager.Token. There key is always "token", and the caller's
    /// item name is carried in alter_key.
    /// </summary>
    public class TokenEvent : CommonEvent
    {
        /// <summary>
        /// 唯一登陆号(卸载后重装/清除数据后会改变)
        /// </summary>
        public string tokenid;
        /// <summary>
        ///自定义货币等项目方自定义货币名称 (建议大写),长度小于32 .上限64 .须以英文字母开头,可包含英文,数字,下划线,None和TOKEN是特殊值不可用.
        /// </summary>
        public string key;

        /// <summary>
        /// 货币数量
        /// </summary>
        public long quantity;

        /// <summary>
        /// token增减类型,increase还是decrease 2类
        /// </summary>
        public string operate;
        /// <summary>
        /// 	海贝，钻石，金币，能量，兵营，科技，建筑,商品ID(建议大写),支持指定商品ID.上限64 .须以英文字母开头,可包含英文,数字,下划线
        /// </summary>
        public string alter_key;

        /// <summary>
        /// 	数量
        /// </summary>
        public long alter_quantity;
        /// <summary>
        /// 	是否免费(1免费,0收费)
        /// </summary>
        public int free;

        /// <summary>
        /// Returns false for every argument, as ChargeEvent does, so no two TokenEvent values
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return false;
        }

        /// <summary>
        /// Hashes key, quantity and timestamp. Because EventManager.Token always sets key to
        /// "token", the hash in practice varies with quantity and timestamp.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.key).Append(this.quantity).Append(this.timestamp);
            return sb.ToString().GetHashCode();
        }
    }
}
