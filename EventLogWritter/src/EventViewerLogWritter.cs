/*
 * Writes information, warning and error messages to the Windows event log under one source, and
 * registers that source with the given log when it does not exist yet. The three public methods
 * share one write path, which swallows any write failure unless the caller opted to rethrow it.
 */
using System;
using System.Diagnostics;

namespace EventLogWritter
{
	public class EventViewerLogWritter : IEventViewerLogWritter
	{
		private readonly string source;
		private readonly string logName;
		private readonly bool needSendException;

		public EventViewerLogWritter(string sourceName, string logName, bool needSendException = false)
		{
			this.source = sourceName ?? throw new ArgumentNullException("sourceName");
			this.logName = logName ?? throw new ArgumentNullException("logName");
			this.needSendException = needSendException;
			// This check runs outside any try block, so construction can throw even when
			// needSendException is false.
			if (!EventLog.SourceExists(source))
			{
				EventLog.CreateEventSource(source, logName);
			}
		}

		#region IEventViewerLogWritter Members

		public void WriteInfo(string message)
		{
			WriteEntry(message, EventLogEntryType.Information);
		}

		public void WriteWarning(string message)
		{
			WriteEntry(message, EventLogEntryType.Warning);
		}

		public void WriteError(string message)
		{
			WriteEntry(message, EventLogEntryType.Error);
		}

		private void WriteEntry(string message, EventLogEntryType type)
		{
			try
			{
				EventLog.WriteEntry(source, message, type);
			}
			catch (Exception)
			{
				// A bare throw rethrows the exception with its original stack trace; otherwise the
				// failed entry is dropped without notice.
				if (needSendException)
				{
					throw;
				}
			}
		}

		#endregion
	}
}
