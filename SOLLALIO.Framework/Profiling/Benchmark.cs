/*
 * Times a named span with wall-clock DateTime.Now readings. Start records the start, Stop records
 * the end once, and Elapsed is their difference.
 */
using System;

namespace SOLLALIO.Framework.Profiling
{
    public class Benchmark
    {
        public Benchmark(string name)
        {
            _name = name;            
        }

        /// <summary>
        /// Meaningful only after Stop. Before the first Stop, EndTime is MinValue, which gives a
        /// large negative span; after a restart, it pairs the new start with the old end until Stop
        /// runs.
        /// </summary>
        public TimeSpan Elapsed
        {
            get { return this.EndTime - this.StartTime; }
        }

        public DateTime EndTime
        {
            get { return this._endTime; }
        }

        public bool IsRunning
        {
            get { return this._isRunning; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
        }

        public void Start()
        {
            this._startTime = DateTime.Now;
            this._isRunning = true;
        }

        /// <summary>
        /// Stop without a running Start does nothing, so a second Stop keeps the first end time.
        /// </summary>
        public void Stop()
        {
            if (this._isRunning)
            {
                this._endTime = DateTime.Now;
                this._isRunning = false;
            }
        }

        /// <summary>
        /// For example, a name of Load and 1.5 seconds gives "Load - (00:00:01.5000000)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - ({1})", this.Name, this.Elapsed);
        }

        protected bool _isRunning;
        protected DateTime _endTime = DateTime.MinValue;
        protected string _name = "Benchmark";
        protected DateTime _startTime = DateTime.MinValue;
    }
}
