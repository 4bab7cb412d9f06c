using System;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Observes a value and raises <see cref="ObservedValueChanged"/> when the value changes.
    /// </summary>
    /// <typeparam name="TData">The type of the observed value.</typeparam>
    public interface IValueObserver<TData>
    {
        /// <summary>Gets or sets the observed value.</summary>
        TData ObservedValue { get; set; }

        /// <summary>Gets the option used to decompose the changed value.</summary>
        Trait DecomposeOption { get; }

        /// <summary>Occurs when the observed value changes.</summary>
        event EventHandler<ObservedValueChangedEventArgs> ObservedValueChanged;
    }
}
