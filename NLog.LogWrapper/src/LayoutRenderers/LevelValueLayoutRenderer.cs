using System.Text;
using NLog.Config;

namespace NLog.LayoutRenderers
{
    /// <summary>
    /// The logging level ordinal value at which a log was written.
    /// </summary>
    [LayoutRenderer("levelValue")]
    [ThreadAgnostic]
    public class LevelValueLayoutRenderer : LayoutRenderer
    {
        /// <summary>
        /// Writes nothing but the number; with [ThreadAgnostic] the output depends only on the
        /// event, not the calling thread.
        /// </summary>
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            // Appends the integer ordinal, not the level name.
            builder.Append(logEvent.Level.Ordinal);
        }
    }
}
