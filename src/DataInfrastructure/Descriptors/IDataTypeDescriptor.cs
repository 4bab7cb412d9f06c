namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Marks a type that describes the operations of the data type <typeparamref name="TData"/>.
    /// </summary>
    /// <typeparam name="TData">The described data type.</typeparam>
    public interface IDataTypeDescriptor<TData>
    {
    }
}
