using System.Runtime.InteropServices;

namespace NLog.Internal
{
    /// <summary>
    /// Calls into kernel32; NLog's own class of this name is internal to NLog.dll. "kernel32", not
    /// "kernel32.dll": Mono's own config maps kernel32.dll to itself.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32")]
        internal static extern uint GetCurrentThreadId();
    }
}
