/*
 * A process-wide registry that passes log entries to named listeners. Instance creates the single
 * provider lazily, listeners are added, replaced or removed by name, and Log hands each entry to
 * every listener whose level allows it. The dictionary itself is the lock object for adding,
 * removing, clearing and logging, so those calls never overlap. Removing or clearing a listener
 * disposes it.
 */
using System;
using System.Collections.Generic;

namespace SOLLALIO.Framework.Logging
{
    public class LogProvider
    {
        protected LogProvider()
        {
            this.LogListeners = new Dictionary<string, ILogListener>();
            _isDisposed = false;
        }
        /// <summary>
        /// volatile makes the reference written inside the lock visible to threads that read it in
        /// Instance without taking the lock.
        /// </summary>
        private static volatile LogProvider _instance;
        private static Object _syncRoot = new Object();
        private bool _isDisposed;

        public static LogProvider Instance
        {
            get
            {
                // The unlocked test skips the lock once the instance exists. The second test
                // inside the lock stops two threads that both saw null from creating two
                // providers.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new LogProvider();
                        }
                    }
                }
               return _instance;
            }
        }

        public int ListenerCount
        {
            get
            {
                return this.LogListeners.Count;
            }
        }

        /// <summary>
        /// Get throws KeyNotFoundException for an unknown name, unlike GetListener, which returns
        /// null. Set adds or replaces, and a replaced listener is not disposed.
        /// </summary>
        public ILogListener this[string name]
        {
            get
            {
                return this.LogListeners[name];
            }
            set
            {
                lock (this.LogListeners)
                {
                    this.LogListeners[name] = value;
                }
            }
        }

        /// <summary>
        /// Rejects a null listener, a null or empty name, and a name already present, so duplicates
        /// never overwrite an existing listener.
        /// </summary>
        public void AddListener(string name, ILogListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The log listener name cannot be null or blank");
            }
            lock (this.LogListeners)
            {
                if (this.LogListeners.ContainsKey(name))
                {
                    throw new Exception("A resource with name '" + name + "' already exists in the collection.");
                }
                this.LogListeners.Add(name, listener);
            }
        }

        /// <summary>
        /// A Dispose that throws does not stop the loop, so every listener is disposed. The
        /// dictionary is then cleared.
        /// </summary>
        public void ClearListeners()
        {
            lock (this.LogListeners)
            {
                foreach (string key in this.LogListeners.Keys)
                {
                    try
                    {
                        this.LogListeners[key].Dispose();
                    }
                    catch (Exception)
                    {

                    }
                }
                this.LogListeners.Clear();
            }
            GC.Collect();
        }

        /// <summary>
        /// Dispose(true) runs ClearListeners only the first time, but every call still forces a
        /// collection.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.Collect();
        }

        public ILogListener GetListener(string name)
        {
            if (this.LogListeners.ContainsKey(name))
            {
                return this.LogListeners[name];
            }
            return null;
        }

        /// <summary>
        /// Lower enum values count as more severe. An entry is sent to a listener when its level is
        /// at or below that listener's level. Errors in any one listener are swallowed so the
        /// others still run. Listeners are added and removed under the same lock as this loop.
        /// </summary>
        public void Log(LogEntry entry)
        {
            // The level is read once before the lock, and both levels are compared as byte values.
            var level = (byte)entry.Level;
            lock (this.LogListeners)
            {
                foreach (string key in this.LogListeners.Keys)
                {
                    try
                    {
                        var listener = this.LogListeners[key];
                        var listenerLogLevel = (byte)listener.Level;
                        if (level <= listenerLogLevel)
                        {
                            listener.HandleLogEntry(entry);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the lookup before Remove runs. A
        /// listener that is found is disposed first and then removed.
        /// </summary>
        public bool RemoveListener(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The log listener name cannot be null or blank");
            }
            lock (this.LogListeners)
            {
                this.LogListeners[name].Dispose();
                return this.LogListeners.Remove(name);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._isDisposed)
            {
                if (disposing)
                {
                    this.ClearListeners();
                }
                this._isDisposed = true;
            }
        }

        Dictionary<string, ILogListener> LogListeners;
    }
}
