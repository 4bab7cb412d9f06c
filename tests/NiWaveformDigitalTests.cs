/*
 * Tests digital waveforms, where each bit of a port byte becomes one signal's state in one sample.
 * It covers reading states by sample or by signal, converting a sample back to a number, and
 * testing against expected states. It also covers finding signals by name, refusing mismatched
 * widths or masks, and the timing of samples.
 */
using System;
using NationalInstruments;
using Xunit;

public class NiWaveformDigitalTests
{
    [Fact]
    public void DigitalWaveformJob()
    {
        var wf = DigitalWaveform.FromPort(new byte[] { 0x01, 0x82 });
        Assert.Equal(2, wf.Samples.Count);
        Assert.Equal(8, wf.Signals.Count);
        // 0x01 sets only bit 0, so signal 0 of sample 0 is up. 0x82 sets bits 1 and 7, which
        // leaves signal 0 down and signal 7 up in sample 1.
        Assert.Equal(DigitalState.ForceUp, wf.Samples[0].States[0]);
        Assert.Equal(DigitalState.ForceDown, wf.Samples[1].States[0]);
        Assert.Equal(DigitalState.ForceUp, wf.Signals[7].States[1]);
        Assert.True(wf.Samples[1].TryConvert(out long bus));
        Assert.Equal(0x82, bus);
        // Buffers are indexed by sample, then signal, so [1][7] is sample 1, signal 7.
        Assert.Equal(DigitalState.ForceUp, wf.GetBuffer(true)[1][7]);
        Assert.Equal(DigitalState.ForceDown, wf.GetBuffer(false)[1][0]);

        // Each row of the array is one port with its own mask. Mask 0x03 keeps two signals, and
        // the first sample of port 1 is 3, which sets bit 1.
        var ports = DigitalWaveform.FromPorts(new byte[,] { { 1, 0 }, { 3, 2 } }, new byte[] { 0xFF, 0x03 });
        Assert.Equal(2, ports[1].Signals.Count);
        Assert.Equal(DigitalState.ForceUp, ports[1].Samples[0].States[1]);

        var expected = wf.Clone();
        // Signal 7 of sample 1 is up but expected low, which is a failure. Signal 0 of sample 0 is
        // up and expected high, which is a match, so exactly one failure remains.
        expected.Samples[1].States[7] = DigitalState.CompareLow;
        expected.Samples[0].States[0] = DigitalState.CompareHigh;
        var result = wf.Test(expected);
        Assert.False(result.Success);
        var failure = Assert.Single(result.GetFailures());
        Assert.Equal(1, failure.SampleIndex);
        Assert.Equal(7, failure.SignalIndex);
        Assert.Equal(DigitalState.ForceUp, failure.ActualState);
        Assert.True(wf.Test(wf.Clone()).Success);
    }

    [Fact]
    public void SignalsAreFoundByNameAndMismatchedWidthsOrMasksAreRefused()
    {
        // The arguments are sample count, signal count and initial state.
        var wf = new DigitalWaveform(3, 4, DigitalState.ForceDown);
        wf.Signals[1].Name = "clock";
        Assert.Same(wf.Signals[1], wf.Signals["clock"]);
        Assert.Equal("clock", wf.Signals[1].Name);
        Assert.ThrowsAny<ArgumentException>(() => wf.Signals["data"]);
        // Waveforms with different signal counts cannot be tested against each other, and two
        // ports with only one mask are refused.
        Assert.ThrowsAny<ArgumentException>(() => wf.Test(new DigitalWaveform(3, 2)));
        Assert.ThrowsAny<ArgumentException>(() => DigitalWaveform.FromPorts(new byte[,] { { 1 }, { 2 } }, new byte[] { 0xFF }));
    }

    [Fact]
    public void PreciseSampleStampsCarryWholeSeconds()
    {
        var wf = new DigitalWaveform(3, 1);
        var t0 = new PrecisionDateTime(100.0);
        wf.PrecisionTiming = PrecisionWaveformTiming.CreateWithRegularInterval(PrecisionTimeSpan.FromSeconds(0.75), t0);
        // Sample 2 is two 0.75 s intervals after the start, which is 1.5 s.
        Assert.Equal(t0 + PrecisionTimeSpan.FromSeconds(1.5), wf.Samples[2].PrecisionTimeStamp);
    }
}
