/*
 * Tests of the framework's logging: entries logged through LogProvider.Instance are filtered per
 * listener by level, one failing listener must not keep an entry from another, and
 * LogEntry.ToString prints its time. Each test registers its listeners under names built from a
 * fresh Guid and removes them in a finally block, because Instance is shared by the whole test
 * process.
 */
using System;
using System.Collections.Generic;
using SOLLALIO.Framework.Logging;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Framework
{
    /// <summary>
    /// Keeps every entry handed to it, so a test can see which entries the provider let through for
    /// this listener's Level.
    /// </summary>
    class RecordingListener : ILogListener
    {
        public List<LogEntry> Entries = new List<LogEntry>();
        public LogLevel Level { get; set; }
        public void HandleLogEntry(LogEntry logEntry) { Entries.Add(logEntry); }
        public void Dispose() { }
    }

    public class LogProviderTests
    {

        [Fact]
        public void Entries_reach_a_listener_only_at_or_above_its_severity()
        {
            var errorsOnly = new RecordingListener { Level = LogLevel.Error };
            var everything = new RecordingListener { Level = LogLevel.All };
            var debug = new RecordingListener { Level = LogLevel.Debug };
            var name = Guid.NewGuid().ToString();
            LogProvider.Instance.AddListener(name + "e", errorsOnly);
            LogProvider.Instance.AddListener(name + "a", everything);
            LogProvider.Instance.AddListener(name + "d", debug);
            try
            {
                // Logged from most to least severe with the index as EventId, so the Error
                // listener's ids 0 to 3 show that Fatal, Critical, Exception and Error pass and
                // the rest do not.
                var levels = new[] { LogLevel.Fatal, LogLevel.Critical, LogLevel.Exception, LogLevel.Error,
                                     LogLevel.Warn, LogLevel.Information, LogLevel.Debug };
                for (var i = 0; i < levels.Length; i++)
                {
                    LogProvider.Instance.Log(new LogEntry(levels[i], "test", i, "message"));
                }
            }
            finally
            {
                LogProvider.Instance.RemoveListener(name + "e");
                LogProvider.Instance.RemoveListener(name + "a");
                LogProvider.Instance.RemoveListener(name + "d");
            }
            Assert.Equal(new[] { 0, 1, 2, 3 }, errorsOnly.Entries.ConvertAll(e => e.EventId));
            Assert.Equal(7, everything.Entries.Count);
            // Debug, the lowest level logged here, lets all seven through, the same as All.
            Assert.Equal(7, debug.Entries.Count);
        }

        [Fact]
        public void A_failing_listener_does_not_stop_the_others()
        {
            var failing = new DefaultEventLogListener(LogLevel.All, string.Empty, "Application");
            // Registered beside the event-log listener built with an empty source; the entry must
            // still reach this one.
            var recording = new RecordingListener { Level = LogLevel.All };
            var name = Guid.NewGuid().ToString();
            LogProvider.Instance.AddListener(name + "f", failing);
            LogProvider.Instance.AddListener(name + "r", recording);
            try
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, "test", 1, "message"));
            }
            finally
            {
                LogProvider.Instance.RemoveListener(name + "f");
                LogProvider.Instance.RemoveListener(name + "r");
            }
            Assert.Single(recording.Entries);
        }

        [Fact]
        public void An_entry_prints_its_time_on_the_24_hour_clock()
        {
            var entry = new LogEntry(LogLevel.Error, new DateTime(2026, 12, 13, 13, 5, 9), "test", 1, "message");

            // StartsWith allows for anything ToString adds after the message; 13:05:09 rather than
            // 01:05:09 shows the 24-hour clock.
            Assert.StartsWith("[Error] [2026-12-13 13:05:09] [test 1] message", entry.ToString());
        }
    }
}
