/*
 * Checks three NLog extensions by loading an XML configuration in which every logger writes to one
 * target named t. throwExceptions makes configuration and target errors throw instead of being
 * swallowed. Each test replaces the global LogManager.Configuration. The assembly-wide attribute
 * runs all test classes one at a time, so no two tests share that configuration at once.
 */
using System.IO;
using System.Threading;
using System.Xml;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class NLogExtensionTests
    {
        private static LoggingConfiguration Configure(string targets)
        {
            var xml = "<nlog throwExceptions='true'><targets>" + targets + "</targets>"
                + "<rules><logger name='*' minlevel='Trace' writeTo='t' /></rules></nlog>";
            var config = new XmlLoggingConfiguration(XmlReader.Create(new StringReader(xml)), null);
            LogManager.Configuration = config;
            return config;
        }

        [Fact]
        public void LevelValueRendersTheOrdinal()
        {
            var target = Configure("<target name='t' type='Memory' layout='${levelValue}' />").FindTargetByName<MemoryTarget>("t");

            LogManager.GetLogger("levels").Warn("warning");

            // NLog numbers its levels Trace 0, Debug 1, Info 2 and Warn 3, so a warning renders as
            // 3.
            Assert.Equal(new[] { "3" }, target.Logs);
        }

        [Fact]
        public void NativeThreadIdDiffersBetweenThreads()
        {
            var target = Configure("<target name='t' type='Memory' layout='${nthreadid}' />").FindTargetByName<MemoryTarget>("t");
            var logger = LogManager.GetLogger("threads");

            logger.Info("main");
            var other = new Thread(() => logger.Info("other"));
            other.Start();
            other.Join();

            Assert.Equal(2, target.Logs.Count);
            Assert.All(target.Logs, id => Assert.True(uint.Parse(id) > 0));
            // Two threads must give two different ids, both above zero.
            Assert.NotEqual(target.Logs[0], target.Logs[1]);
        }

        [Fact]
        public void CallbackMethodCallHandsOnTheParametersInOrder()
        {
            var config = Configure("<target name='t' type='CallbackMethodCall'>"
                + "<parameter layout='${message}' /><parameter layout='${level}' /></target>");
            var target = config.FindTargetByName<CallbackMethodCallTarget>("t");
            var logger = LogManager.GetLogger("callback");

            // Logged before any callback is set, so nothing reaches received; only the Error event
            // does.
            logger.Info("dropped, no callback yet");
            object[] received = null;
            target.Callback = parameters => received = parameters;
            logger.Error("handed on");

            // The parameters arrive in their declared order, message then level, with the level
            // rendered as its name.
            Assert.Equal(new object[] { "handed on", "Error" }, received);
        }
    }
}
