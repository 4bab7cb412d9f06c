namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Transforms a value, telling whether the transform succeeded.
    /// </summary>
    public delegate bool TryTransform<in TData, TResult>(TData value, out TResult result);
}
