/*
 * Static entry point for reporting analytics events. Init first sets up the PermanentDataManager
 * singleton with the app key, secret, channel, platform and dev flag, then creates the single
 * EventManager that every other method forwards to. Init must run before any other call, because
 * the forwarding methods use m_EventManager without a null check and would throw a
 * NullReferenceException. Every forwarding method except Pause wraps its call in a try block whose
 * catch rethrows, so each failure still reaches the caller.
 */
using System;
using System.Collections.Generic;

namespace EvleRix.Data
{
    public class PitayaData
    {
        /// <summary>
        /// Shared by all static methods; it stays null until Init succeeds, and a second Init
        /// replaces it with a fresh manager.
        /// </summary>
        private static EventManager m_EventManager;
        public static void Init(string appKey, string appSecret, string channel, string platform, bool isDev)
        {
            try
            {
                // The data manager is set up before the event manager is created, so if its Init
                // throws, m_EventManager keeps its previous value (null on the first call).
                PermanentDataManager.Instance.Init(appKey, appSecret, channel, platform, isDev);
                m_EventManager = new EventManager();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The four customize levels default to 0, so callers that track only the main level can
        /// leave them out.
        /// </summary>
        public static void Login(string accountId, string accountType, string serverName, int level, int customizeLevel1 = 0, int customizeLevel2 = 0, int customizeLevel3 = 0, int customizeLevel4 = 0)
        {
            try
            {
                m_EventManager.Login(accountId, accountType, serverName, level, customizeLevel1, customizeLevel2, customizeLevel3, customizeLevel4);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Charge(string orderId, string itemID, double price, string currencyType, string paymentType)
        {
            try
            {
                m_EventManager.Charge(orderId, itemID, price, currencyType, paymentType);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void StartUp(string conversionKey)
        {
            try
            {
                m_EventManager.StartUp(conversionKey);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Token(long quantity, bool isIncrease, string itemName, long itemAmount, bool isFree)
        {
            try
            {
                m_EventManager.Token(quantity, isIncrease, itemName, itemAmount, isFree);

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Device()
        {
            try
            {
                m_EventManager.Device();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The main level goes to the "level1" slot, and the customize setters below are shifted by
        /// one: SetCustomizeLevel1 writes "level2", and so on up to SetCustomizeLevel4 writing
        /// "level5".
        /// </summary>
        public static void SetLevel(int level)
        {
            try
            {
                m_EventManager.SetLevel(level, "level1");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void SetCustomizeLevel1(int level)
        {
            try
            {
                m_EventManager.SetLevel(level, "level2");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public static void SetCustomizeLevel2(int level)
        {
            try
            {
                m_EventManager.SetLevel(level, "level3");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void SetCustomizeLevel3(int level)
        {
            try
            {
                m_EventManager.SetLevel(level, "level4");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void SetCustomizeLevel4(int level)
        {
            try
            {
                m_EventManager.SetLevel(level, "level5");
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The attribute dictionary is passed on as given; no checking happens at this layer.
        /// </summary>
        public static void Event(string eventId, Dictionary<string, object> eventAssistDic)
        {
            try
            {
                m_EventManager.Event(eventId, eventAssistDic);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Market(string marketId, long quantity, bool isIncrease, string productKey, long productCount, bool isFree)
        {
            try
            {
                m_EventManager.Market(marketId, quantity, isIncrease, productKey, productCount, isFree);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void Mission(string taskId, string taskProcess, string reason)
        {
            try
            {
                m_EventManager.Mission(taskId, taskProcess, reason);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void MissionProcess(string taskId, Dictionary<string, object> taskAssist)
        {
            try
            {
                m_EventManager.MissionProcess(taskId,  taskAssist);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Unlike the other forwarders this call has no try block, though an exception still
        /// reaches the caller in the same way.
        /// </summary>
        public static void Pause(bool pause)
        {
            m_EventManager.Pause(pause);
        }
    }
}
