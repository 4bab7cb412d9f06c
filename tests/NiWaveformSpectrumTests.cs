/*
 * Tests spectra: appending and reading slices, and a round trip through the descriptor's Decompose
 * and Compose. It also loads data through the service interfaces of a spectrum and of a spectrum
 * collection, and checks the limits on frequencies and sample types.
 */
using System;
using NationalInstruments;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;
using Xunit;

public class NiWaveformSpectrumTests
{
    [Fact]
    public void SpectrumJob()
    {
        var spectrum = Spectrum<double>.FromArray1D(new[] { 1.0, 2.0, 3.0 });
        spectrum.StartFrequency = 100.0;
        spectrum.FrequencyIncrement = 0.5;
        spectrum.Append(new[] { 4.0 });
        // GetData(1, 2) reads two values from index 1 of 1, 2, 3, 4, and the appended value counts
        // in the size.
        Assert.Equal(new[] { 2.0, 3.0 }, spectrum.GetData(1, 2));
        Assert.Equal(4, spectrum.Samples.Size);

        var descriptor = (IOpObservable<Spectrum<double>>)DataTypeDescriptors.GetDescriptorInstance<Spectrum<double>>();
        // Decompose followed by Compose keeps both the data and the frequency settings.
        var composed = descriptor.Compose(descriptor.Decompose(spectrum, null), null);
        Assert.Equal(spectrum.GetData(), composed.GetData());
        Assert.Equal(100.0, composed.StartFrequency);
        Assert.Equal(0.5, composed.FrequencyIncrement);

        var service = (ISpectrumService<double>)((IServiceProvider)spectrum).GetService(typeof(ISpectrumService<double>));
        // LoadData replaces the contents with the two source values from index 1, which are 8 and
        // 7.
        service.LoadData(new[] { 9.0, 8.0, 7.0 }, 1, 2);
        Assert.Equal(new[] { 8.0, 7.0 }, spectrum.GetData());

        var collection = new SpectrumCollection<double>();
        var collectionService = (ISpectrumCollectionService<double>)((IServiceProvider)collection).GetService(typeof(ISpectrumCollectionService<double>));
        // Six values are split into three spectra of two each, and collection[0, 2] returns the
        // third, 5 and 6.
        collectionService.LoadData(new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0 }, 3, 1, 2);
        Assert.Equal(3, collection.Count);
        Assert.Equal(new[] { 5.0, 6.0 }, collection[0, 2].GetData());
    }

    [Fact]
    public void FrequenciesMustBeFiniteAndIncrementsNotNegative()
    {
        var spectrum = new Spectrum<float>(2);
        // A NaN start frequency is refused, as are a negative increment and an int sample type.
        Assert.ThrowsAny<ArgumentException>(() => spectrum.StartFrequency = double.NaN);
        Assert.ThrowsAny<ArgumentException>(() => spectrum.FrequencyIncrement = -1.0);
        Assert.ThrowsAny<ArgumentException>(() => new Spectrum<int>(1));
    }
}
