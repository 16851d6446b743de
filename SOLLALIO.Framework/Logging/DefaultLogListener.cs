using System;
using System.IO;

namespace SOLLALIO.Framework.Logging
{
    /// <summary>
    /// Appends entries to a text file. By default the file is in the temp folder and named after
    /// the listener and the date.
    /// </summary>
    public sealed class DefaultLogListener : ILogListener, IDisposable
    {
        /// <summary>
        /// A null or empty name falls back to "Application".
        /// </summary>
        public DefaultLogListener(string name, LogLevel level)
        {
            this._name = string.IsNullOrEmpty(name) 
                ? DefaultName : name;
            this._level = level;
        }

        public DefaultLogListener()
        {
        }

        private const string DefaultFilename = "";
        private const LogLevel DefaultLevel = LogLevel.Information;
        private const string DefaultName = "Application";
        private string _filename = DefaultFilename;
        private LogLevel _level = DefaultLevel;
        private string _name = DefaultName;

        /// <summary>
        /// The path is computed once and cached, so the date in it stays fixed. For example, name
        /// "App" on 1 March 2024 gives %TEMP%\App_20240301.log, even after midnight.
        /// </summary>
        public string Filename
        {
            get
            {
                if (string.IsNullOrEmpty(this._filename))
                {
                    var directory = System.IO.Path.GetTempPath();
                    this._filename = directory + this._name + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                }
                return this._filename;
            }
            set
            {
                this._filename = value;
            }
        }

        public LogLevel Level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
            }
        }

        ///<summary>
        ///The clean up and other disposal actions have been abstracted to the Listener for the purposes of simplifying the accross the
        ///board implementation of the listener concrete types.  This does make doing a 'using' statement less of an option however.
        ///In a non-disposing application, the listernet manager in the logging singleton will dispose of the object anyway.
        ///</summary>
        public void Dispose()
        {
            // Resets the fields to their defaults so that the next write recomputes the path.
            this._name = DefaultName;
            this._filename = DefaultFilename;
            this._level = DefaultLevel;
        }

        /// <summary>
        /// Opens and closes the file for every entry. Concurrent writers can collide on the file
        /// lock.
        /// </summary>
        public void HandleLogEntry(LogEntry logEntry)
        {
            using (var w = new StreamWriter(Filename, true))
            {
                w.WriteLine(logEntry.ToString());
                w.Flush();
            }
        }
    }
}
