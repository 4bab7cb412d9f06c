using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;
using static NationalInstruments.Restricted.Validation;

namespace NationalInstruments.DataInfrastructure.Primitives
{
	/// <summary>
	/// Provides operations for <see cref="ObservableCollection{cellType}"/> types.
	/// </summary>
	/// <typeparam name="TCollection">The observable collection type.</typeparam>
	/// <typeparam name="TData">The type of the data contained in the collection.</typeparam>
	[SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals", Justification = "Phase 2: Pre-existing condition, code supressed as part of NIExternalCA9999070 suppression.")]
	public struct ObservableCollectionDescriptor<TCollection, TData>
		: IOpObservable<TCollection>
		where TCollection : class, INotifyCollectionChanged, IList<TData>
	{
		#region static properties and fields

		/// <summary>
		/// The order of these types is fixed: the int index dimension first, the TData data
		/// dimension second. Decompose emits buffers in this order, and Compose validates against
		/// it and reads the data at position 1. Each closed generic type holds its own copy.
		/// </summary>
		static readonly ReadOnlyCollection<Type> mt =
			new Type[] { typeof(int), typeof(TData) }.ToReadOnlyCollection();

		/// <summary>
		/// Built on the first Compose and reused for every later call with the same TCollection and
		/// TData.
		/// </summary>
		static Func<Buffer<TData>, object> composer;
		#endregion

		/// <summary>
		/// Gets the default value of <typeparamref name="TCollection"/>, which is an empty collection.
		/// </summary>
		/// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="GetDefaultValue_TCollection"]/*' />
		public TCollection GetDefaultValue()
		{
			// Both empty buffers match mt, so they pass Compose's validation. They are disposed
			// only after Compose has returned.
			using (var indexBuffer = BufferPool.GetEmptyBuffer<int>())
			using (var dataBuffer = BufferPool.GetEmptyBuffer<TData>())
				return Compose(new IBuffer[] { indexBuffer, dataBuffer }, null);
		}


		/// <summary>
		/// Returns the data types for each dimension.
		/// </summary>
		/// <param name="value">The value to be decomposed.</param>
		/// <param name="decomposeOption">The trait that defines the decomposition object to use when decomposing the value result.</param>
		/// <returns>Returns a ReadOnlyCollection of Type that represents the values for each decompose dimension
		/// if it is possible to represent the value completely using those dimensions; otherwise, null.</returns>
		/// <exception cref="ArgumentNullException">Value is null.</exception>
		public ReadOnlyCollection<Type> GetDimensionDataTypes(TCollection value, Trait decomposeOption)
		{
			// Null is rejected even though the returned types never depend on value.
			value.GuardParam("value").NotNull();
			return mt;
		}


		/// <summary>
		/// Converts a trimmed collection of values into an IEnumerable list of buffers.
		/// </summary>
		/// <param name="value">The value to be decomposed.</param>
		/// <param name="decomposeOption">The trait that defines the decomposition object to use when decomposing the value result.</param>
		/// <returns>An IEnumerable list of buffers containing the decomposed values.</returns>
		/// <exception cref="ArgumentNullException">Value is null.</exception>
		public IList<IBuffer> Decompose(TCollection value, Trait decomposeOption)
		{
			value.GuardParam("value").NotNull();

			// ToArray copies the elements in list order for the data buffer.
			var data = value.ToArray();

			// The index dimension is sized from value.Count, one entry per element.
			var indexBuffer = SequenceBufferPool.CreateIntervalBuffer(value.Count, Unit.None, 0, 1);
			indexBuffer.Traits.Add(IndexBufferTrait.Instance);

			var dataBuffer = BufferPool.Default.GetBuffer(data, Unit.None);

			// The order must match mt, index first and data second.
			return new IBuffer[] { indexBuffer, dataBuffer };
		}


		/// <summary>
		/// Combines multiple data buffers into a trimmed collection of values.
		/// </summary>
		/// <param name="dimensionValues">The buffers to combine into a collection of values.</param>
		/// <param name="composeOption">The trait that defines the composition options to use when composing the value.</param>
		/// <returns>A ObservableCollection of values composed from the data of the buffers.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="dimensionValues"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="dimensionValues"/> contains at least one null element.</exception>
		/// <exception cref="ArgumentException"><paramref name="dimensionValues"/> Dimension count does not equal 1.</exception>
		/// <exception cref="ArgumentException"><paramref name="dimensionValues"/> Buffer type does not match with required type.</exception>
		/// <exception cref="ArgumentException"><paramref name="dimensionValues"/> Buffers are not all of the same length.</exception>
		public TCollection Compose(IList<IBuffer> dimensionValues, Trait composeOption)
		{
			var guard = dimensionValues.GuardParam("dimensionValues").NotNull().NoNullElements();

			// Requires exactly the buffers described by mt, int then TData, of equal length.
			guard.BufferTypesAndSizesMatch(mt);

			composer = composer ?? CommonDescriptorOperations.GetCollectionComposer<TData, TCollection>();

			// The index buffer is validated, but only the data buffer feeds the composer.
			var dataBuffer = Validation.AssertType<Buffer<TData>>(dimensionValues[1]);
			// The cast throws InvalidCastException if the composer returns an object that is not a
			// TCollection.
			return (TCollection)composer(dataBuffer);
		}


		/// <summary>
		/// Gets an observer for <paramref name="value"/>. For observable collections, the observer
		/// will raise notification when the collection changes.
		/// </summary>
		/// <param name="value">The observable value to observe.</param>
		/// <param name="decomposeOption">The decomposition option to use in the case that
		/// the value observed value changes.</param>
		/// <returns>Returns the observer for <paramref name="value"/>.</returns>
		public IValueObserver<TCollection> GetValueObserver(TCollection value, Trait decomposeOption)
		{
			var observer = new ValueObserver<TCollection>(this, decomposeOption,
				subscribe: (obj, handler) =>
				{
					// The wrapper is returned so that unsubscribe receives and removes this same
					// delegate instance.
					var notification = new NotifyCollectionChangedEventHandler(handler);
					obj.CollectionChanged += notification;
					return notification;
				},
				unsubscribe: (obj, handler) =>
				{
					var notification = Validation.AssertType<NotifyCollectionChangedEventHandler>(handler);
					obj.CollectionChanged -= notification;
				},
				isDataChange: args =>
				{
					// Every CollectionChanged event counts as a data change, whatever its action.
					return true;
				});

			observer.ObservedValue = value;
			return observer;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
		public override string ToString() => GetType().GetDisplayName();
	}
}
