/*
 * Runs an ordered list of systems on each update while the phase is running, and finishes once all
 * of them report empty.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class Phase : IPhase
    {
        protected bool _shouldFinish;
        protected LinkedList<IHex4System> _systems = new LinkedList<IHex4System>();
        /// <summary>
        /// Static, so the type stored by Enter is shared by every phase instance.
        /// </summary>
        private static PhaseType typeName;
        public bool isRunning { get; private set; }

        public IPhase Add(IHex4System system)
        {
            _systems.AddLast(system);
            return this;
        }

        public IPhase Remove(IHex4System system)
        {
            _systems.Remove(system);
            return this;
        }

        public virtual void Enter(PhaseType type)
        {
            typeName = type;
            Start();
        }

        public virtual void Start()
        {
            isRunning = true;
        }

        public virtual void Update()
        {
            if (isRunning)
            {
                Run();
            }
        }

        /// <summary>
        /// Finishing takes two updates: the update where every system reports empty sets the flag,
        /// and the next one calls Finish without running any system. A phase with no systems never
        /// finishes. Finish does not clear isRunning, so later updates run the systems again.
        /// </summary>
        protected virtual void Run()
        {
            if (_shouldFinish)
            {
                _shouldFinish = false;
                Finish();
            }
            else
            {
                foreach (IHex4System system in _systems)
                {
                    system.Execute();
                }
                if (_systems.Count > 0 && IsEmpty())
                {
                    _shouldFinish = true;
                }
            }
        }

        /// <summary>
        /// The pending finish flag is kept, so a stopped phase that is started again finishes on
        /// its next update.
        /// </summary>
        public virtual void Stop()
        {
            isRunning = false;
        }

        public virtual void Finish()
        {
        }

        protected bool IsEmpty()
        {
            bool s = true;
            foreach (IHex4System system in _systems)
            {
                if (!system.isEmpty)
                {
                    s = false;
                    break;
                }
            }
            return s;
        }
    }
}
