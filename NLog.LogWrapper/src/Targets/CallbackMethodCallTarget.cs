using NLog.Config;

namespace NLog.Targets
{
    /// <summary>
    /// Calls the specified instance method with the specified parameters.
    /// </summary>
    [Target("CallbackMethodCall")]
    public sealed class CallbackMethodCallTarget : MethodCallTargetBase
    {
        private InstanceMethodCallDelegate _instanceMethodCall;

        ///<summary>
        /// Specifies the instance method that is to be called.
        ///</summary>
        public InstanceMethodCallDelegate Callback
        {
            get { return _instanceMethodCall; }
            set { _instanceMethodCall = value; }
        }

        protected override void DoInvoke(object[] parameters)
        {
            // When no callback has been set, the event is dropped silently and no exception is
            // raised. The property is read twice, so a callback cleared from another thread in
            // between is not guarded.
            if (Callback != null)
                Callback(parameters);
        }
    }

    /// <summary>
    /// Receives the formatted parameter values of one log event, in the order the target defines
    /// them.
    /// </summary>
    public delegate void InstanceMethodCallDelegate(object[] parameters);
}
