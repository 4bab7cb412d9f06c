using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

using Rst = NationalInstruments.Restricted;
using DI = NationalInstruments.DataInfrastructure;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Operations object for the Spectrum data type.
    /// </summary>
    /// <ni_API>
    /// Design Recommendation
    /// </ni_API>
    /// <typeparam name="TData">Data type of each element in the spectrum.</typeparam>
    public struct SpectrumDescriptor<TData> :
        IOpObservable<Spectrum<TData>>,
        IDataTypeDescriptor<Spectrum<TData>>
    {
        /// <summary>
        /// The order is fixed: index 0 is the frequency axis (double) and index 1 is the data
        /// (TData). Decompose emits buffers in this order, Compose indexes them by it, and
        /// BufferTypesAndSizesMatch validates against it.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> s_dimensionDataTypes =
            new[] { typeof(double), typeof(TData) }.ToReadOnlyCollection();

        /// <summary>
        /// Gets default value for the type.
        /// </summary>
        /// <returns>The empty spectrum.</returns>
        public Spectrum<TData> GetDefaultValue()
        {
            // The default is a spectrum with zero samples.
            return new Spectrum<TData>(0);
        }

        /// <summary>
        /// Returns the list of data buffer types only for all dimensions.
        /// </summary>
        /// <param name="value">The value to query about.</param>
        /// <param name="decomposeOption">The decompose option.</param>
        /// <returns>The list of dimension data types.</returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(Spectrum<TData> value, Trait decomposeOption)
        {
            // decomposeOption is not used. Every spectrum reports the same two types.
            Rst.Validation.NotNull(Rst.Validation.GuardParam(value, "value"));
            return s_dimensionDataTypes;
        }

        /// <summary>
        /// Decomposes a spectrum into its dimension values only.
        /// </summary>
        /// <param name="value">The value to decompose.</param>
        /// <param name="decomposeOption">The decompose option.</param>
        /// <returns>The list of dimensions.</returns>
        public IList<IBuffer> Decompose(
            Spectrum<TData> value,
            Trait decomposeOption)
        {
            Rst.Validation.NotNull(Rst.Validation.GuardParam(value, "value"));

            // The frequency axis is generated from StartFrequency and FrequencyIncrement, not
            // stored. It has one entry per sample, so both buffers have the same length.
            Buffer<double> xAxis = SequenceBufferPool.CreateIntervalBuffer(
                value.SampleCount, 
                Unit.None, 
                value.StartFrequency, 
                value.FrequencyIncrement);

            Buffer<TData> yAxis = value.GetBuffer( true );

            return new IBuffer[] { xAxis, yAxis };
        }

        /// <summary>
        /// Composes a Spectrum from its dimension axis values.
        /// </summary>
        /// <param name="dimensionValues">The dimensions of the value.</param>
        /// <param name="composeOption">The compose option that specifies the resulting value type.</param>
        /// <returns>The composed value.</returns>
        public Spectrum<TData> Compose(
            IList<IBuffer> dimensionValues,
            Trait composeOption)
        {
            // After this check there are exactly two non-null buffers whose types and sizes match
            // s_dimensionDataTypes, so the indexed casts below hold.
            Rst.Validation.NotNull(Rst.Validation.GuardParam(dimensionValues, "dimensionValues")).NoNullElements().BufferTypesAndSizesMatch(s_dimensionDataTypes);

            Buffer<TData> yAxis = dimensionValues[1].AssertType<Buffer<TData>>();
            // The data is copied into a new array. Later changes to the passed buffer do not reach
            // the spectrum.
            Spectrum<TData> value  = Spectrum<TData>.FromArray1D(yAxis.ToArray());

            Buffer<double> xAxis = dimensionValues[0].AssertType<Buffer<double>>();

            // An empty frequency axis leaves StartFrequency at whatever FromArray1D set.
            if(xAxis.Size > 0)
            {
                value.StartFrequency = xAxis[0];
            }

            // The increment comes only from the buffer's "Interval" named trait. The spacing of
            // the x values is never examined, so an axis without that trait keeps the default
            // increment.
            var xAxisInterval = (double?)NamedValueTrait.GetNamedValue(xAxis.Traits, TraitScope.BufferScope, "Interval");
            if(xAxisInterval != null)
            {
                value.FrequencyIncrement = xAxisInterval.Value;
            }

            return value;
        }

        /// <summary>
        /// Creates a ValueObserver object for this type that allows you to be 
        /// notified whenever the value changes.
        /// </summary>
        /// <param name="value">The value to initialize with.</param>
        /// <param name="decomposeOption">The decompose option to use when decomposing the value.</param>
        /// <returns>Returns an Observable object.</returns>
        public DI.Descriptors.IValueObserver<Spectrum<TData>> GetValueObserver(
            Spectrum<TData> value, 
            Trait decomposeOption)
        {
            // The subscribe callback returns its delegate as the cookie, and the unsubscribe
            // callback removes that same delegate. The two must stay paired.
            var observer = new ValueObserver<Spectrum<TData>>(
                this, 
                decomposeOption, 
                (@this, handler) => 
                    {
                        var specHandler = new EventHandler<Rst.SpectrumChangedEventArgs<TData>>(handler);
                        var serviceRef = @this.GetService<Rst.ISpectrumService<TData>>();
                        serviceRef.Changed += specHandler;
                        return specHandler; 
                    }, 
                (@this, cookie) => 
                    {
                        var specHandler = cookie.AssertType<EventHandler<Rst.SpectrumChangedEventArgs<TData>>>(); 
                        var serviceRef = @this.GetService<Rst.ISpectrumService<TData>>();
                        serviceRef.Changed -= specHandler;
                    },
                args => 
                {
                    var specArgs = args.AssertType<Rst.SpectrumChangedEventArgs<TData>>();
                    // Label-only changes are filtered out, so they never raise a value-changed
                    // notification.
                    return specArgs.ChangeType!= Rst.SpectrumChangeType.Label;
                });
            // The initial value is assigned after construction, once the subscription callbacks
            // exist.
            observer.ObservedValue = value;
            return observer;
        }

        /// <summary>
        /// String representation for Spectrum data type descriptor.
        /// </summary>
        /// <returns>Display name of this descriptor.</returns>
        public override string ToString()
        {
            return typeof(SpectrumDescriptor<TData>).GetDisplayName();
        }
    }
}
