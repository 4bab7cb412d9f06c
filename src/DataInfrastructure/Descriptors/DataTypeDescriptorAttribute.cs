using System;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// This attribute specifies a custom descriptor for a data type.
    /// Instances of the data type (and instances of classes that derive from
    /// that data type) will use the new descriptor instead of the
    /// default descriptor.
    /// For example:
    /// [DataTypeDescriptor(typeof(DataTypeDescriptorTest.DerivedTestDataTypeDescriptor))]
    /// public class DerivedTestData : TestData
    /// As another example, see the DoubleWaveformFusedDataTypeDescriptor class in the
    /// WaveformProcessing project.  The DoubleWaveformFused class uses this attribute
    /// to specify that it uses the DoubleWaveformFusedDataTypeDescriptor class instead
    /// of the DefaultDataTypeDescriptor class.
    /// 
    /// Note: this descriptor applies to the type, not to parameters.
    /// For example, if data "DerivedData" has a property "ChildPropFoo" with type "Foo",
    /// and "Foo" is marked with the DataTypeDescriptor attribute, "Foo"'s
    /// descriptor is not going to be used when building "DerivedData's" descriptor.
    /// "DerivedData" will use the default descriptor for the "ChildPropFoo" property.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class DataTypeDescriptorAttribute : Attribute
    {
        private readonly Type _descriptorType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeDescriptorAttribute"/> class.
        /// </summary>
        /// <param name="descriptorType">Type of the descriptor.</param>
        public DataTypeDescriptorAttribute(Type descriptorType)
        {
            _descriptorType = descriptorType;
        }

        /// <summary>
        /// The DataTypeDescriptor type.
        /// </summary>
        /// <value>
        /// A type which extends DataTypeDescriptor.
        /// </value>
        public Type DescriptorType
        {
            get { return _descriptorType; }
        }
    }
}
