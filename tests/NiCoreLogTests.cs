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
            NILog.Message(NILogMessageLevel.Info, "NiCoreTest", "below the level");
            NILog.Message(NILogMessageLevel.Error, "NiCoreTest", "failed {0} times", 3);
            NILog.Message(NILogMessageLevel.Warning, "Other", "another category");
            NILog.Message(NILogMessageLevel.Warning, "NiCoreTest", "last");
            var message = recorder.Next();
            Assert.Equal(NILogMessageLevel.Error, message.Level);
            Assert.Equal("failed 3 times", message.Message);
            Assert.Equal("last", recorder.Next().Message);
        }
    }

    public sealed class EvalProvider : LicenseProviderBase
    {
        public override LicenseBase License { get; } = new EvalReleaseLicense(new[] { "Release" }, new[] { "Eval" }, "Analysis.lic", "15.0.0");
    }

    [LicenseProvider(typeof(EvalProvider))]
    public sealed class LicensedComponent
    {
        public LicensedComponent() => LicenseManager.Validate(typeof(LicensedComponent), this);
    }

    [Fact]
    public void UnlicensedClassIsRefusedAndTheRefusalLogged()
    {
        var recorder = new Recorder(typeof(LicenseException).FullName);
        using (NILoggerBase.Register(recorder, NILogMessageLevel.Error))
        {
            var e = Assert.Throws<LicenseException>(() => new LicensedComponent());
            Assert.Equal(typeof(LicensedComponent), e.LicensedType);
            Assert.Contains("LicensedComponent is unlicensed.", recorder.Next().Message);
        }
    }
}
