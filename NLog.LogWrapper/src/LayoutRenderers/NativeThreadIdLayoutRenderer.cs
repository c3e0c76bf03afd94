using System.Text;

namespace NLog.LayoutRenderers
{
    using System.Globalization;
    using NLog.Internal;

    /// <summary>
    /// Thread native identifier.
    /// </summary>
    [LayoutRenderer("nthreadid")]
    public class NativeThreadIdLayoutRenderer : LayoutRenderer
    {
        /// <summary>
        /// Renders the native thread identifier.
        /// </summary>
        /// <param name="builder"><see cref="StringBuilder"/> which to append to.</param>
        /// <param name="logEvent">Log event.</param>
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            // The invariant culture writes the id with the same digits under every system
            // language, so log parsers always see one plain number format.
            builder.Append(NativeMethods.GetCurrentThreadId().ToString(CultureInfo.InvariantCulture));
        }
    }
}
