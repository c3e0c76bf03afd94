namespace NLog
{
    /// <summary>
    /// Provides data about method that accepts logger and message parameters (eg. ILogger.Debug, ILogger.Info).
    /// </summary>
    public class LogCallSite
    {
        /// <summary>
        /// Gets the name of the source file which routed the log call.
        /// </summary>
        public string File { get; private set; }

        /// <summary>
        /// Gets the source file line which routed the log call.
        /// </summary>
        public int Line { get; private set; }

        /// <summary>
        /// Gets the name of the method that routed the log call.
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogCallSite" /> class.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <param name="methodName">Name of the method.</param>
        public LogCallSite(string file, int line, string methodName)
        {
            // Values are stored as given with no checks, so a null file or method name, or a zero
            // or negative line, is kept unchanged. The private setters leave the object fixed once
            // built.
            this.File = file;
            this.Line = line;
            this.MethodName = methodName;
        }
    }
}
