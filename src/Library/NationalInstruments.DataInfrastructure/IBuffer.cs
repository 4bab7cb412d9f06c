using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// A read-only buffer of samples of one data type, with a unit and traits.
    /// </summary>
    public interface IBuffer : IIndicateDisposed
    {
        /// <summary>Gets the type of the samples.</summary>
        Type DataType { get; }

        /// <summary>Gets the unit of the samples.</summary>
        Unit Unit { get; }

        /// <summary>Gets the number of samples.</summary>
        int Size { get; }

        /// <summary>Gets the traits of the buffer.</summary>
        TraitSet Traits { get; }

        /// <summary>Gets a readable buffer of the same samples.</summary>
        IBuffer GetReadable();

        /// <summary>Gets a readable buffer of the same samples, filtering the traits.</summary>
        IBuffer GetReadable(Func<Trait, Trait> traitFilter);

        /// <summary>Gets a buffer of part of the samples.</summary>
        IBuffer Slice(int startIndex, int length);

        /// <summary>Gets a buffer of part of the samples, filtering the traits.</summary>
        IBuffer Slice(int startIndex, int length, Func<Trait, Trait> traitFilter);
    }
}
