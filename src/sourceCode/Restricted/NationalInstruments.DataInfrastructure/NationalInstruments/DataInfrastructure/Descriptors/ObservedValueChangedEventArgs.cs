namespace NationalInstruments.DataInfrastructure.Descriptors
{
    using NationalInstruments.Restricted;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    
    /// <summary>
    /// Provides data for the <see cref='NationalInstruments.DataInfrastructure.Descriptors.ObservedValueBase.ValueChanged'/> event.
    /// </summary>
    public sealed class ObservedValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Create metadata change args.
        /// </summary>
        public static readonly ObservedValueChangedEventArgs MetadataChange
            = new ObservedValueChangedEventArgs(EnumerableExtensions.EmptyArray<IBuffer>().ToReadOnlyCollection());

        /// <summary>
        /// This is empty only in MetadataChange. The public constructor rejects null, empty and
        /// null-element lists, and only the MetadataChange initializer passes an empty one to the
        /// private constructor.
        /// </summary>
        private readonly ReadOnlyCollection<IBuffer> _buffers;

        /// <summary>
        /// Validation is skipped here so the shared MetadataChange instance can hold an empty
        /// collection.
        /// </summary>
        private ObservedValueChangedEventArgs(ReadOnlyCollection<IBuffer> buffers)
        {
            _buffers = buffers;
        }
        
        /// <summary>
        /// Creates a new instance of ObservedValueChangedEventArgs.
        /// </summary>
        /// <param name="buffers">The buffers to initialize ObservedValueChangedEventArgs with.</param>
        public ObservedValueChangedEventArgs(IList<IBuffer> buffers)
            : this(Validation.GuardParam(buffers, "buffers")
                .NotNull()
                .NotEmpty()
                .NoNullElements()
                .Value.ToReadOnlyCollection())
        {
        }

        /// <summary>
        /// Gets the buffers associated with the change.
        /// </summary>
        public ReadOnlyCollection<IBuffer> Buffers
        {
            get
            {
                return _buffers;
            }
        }

        /// <summary>
        /// Converts the value of the current ObservedValueChangedEventArgs object to its equivalent string representation.
        /// </summary>
        /// <returns>A string representation of the current ObservedValueChangedEventArgs object.</returns>
        public override string ToString()
        {
            const string MetadataChangedStringFormat = "{0}: Metadata Change";
            const string BufferChangedStringFormat = "{0}: Buffers={1}";
            // An empty collection marks a metadata change, and that format ignores the count
            // argument. With two buffers the text ends in ": Buffers=2".
            string elementString = _buffers.Count > 0 ? BufferChangedStringFormat : MetadataChangedStringFormat;
            return elementString.FormatWithCurrentCulture(GetType().GetDisplayName(), _buffers.Count);
        }
    }
}
