/*
 * The account half of the analytics identity: channel and platform fixed at Init, plus the account
 * id and type, game server and the five levels that Login and SetLevel update later. Every event
 * filler in PermanentDataManager copies these values onto the outgoing event.
 */
namespace EvleRix.Data
{
    public class Account
    {
        /// <summary>
        /// The platform names reported in BaseEvent.platform; OnResume compares PCWeb.ToString()
        /// with the stored platform string to skip the resume events on the web build.
        /// </summary>
        public enum PlatformType
        {
            IOS = 0,
            Android = 1,
            PCWeb = 2,
            GameWeb = 3,
            Windows = 4,
            Linux = 5
        }

        private string m_Channel;
        private string m_Platform;
        private string m_AccountId;
        private string m_AccountType;
        private string m_GameServer;
        private int m_Level;
        private int m_CustomizeLevel1;
        private int m_CustomizeLevel2;
        private int m_CustomizeLevel3;
        private int m_CustomizeLevel4;

        public Account(string channel, string platform)
        {
            m_Channel = channel;
            m_Platform = platform;
        }

        public string GetChannel()
        {
            return m_Channel;
        }

        public void SetChannel(string channel)
        {
            m_Channel = channel;
        }

        public string GetPlatform()
        {
            return m_Platform;
        }

        public void SetPlatform(string platform)
        {
            m_Platform = platform;
        }

        public string GetAccountId()
        {
            return m_AccountId;
        }

        public void SetAccountID(string accountId)
        {
            m_AccountId = accountId;
        }

        public string GetAccountType()
        {
            return m_AccountType;
        }

        public void SetAccountType(string accountType)
        {
            m_AccountType = accountType;
        }

        public string GetGameServer()
        {
            return m_GameServer;
        }

        public void SetGameServer(string gameServer)
        {
            m_GameServer = gameServer;
        }

        public int GetLevel()
        {
            return m_Level;
        }

        public void SetLevel(int level)
        {
            m_Level = level;
        }

        public int GetCustomizeLevel1()
        {
            return m_CustomizeLevel1;
        }

        public void SetCustomizeLevel1(int level)
        {
            m_CustomizeLevel1 = level;
        }

        public int GetCustomizeLevel2()
        {
            return m_CustomizeLevel2;
        }

        public void SetCustomizeLevel2(int level)
        {
            m_CustomizeLevel2 = level;
        }

        public int GetCustomizeLevel3()
        {
            return m_CustomizeLevel3;
        }

        public void SetCustomizeLevel3(int level)
        {
            m_CustomizeLevel3 = level;
        }

        public int GetCustomizeLevel4()
        {
            return m_CustomizeLevel4;
        }

        public void SetCustomizeLevel4(int level)
        {
            m_CustomizeLevel4 = level;
        }
    }
}
