using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Primitives;

// The data type descriptors this assembly implements: DataTypeDescriptors finds descriptors only through this list.
[assembly: AssemblyDataTypeDescriptors(
    typeof(BooleanDescriptor),
    typeof(ByteDescriptor),
    typeof(SByteDescriptor),
    typeof(Int16Descriptor),
    typeof(UInt16Descriptor),
    typeof(Int32Descriptor),
    typeof(UInt32Descriptor),
    typeof(Int64Descriptor),
    typeof(UInt64Descriptor),
    typeof(SingleDescriptor),
    typeof(DoubleDescriptor),
    typeof(StringDescriptor),
    typeof(TimeDescriptor),
    typeof(PrecisionTimeDescriptor),
    typeof(ComplexDoubleDescriptor),
    typeof(ComplexSingleDescriptor),
    typeof(ComplexInt16Descriptor),
    typeof(Array1DDescriptor<>),
    typeof(Array2DDescriptor<>),
    typeof(EnumerableDescriptor<,>),
    typeof(ObservableCollectionDescriptor<,>),
    typeof(DigitalSampleDescriptor),
    typeof(AnalogWaveformDescriptor<>),
    typeof(ComplexWaveformDescriptor<>),
    typeof(DigitalWaveformDescriptor),
    typeof(SpectrumDescriptor<>))]
