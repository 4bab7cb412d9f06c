/*
 * Tests the logger registry: a registered logger gets only messages of its category at or above
 * its level, disposing a registration stops delivery to that logger, and a refused license check
 * is logged as an error. Recorder keeps the messages it receives in a blocking queue, and Next
 * waits up to five seconds for one and returns null if none arrives.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using NationalInstruments.Logging;
using NationalInstruments.Restricted;
using Xunit;

// The logging and licensing tests share the process-wide log dispatcher: one class, run in turn.
public class NiCoreLogTests
{
    sealed class Recorder : NILoggerBase
    {
        public readonly BlockingCollection<NILogMessage> Messages = new BlockingCollection<NILogMessage>();
        /// <summary>
        /// The filter given to the base accepts only the one category name.
        /// </summary>
        public Recorder(string category) : base(c => c == category) { }
        protected override void LogCore(NILogMessage message) => Messages.Add(message);
        public NILogMessage Next() => Messages.TryTake(out var m, 5000) ? m : null;
    }

    [Fact]
    public void RegisteredLoggerReceivesMessagesAtItsLevel()
    {
        var recorder = new Recorder("NiCoreTest");
        using (NILoggerBase.Register(recorder, NILogMessageLevel.Warning))
        {
            // Info is below the Warning level and "Other" is another category, so only the Error
            // and the final Warning reach the recorder, in that order.
            NILog.Message(NILogMessageLevel.Info, "NiCoreTest", "below the level");
            // Format arguments are already applied by the time the message arrives: "failed 3
            // times".
            NILog.Message(NILogMessageLevel.Error, "NiCoreTest", "failed {0} times", 3);
            NILog.Message(NILogMessageLevel.Warning, "Other", "another category");
            NILog.Message(NILogMessageLevel.Warning, "NiCoreTest", "last");
            var message = recorder.Next();
            Assert.Equal(NILogMessageLevel.Error, message.Level);
            Assert.Equal("failed 3 times", message.Message);
            Assert.Equal("last", recorder.Next().Message);
        }
    }

    [Fact]
    public void LoggerRegisteredAfterAnotherLeftTakesItsPlace()
    {
        Recorder a = new Recorder("NiCoreSwap"), b = new Recorder("NiCoreSwap"), c = new Recorder("NiCoreSwap");
        using (NILoggerBase.Register(a, NILogMessageLevel.Info))
        {
            using (NILoggerBase.Register(b, NILogMessageLevel.Info))
            {
                NILog.Message(NILogMessageLevel.Info, "NiCoreSwap", "first");
                Assert.Equal("first", b.Next().Message);
            }
            NILog.Message(NILogMessageLevel.Info, "NiCoreSwap", "gone");
            // a got both messages: the one sent while b was also registered and the one sent after
            // b left.
            Assert.Equal(new[] { "first", "gone" }, new[] { a.Next().Message, a.Next().Message });
            using (NILoggerBase.Register(c, NILogMessageLevel.Info))
            {
                NILog.Message(NILogMessageLevel.Info, "NiCoreSwap", "second");
                // ?. turns a timeout into a failed comparison rather than a
                // NullReferenceException.
                Assert.Equal("second", c.Next()?.Message);
            }
            // b's only message was taken above, and nothing reached it after its registration was
            // disposed.
            Assert.Empty(b.Messages);
        }
    }

    public sealed class EvalProvider : LicenseProviderBase
    {
        public override LicenseBase License { get; } = new EvalReleaseLicense(new[] { "Release" }, new[] { "Eval" }, "Analysis.lic", "15.0.0");
    }

    [LicenseProvider(typeof(EvalProvider))]
    public sealed class LicensedComponent
    {
        /// <summary>
        /// Validation runs in the constructor, so creating the object is what throws
        /// LicenseException.
        /// </summary>
        public LicensedComponent() => LicenseManager.Validate(typeof(LicensedComponent), this);
    }

    [Fact]
    public void UnlicensedClassIsRefusedAndTheRefusalLogged()
    {
        // The recorder listens on the category named by LicenseException's full type name, under
        // which the refusal is expected to be logged.
        var recorder = new Recorder(typeof(LicenseException).FullName);
        using (NILoggerBase.Register(recorder, NILogMessageLevel.Error))
        {
            var e = Assert.Throws<LicenseException>(() => new LicensedComponent());
            Assert.Equal(typeof(LicensedComponent), e.LicensedType);
            Assert.Contains("LicensedComponent is unlicensed.", recorder.Next().Message);
        }
    }
}
