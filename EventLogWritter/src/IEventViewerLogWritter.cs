/*
 * A contract for writing messages to an event log at three severity levels.
 */
namespace EventLogWritter
{
	public interface IEventViewerLogWritter
	{
		void WriteInfo(string message);

		void WriteWarning(string message);

		void WriteError(string message);
	}
}
