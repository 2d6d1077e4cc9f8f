/*
 * Holds one shared set of analytics details for the process: Init checks the setup strings and
 * builds the account, device and version holders, and every other method reads or changes those
 * holders. The event fillers copy the stored values and fresh clock readings onto a caller's event
 * object and return that same object. Time is kept as Unix seconds in UTC, with an optional offset
 * to server time set by SetTimeStamp. One counter is shared by GetSequenceID and SetStartUpEvent.
 * Init must run before any method that touches the account, device or version holders, because
 * they stay null until then.
 */
using System;

namespace EvleRix.Data
{
    public class PermanentDataManager
    {
        /// <summary>
        /// Keys accepted by SetLevel and GetLevel: c_Level1 selects the account's main level and
        /// c_Level2 to c_Level5 select custom levels 1 to 4 in order.
        /// </summary>
        public const string c_Level1 = "level1";
        public const string c_Level2 = "level2";
        public const string c_Level3 = "level3";
        public const string c_Level4 = "level4";
        public const string c_Level5 = "level5";
        private Account m_AccountInfo;
        private Device m_DeviceInfo;
        private Version m_Version;
        private string m_AppKey;
        private string m_AppSecret;
        /// <summary>
        /// Server seconds minus local seconds, as set by SetTimeStamp; it stays zero until that
        /// call, so GetCurrentTime equals GetLocalTime until then.
        /// </summary>
        private long m_TimeStampDiff;
        /// <summary>
        /// Starts at zero by field default and only ever counts up, through GetSequenceID and
        /// SetStartUpEvent.
        /// </summary>
        private int m_SumID;
        private bool m_IsInited = false;
        public bool IsInited { get { return m_IsInited; } }
        /// <summary>
        /// Reports true until Init stores the caller's flag.
        /// </summary>
        private bool m_IsDev = true;
        public bool IsDev { get { return m_IsDev; } }

        public PermanentDataManager()
        {
        }
        /// <summary>
        /// Init the specified appKey, appSecret, channel, platform and isDev.
        /// </summary>
        /// <param name="appKey">appKey.</param>
        /// <param name="appSecret">appSecret.</param>
        /// <param name="channel">Channel.</param>
        /// <param name="platform">Platform.</param>
        /// <param name="isDev">If set to <c>true</c> is dev.</param>
        public void Init(string appKey, string appSecret, string channel, string platform, bool isDev)
        {
            // Each check throws before any field is written, so a rejected call leaves an earlier
            // successful setup intact.
            if (string.IsNullOrEmpty(appKey))
            {
                throw new System.Exception("appid is null");
            }
            if (string.IsNullOrEmpty(appSecret))
            {
                throw new System.Exception("appSecret is null");
            }
            if (string.IsNullOrEmpty(channel))
            {
                throw new System.Exception("channel is null");
            }
            // A channel of up to 16 characters passes, and 17 or more is rejected; the same limit
            // applies to platform below.
            if (!string.IsNullOrEmpty(channel) && channel.Length > 16)
            {
                throw new System.Exception("channel length must less than 16 ");
            }
            if (string.IsNullOrEmpty(platform))
            {
                throw new System.Exception("platform is null");
            }
            if (string.IsNullOrEmpty(platform) || platform.Length > 16)
            {
                throw new System.Exception("channel length must less than 16 or channel is null");
            }
            // The flag is set before the holders are built, so IsInited is already true if one of
            // the PitayaDataUtils calls below throws.
            m_IsInited = true;
            m_IsDev = isDev;
            m_Version = new Version(PitayaDataUtils.GetVersion());
            m_AccountInfo = new Account(channel, platform);
            //id，模型，os,分辨率，RAM,Cpu,地区
            m_DeviceInfo = new Device(PitayaDataUtils.GetDeviceID(), PitayaDataUtils.GetDeviceModel(), PitayaDataUtils.GetOpreatingSystem(),
                                      PitayaDataUtils.GetResolution(), PitayaDataUtils.GetMemorySize(), PitayaDataUtils.GetCpuName(), PitayaDataUtils.GetCountryCode());
            // The key and secret are stored only after all checks pass; calling SetAppInfo
            // directly later replaces them with no checks.
            SetAppInfo(appKey, appSecret);
        }

        /// <summary>
        /// 设置应用的相关信息
        /// </summary>
        /// <param name="appID">App I.</param>
        /// <param name="appSecret">App secret.</param>
        public void SetAppInfo(string appID, string appSecret)
        {
            this.m_AppKey = appID;
            this.m_AppSecret = appSecret;
        }

        /// <summary>
        /// 设置应用的时间戳
        /// </summary>
        /// <param name="timeStamp">Time stamp.</param>
        public void SetTimeStamp(long timeStamp)
        {
            // Seconds since the Unix epoch in UTC, measured now, as a double with a fractional
            // part.
            TimeSpan cha = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Convert.ToInt64 rounds the double to the nearest whole number, with .5 going to the
            // even neighbour. For example, a server time of 1000 against a local time of 990.4
            // gives 9.6, which is stored as 10.
            this.m_TimeStampDiff = Convert.ToInt64(timeStamp - cha.TotalSeconds);
        }

        /// <summary>
        /// 获取应用当前时间差
        /// </summary>
        /// <returns>The server time diff.</returns>
        public long GetServerTimeDiff()
        {
            return m_TimeStampDiff;
        }

        /// <summary>
        /// 获取当前应用的UTC秒数时间
        /// </summary>
        /// <returns>The local time.</returns>
        public long GetLocalTime()
        {
            // The seconds are rounded to the nearest whole number rather than cut off, so the
            // value can run up to half a second ahead of the true time.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        /// <summary>
        /// 获取基于服务器时间的当前时间
        /// </summary>
        /// <returns>The current time.</returns>
        public long GetCurrentTime()
        {
            // Adds the stored offset before rounding. With a local time of 990.2 and an offset of
            // 10, this returns 1000.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds + m_TimeStampDiff);
        }

        /// <summary>
        /// 获取当前应用的UTC毫秒数时间
        /// </summary>
        /// <returns>The millisecond.</returns>
        public long GetMillisecond()
        {
            // One tick is 100 ns, so 10000 ticks make a millisecond; integer division drops the
            // part of a millisecond that remains.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).Ticks / 10000);
        }

        /// <summary>
        /// 获取App key.
        /// </summary>
        /// <returns>The app key.</returns>
        public string GetAppKey()
        {
            return this.m_AppKey;
        }

        /// <summary>
        /// 获取App Secret.
        /// </summary>
        /// <returns>The app secret.</returns>
        public string GetAppSecret()
        {
            return this.m_AppSecret;
        }

        /// <summary>
        /// 获取唯一ID
        /// </summary>
        /// <returns>The sequence I.</returns>
        public int GetSequenceID()
        {
            // Post-increment returns the current value, then advances it: the first call returns 0
            // and the next returns 1. SetStartUpEvent draws from the same counter.
            return m_SumID++;
        }

        /// <summary>
        /// 方法说明： 系统自动生成token，每次url请求的token都不一样
        /// 由当前UTC时间（秒）+accountId+GUID中截取的10位字符生成当前访问的token值，最长64位
        /// </summary>
        /// <returns>The token identifier.</returns>
        public string GenerateTokenId()
        {
            Guid guid = Guid.NewGuid();
            string accc = guid.ToString();
            // Guid.ToString() gives the 36-character hyphenated form, so this takes the 10
            // characters from index 25 to 34. Those are all hex digits inside the last group,
            // which leaves out that group's first and last digits.
            string inrr = accc.Substring(accc.Length - 11, 10);
            // The result has the form seconds_account_hex. With a 10-digit time and a 5-character
            // account ID, it is 10+1+5+1+10 = 27 characters. A null account ID formats as empty,
            // which gives "seconds__hex".
            string result = string.Format("{0}_{1}_{2}", GetLocalTime(), GetAccountID(), inrr);
            // Only account IDs longer than about 42 characters push the token past 64; the cut
            // then removes the GUID part first.
            if (result.Length > 64)
            {
                result = result.Substring(0, 64);
            }
            return result;
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <returns>The device event.</returns>
        /// <param name="deviceEvent">Device event.</param>
        public DeviceEvent SetDeviceEvent(DeviceEvent deviceEvent)
        {
            // Fills the event in place and returns the same instance. Every value is read from the
            // holders, which Init creates, so this needs Init first.
            deviceEvent.deviceid = m_DeviceInfo.GetDeviceID();
            deviceEvent.model = m_DeviceInfo.GetDeviceModel();
            deviceEvent.os = m_DeviceInfo.GetOperatingSystem();
            deviceEvent.display = m_DeviceInfo.GetResolusion();
            deviceEvent.ram = m_DeviceInfo.GetMemorySize();
            deviceEvent.cpu = m_DeviceInfo.GetCpu();
            deviceEvent.timestamp = GetLocalTime();
            deviceEvent.region = m_DeviceInfo.GetRegion();

            // Channel and platform come from the account, so later calls to SetChannel or
            // SetPlatform show up here. Those setters pass values through without the length
            // checks that Init applies.
            deviceEvent.channel = m_AccountInfo.GetChannel();
            deviceEvent.platform = m_AccountInfo.GetPlatform();
            deviceEvent.version = this.GetVersion();

            return deviceEvent;
        }

        /// <summary>
        /// The start up event.
        /// </summary>
        /// <returns>The start up event.</returns>
        /// <param name="startUpEvent">Start up event.</param>
        public StartUpEvent SetStartUpEvent(StartUpEvent startUpEvent)
        {
            startUpEvent.timestamp = GetLocalTime();
            startUpEvent.deviceid = GetDeviceId();
            startUpEvent.platform = GetPlatform();
            startUpEvent.channel = GetChannel();
            startUpEvent.region = GetRegion();
            startUpEvent.version = GetVersion();
            startUpEvent.model = m_DeviceInfo.GetDeviceModel();
            startUpEvent.os = m_DeviceInfo.GetOperatingSystem();
            // event_time is in milliseconds, while timestamp above is in whole seconds.
            startUpEvent.event_time = GetMillisecond();
            // Takes the shared counter value and then advances it, the same way GetSequenceID
            // does. Startup events and other callers therefore share one numbering with no gaps or
            // repeats between them.
            startUpEvent.sequence = this.m_SumID;
            m_SumID++;
            return startUpEvent;
        }

        /// <summary>
        /// 玩家玩到的等级
        /// </summary>
        /// <returns>The level event.</returns>
        /// <param name="levelEvent">Level event.</param>
        public LevelEvent SetLevelEvent(LevelEvent levelEvent)
        {
            // Level events carry only the main level; SetEventCommonData also adds the four custom
            // levels.
            levelEvent.account = m_AccountInfo.GetAccountId();
            levelEvent.channel = m_AccountInfo.GetChannel();
            levelEvent.gameserver = m_AccountInfo.GetGameServer();
            levelEvent.platform = m_AccountInfo.GetPlatform();
            levelEvent.region = m_DeviceInfo.GetRegion();
            levelEvent.deviceid = m_DeviceInfo.GetDeviceID();
            // All the event fillers stamp local time, not GetCurrentTime, so the server offset
            // never reaches these timestamps.
            levelEvent.timestamp = GetLocalTime();
            levelEvent.version = GetVersion();
            levelEvent.level = m_AccountInfo.GetLevel();
            return levelEvent;
        }

        /// <summary>
        /// 设置所有通用事件的参数
        /// </summary>
        /// <returns>The event common data.</returns>
        /// <param name="commonEvent">Common event.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T SetEventCommonData<T>(T commonEvent) where T : CommonEvent
        {
            // The generic constraint lets any CommonEvent subtype come back with its own type
            // after its shared fields are filled.
            commonEvent.account = m_AccountInfo.GetAccountId();
            commonEvent.channel = m_AccountInfo.GetChannel();
            commonEvent.gameserver = m_AccountInfo.GetGameServer();
            // level1 to level5 follow the same order as the c_Level constants used by SetLevel.
            commonEvent.level1 = m_AccountInfo.GetLevel();
            commonEvent.level2 = m_AccountInfo.GetCustomizeLevel1();
            commonEvent.level3 = m_AccountInfo.GetCustomizeLevel2();
            commonEvent.level4 = m_AccountInfo.GetCustomizeLevel3();
            commonEvent.level5 = m_AccountInfo.GetCustomizeLevel4();
            commonEvent.platform = m_AccountInfo.GetPlatform();
            commonEvent.region = m_DeviceInfo.GetRegion();
            commonEvent.deviceid = m_DeviceInfo.GetDeviceID();
            commonEvent.timestamp = GetLocalTime();
            commonEvent.version = this.GetVersion();
            return commonEvent;
        }

        /// <summary>
        /// 获得当前应用的版本
        /// </summary>
        /// <returns>The version.</returns>
        public string GetVersion()
        {
            return this.m_Version.GetVersion();
        }

        /// <summary>
        /// 获取Sdk的版本
        /// </summary>
        /// <returns>The sdk version.</returns>
        public int GetSdkVersion()
        {
            return this.m_Version.GetCurrentSdkVersion();
        }

        /// <summary>
        /// 设置账户ID
        /// </summary>
        /// <param name="accountID">Account I.</param>
        public void SetAccountID(string accountID)
        {
            // Setters after this point go straight to the holders and throw NullReferenceException
            // if Init has not run.
            this.m_AccountInfo.SetAccountID(accountID);
        }

        /// <summary>
        /// 设置平台数据
        /// </summary>
        /// <param name="platform">Platform.</param>
        public void SetPlatform(string platform)
        {
            this.m_AccountInfo.SetPlatform(platform);
        }

        /// <summary>
        /// 设置渠道数据
        /// </summary>
        /// <param name="channel">Channel.</param>
        public void SetChannel(string channel)
        {
            this.m_AccountInfo.SetChannel(channel);
        }

        /// <summary>
        /// 设置服务器名称
        /// </summary>
        /// <param name="serverName">Server name.</param>
        public void SetGameServer(string serverName)
        {
            this.m_AccountInfo.SetGameServer(serverName);
        }

        /// <summary>
        /// 设置全局等级
        /// </summary>
        /// <param name="level">Level.</param>
        /// <param name="levelType">Level type.</param>
        public void SetLevel(int level, string levelType)
        {
            // A levelType that matches no constant, including null, falls through every case and
            // changes nothing.
            switch (levelType)
            {
                case c_Level1:
                    this.m_AccountInfo.SetLevel(level);
                    break;
                case c_Level2:
                    this.m_AccountInfo.SetCustomizeLevel1(level);
                    break;
                case c_Level3:
                    this.m_AccountInfo.SetCustomizeLevel2(level);
                    break;
                case c_Level4:
                    this.m_AccountInfo.SetCustomizeLevel3(level);
                    break;
                case c_Level5:
                    this.m_AccountInfo.SetCustomizeLevel4(level);
                    break;
            }
        }
        /// <summary>
        /// 设置账户类型
        /// </summary>
        /// <param name="accountType">Account type.</param>
        public void SetAccountType(string accountType)
        {
            this.m_AccountInfo.SetAccountType(accountType);
        }

        /// <summary>
        /// 获取平台数据
        /// </summary>
        /// <returns>The platform.</returns>
        public string GetPlatform()
        {
            return this.m_AccountInfo.GetPlatform();
        }

        /// <summary>
        /// 获取渠道数据
        /// </summary>
        /// <returns>The channel.</returns>
        public string GetChannel()
        {
            return this.m_AccountInfo.GetChannel();
        }

        /// <summary>
        /// 获取当前AccountID
        /// </summary>
        /// <returns>The account I.</returns>
        public string GetAccountID()
        {
            return this.m_AccountInfo.GetAccountId();
        }

        /// <summary>
        /// 获取账户类型
        /// </summary>
        /// <returns>The acctount type.</returns>
        public string GetAcctounType()
        {
            return this.m_AccountInfo.GetAccountType();
        }
        /// <summary>
        /// 获取服务器名
        /// </summary>
        /// <returns>The server name.</returns>
        public string GetServerName()
        {
            return this.m_AccountInfo.GetGameServer();
        }

        /// <summary>
        /// 获取玩家等级
        /// </summary>
        /// <returns>The level.</returns>
        /// <param name="levelType">Level type.</param>
        public int GetLevel(string levelType)
        {
            // Starts at 0, so an unknown or null levelType returns 0, the same as a level that was
            // never set.
            int level = 0;
            switch (levelType)
            {
                case c_Level1:
                    level = this.m_AccountInfo.GetLevel();
                    break;
                case c_Level2:
                    level = this.m_AccountInfo.GetCustomizeLevel1();
                    break;
                case c_Level3:
                    level = this.m_AccountInfo.GetCustomizeLevel2();
                    break;
                case c_Level4:
                    level = this.m_AccountInfo.GetCustomizeLevel3();
                    break;
                case c_Level5:
                    level = this.m_AccountInfo.GetCustomizeLevel4();
                    break;
            }
            return level;
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        /// <returns>The device identifier.</returns>
        public string GetDeviceId()
        {
            return this.m_DeviceInfo.GetDeviceID();
        }

        /// <summary>
        /// 获取区域数据
        /// </summary>
        /// <returns>The region.</returns>
        public string GetRegion()
        {
            return this.m_DeviceInfo.GetRegion();
        }

        /// <summary>
        /// 设置区域数据
        /// </summary>
        /// <param name="region">Region.</param>
        public void SetCountryCode(string region)
        {
            // Replaces the region that Init took from the device's country code; every event
            // filled after this call reads the new value.
            this.m_DeviceInfo.SetRegion(region);
        }

        /// <summary>
        /// Created lazily on first access to Instance. The public constructor still allows separate
        /// instances, each with its own state and counter, and those are never seen through
        /// Instance.
        /// </summary>
        private static PermanentDataManager instance;
        /// <summary>
        /// 数据管理器实例
        /// </summary>
        /// <value>The instance.</value>
        public static PermanentDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PermanentDataManager();
                }
                return instance;
            }
        }
    }
}
