/*
 * Tests the complex waveform type: building from arrays, default scaling, irregular timing with
 * stamped appends, real and magnitude views, sample copying, binary serialization, and which
 * sample types are accepted.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using NationalInstruments;
using Xunit;

public class NiWaveformComplexTests
{
    [Fact]
    public void ComplexWaveformJob()
    {
        var rows = ComplexWaveform<ComplexInt16>.FromArray2D(new[,] { { new ComplexInt16(1, 1) }, { new ComplexInt16(2, -2) } });
        Assert.Equal(new ComplexInt16(2, -2), rows[1].GetRawData()[0]);

        var wf = ComplexWaveform<ComplexInt16>.FromArray1D(new[] { new ComplexInt16(1, 2), new ComplexInt16(3, 4) });
        // A new waveform shares the single None scale mode instance.
        Assert.Same(ComplexWaveformScaleMode.None, wf.ScaleMode);
        wf.ChannelName = "IQ";
        wf.UnitDescription = "V";
        var t0 = new PrecisionDateTime(10.0);
        wf.PrecisionTiming = PrecisionWaveformTiming.CreateWithIrregularInterval(new[] { t0, t0 + PrecisionTimeSpan.FromSeconds(1) });
        // Under irregular timing, an append works when each new sample brings its own stamp,
        // unlike the analog append without stamps.
        wf.Append(new[] { new ComplexInt16(5, 6) }, new[] { t0 + PrecisionTimeSpan.FromSeconds(4) });

        // With no scaling, the scaled data equals the raw parts widened to ComplexDouble.
        Assert.Equal(new[] { new ComplexDouble(1, 2), new ComplexDouble(3, 4), new ComplexDouble(5, 6) }, wf.GetScaledData());
        Assert.Equal(t0 + PrecisionTimeSpan.FromSeconds(4), wf.GetPrecisionTimeStamps()[2]);
        Assert.Equal(new[] { 1.0, 3.0, 5.0 }, wf.GetRealDataArray(true));
        Assert.Equal(new ComplexInt16(3, 4), wf.Samples.ElementAt(1));
        Assert.Equal(3, wf.GetBuffer(true).Size);

        var copy = new ComplexWaveform<ComplexInt16>(1);
        // Copies one sample from source index 2 into destination index 0.
        ComplexWaveform<ComplexInt16>.CopySamples(wf, 2, copy, 0, 1);
        Assert.Equal(new ComplexInt16(5, 6), copy.GetRawData()[0]);

        var formatter = new BinaryFormatter();
        var stream = new MemoryStream();
        formatter.Serialize(stream, wf);
        // The stream is rewound so deserialization starts at the first byte written.
        stream.Position = 0;
        var back = (ComplexWaveform<ComplexInt16>)formatter.Deserialize(stream);
        Assert.Equal("IQ", back.ChannelName);
        Assert.Equal(wf.GetScaledData(), back.GetScaledData());
        Assert.Equal(wf.PrecisionTiming, back.PrecisionTiming);
    }

    [Fact]
    public void PolarValuesOfInt16SamplesAndRealSampleTypesAreRefused()
    {
        var wf = ComplexWaveform<ComplexInt16>.FromArray1D(new[] { new ComplexInt16(3, 4) });
        // Magnitude is refused for ComplexInt16 samples but given for ComplexDouble, where (3, 4)
        // has magnitude 5, the square root of 9 plus 16.
        Assert.Throws<NotSupportedException>(() => wf.GetMagnitudeDataArray(false));
        Assert.Equal(5.0, ComplexWaveform<ComplexDouble>.FromArray1D(new[] { new ComplexDouble(3, 4) }).GetMagnitudeDataArray(true)[0]);
        // A real sample type cannot make a complex waveform.
        Assert.ThrowsAny<ArgumentException>(() => new ComplexWaveform<double>(1));
    }
}
