/*
 * Writes through EventViewerLogWritter and reads the entries back with
 * System.Diagnostics.EventLog. A fresh GUID ends every message, so only this run's entries are
 * picked out of a log that keeps earlier runs. The expected array checks type, source and text in
 * the order written.
 */
using System;
using System.Diagnostics;
using System.Linq;
using EventLogWritter;
using Xunit;

namespace Tests
{
    public class EventViewerLogWritterTests
    {
        [Fact]
        public void WritesOneEntryOfEachKind()
        {
            var id = Guid.NewGuid().ToString();
            var writter = new EventViewerLogWritter("BackendTests", "BackendTestsLog");

            writter.WriteInfo("info " + id);
            writter.WriteWarning("warning " + id);
            writter.WriteError("error " + id);

            // Entries come back in the log's order, which the tuple comparison relies on.
            var entries = new EventLog("BackendTestsLog").Entries.Cast<EventLogEntry>()
                .Where(e => e.Message.EndsWith(id))
                .Select(e => (e.EntryType, e.Source, e.Message));
            Assert.Equal(new[]
            {
                (EventLogEntryType.Information, "BackendTests", "info " + id),
                (EventLogEntryType.Warning, "BackendTests", "warning " + id),
                (EventLogEntryType.Error, "BackendTests", "error " + id),
            }, entries);
        }

        [Fact]
        public void RefusesANullSourceOrLogName()
        {
            // Each null argument must name itself in ParamName.
            Assert.Equal("sourceName", Assert.Throws<ArgumentNullException>(() => new EventViewerLogWritter(null, "BackendTestsLog")).ParamName);
            Assert.Equal("logName", Assert.Throws<ArgumentNullException>(() => new EventViewerLogWritter("BackendTests", null)).ParamName);
        }
    }
}
