/*
 * Runs queued web requests on a fixed pool of agents. Requests wait in a queue until an agent is
 * free; Update, called once a frame by WebRequestManager, hands waiting tasks to free agents, lets
 * each busy agent poll its request, and returns agents whose task is done to the free pool.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace EvleRix.Data
{
    public class UnityWebRequestComponent
    {
        private static UnityWebRequestComponent m_Instance = null;
        public static UnityWebRequestComponent Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new UnityWebRequestComponent();
                }
                return m_Instance;
            }
        }

        private readonly Queue<UnityWebRequestTask> m_WaitingTasks = new Queue<UnityWebRequestTask>();
        private readonly List<ITaskAgent<UnityWebRequestTask>> m_FreeAgents = new List<ITaskAgent<UnityWebRequestTask>>();
        private readonly List<ITaskAgent<UnityWebRequestTask>> m_WorkingAgents = new List<ITaskAgent<UnityWebRequestTask>>();

        public void AddAgent(ITaskAgent<UnityWebRequestTask> agent)
        {
            agent.Init();
            m_FreeAgents.Add(agent);
        }

        /// <summary>
        /// Posts a JSON body (UTF-8, Content-Type application/json).
        /// </summary>
        public void JsonDataPostRequest(string url, string jsonData, object userData)
        {
            var header = new Dictionary<string, string>();
            header["Content-Type"] = "application/json";
            AddTask(new UnityWebRequestTask(url, "POST", Encoding.UTF8.GetBytes(jsonData), header, userData));
        }

        public void GetRequest(string url, Dictionary<string, string> header, object userData)
        {
            AddTask(new UnityWebRequestTask(url, "GET", null, header, userData));
        }

        private void AddTask(UnityWebRequestTask task)
        {
            m_WaitingTasks.Enqueue(task);
        }

        /// <summary>
        /// An agent that throws is reset and freed, so one broken request cannot block the pool; the
        /// error is logged.
        /// </summary>
        public void Update()
        {
            while (m_WaitingTasks.Count > 0 && m_FreeAgents.Count > 0)
            {
                var agent = m_FreeAgents[m_FreeAgents.Count - 1];
                m_FreeAgents.RemoveAt(m_FreeAgents.Count - 1);
                m_WorkingAgents.Add(agent);
                agent.Start(m_WaitingTasks.Dequeue());
            }

            for (int i = m_WorkingAgents.Count - 1; i >= 0; i--)
            {
                var agent = m_WorkingAgents[i];
                bool failed = false;
                try
                {
                    agent.Update();
                }
                catch (Exception e)
                {
                    Debug.LogError("web request failed: " + e.Message);
                    failed = true;
                }
                if (failed || agent.Task == null || agent.Task.IsDone)
                {
                    agent.Reset();
                    m_WorkingAgents.RemoveAt(i);
                    m_FreeAgents.Add(agent);
                }
            }
        }
    }
}
