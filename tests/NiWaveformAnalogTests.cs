/*
 * Tests the analog waveform type: building from arrays, linear scaling, regular and irregular
 * timing, appending, copying samples, binary serialization and per-sample change events. RoundTrip
 * serializes a value and reads it back, so a test can compare the copy with the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using NationalInstruments;
using NationalInstruments.Restricted;
using Xunit;

public class NiWaveformAnalogTests
{
    static T RoundTrip<T>(T value)
    {
        var formatter = new BinaryFormatter();
        using (var stream = new MemoryStream())
        {
            formatter.Serialize(stream, value);
            // Writing leaves the stream at its end, so it is rewound before Deserialize reads from
            // the first byte.
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }
    }

    [Fact]
    public void AnalogWaveformJob()
    {
        // Each row of the 2D array becomes its own waveform, so rows[1] holds 4, 5, 6.
        var rows = AnalogWaveform<short>.FromArray2D(new short[,] { { 1, 2, 3 }, { 4, 5, 6 } });
        Assert.Equal(new short[] { 4, 5, 6 }, rows[1].GetRawData());

        var wf = AnalogWaveform<short>.FromArray1D(new short[] { 1, 2, 3 });
        // Linear mode with slope 2.0 and offset 0.5 maps raw 1 to 2*1+0.5 = 2.5 and raw 4 to 8.5.
        wf.ScaleMode = WaveformScaleMode.CreateLinearMode(2.0, 0.5);
        wf.ChannelName = "Dev1/ai0";
        wf.UnitDescription = "V";
        var start = new PrecisionDateTime(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        wf.PrecisionTiming = PrecisionWaveformTiming.CreateWithRegularInterval(PrecisionTimeSpan.FromMilliseconds(1), start);
        // Append is allowed under regular timing, and the new sample's stamp follows from the
        // interval.
        wf.Append(new short[] { 4 });

        Assert.Equal(new double[] { 2.5, 4.5, 6.5, 8.5 }, wf.GetScaledData());
        // Sample 3 lies three 1 ms intervals after the start, which is 0.003 s.
        Assert.Equal(0.003, (wf.GetPrecisionTimeStamps()[3] - start).TotalSeconds, 9);
        Assert.Equal(new short[] { 1, 2, 3, 4 }, wf.Samples.ToArray());
        Assert.Equal(4, wf.GetBuffer(true).Size);

        var copy = new AnalogWaveform<short>(2);
        // The arguments are source, source index, destination, destination index and count, so
        // samples 2 and 3 of wf go to the start of copy.
        AnalogWaveform<short>.CopySamples(wf, 2, copy, 0, 2);
        Assert.Equal(new short[] { 3, 4 }, copy.GetRawData());

        // The deserialized copy keeps the channel name, unit, scaling and timing.
        var back = RoundTrip(wf);
        Assert.Equal("Dev1/ai0", back.ChannelName);
        Assert.Equal("V", back.UnitDescription);
        Assert.Equal(wf.GetScaledData(), back.GetScaledData());
        Assert.Equal(wf.PrecisionTiming, back.PrecisionTiming);
    }

    [Fact]
    public void SampleWrittenByIndexRaisesChanged()
    {
        var analog = AnalogWaveform<double>.FromArray1D(new[] { 1.0, 2.0 });
        var complex = ComplexWaveform<ComplexDouble>.FromArray1D(new[] { new ComplexDouble(1, 2) });
        var changed = new List<int>();
        // Both services report the index of the written sample, and the list order shows that each
        // event arrives as its write happens.
        analog.GetService<IAnalogWaveformService2<double>>().Changed += (s, e) => changed.Add(e.SampleIndex);
        complex.GetService<IComplexWaveformService2<ComplexDouble>>().Changed += (s, e) => changed.Add(e.SampleIndex);
        analog.Samples[1] = 5.0;
        complex.Samples[0] = new ComplexDouble(3, 4);
        Assert.Equal(new[] { 1, 0 }, changed);
    }

    [Fact]
    public void IrregularTimingNeedsOneStampPerSampleAndForbidsAppend()
    {
        var wf = AnalogWaveform<double>.FromArray1D(new[] { 1.0, 2.0 });
        var t0 = new PrecisionDateTime(100.0);
        // Irregular timing must give one stamp per sample, so one stamp for two samples is
        // refused.
        Assert.Throws<InvalidOperationException>(() => wf.PrecisionTiming = PrecisionWaveformTiming.CreateWithIrregularInterval(new[] { t0 }));

        wf.PrecisionTiming = PrecisionWaveformTiming.CreateWithIrregularInterval(new[] { t0, t0 + PrecisionTimeSpan.FromSeconds(5) });
        Assert.Equal(t0 + PrecisionTimeSpan.FromSeconds(5), wf.GetPrecisionTimeStamps()[1]);
        // Under irregular timing, an append without stamps is refused because the new sample would
        // have no time.
        Assert.Throws<InvalidOperationException>(() => wf.Append(new[] { 3.0 }));
    }

    [Fact]
    public void OnlyNumericSampleTypesMakeAnalogWaveforms()
    {
        Assert.ThrowsAny<ArgumentException>(() => new AnalogWaveform<string>(1));
    }
}
