using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;
namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Represents an ordered set of datum that can be read from and transformed.
	/// </summary>
	/// <remarks>This type is thread safe for read access.</remarks>
	[DebuggerTypeProxy(typeof(BufferDebugView))]
	public sealed class Buffer<TData> : IBuffer, IList<TData>
	{
		private readonly int _token;
		private readonly Unit _unit;
		private readonly int _size;
		private readonly TraitSet _traits;
		private RawDataStore<TData> _data;
		private TData[] _underlyingArray;

		internal Buffer(RawDataStore<TData> dataStore, Unit unit)
			: this(dataStore, unit, Enumerable.Empty<Trait>())
		{
		}

		internal Buffer(RawDataStore<TData> dataStore, Unit unit, IEnumerable<Trait> traits)
		{
			Validation.NotNull(Validation.GuardParam(dataStore, "dataStore"));
			Validation.NotNull(Validation.GuardParam(unit, "unit"));
			Validation.NotNull(Validation.GuardParam(traits, "traits"));

			_data = dataStore;
			_token = dataStore.GetVerifier();
			_size = dataStore.Size;
			_unit = unit;
			_traits = TraitSet.Create(this, traits);
			_underlyingArray = dataStore.TryGetUnderlyingArrayForIndexer();
		}

		/// <summary>
		/// Gets the <see cref="Type"/> of the members of the <see cref="Buffer{TData}"/>.
		/// </summary>
		public Type DataType
		{
			get { return typeof(TData); }
		}

		/// <summary>
		/// Gets the display <see cref="Unit"/> of the <see cref="Buffer{TData}"/>.
		/// </summary>
		public Unit Unit
		{
			get { return _unit; }
		}

		/// <summary>
		/// Gets the <see cref="TData"/> at the specified <see cref="Buffer{TData}"/> index.
		/// </summary>
		/// <param name="index">The index of the datum to get.</param>
		public TData this[int index]
		{
			get
			{
				// Throw if the store is disposed and penalize invalid reads being high cost.
				if (!_data.IsVolatile)
					return _data[index];
				else
					return RawDataStore<TData>.VerifiedRead(ref _data, index, _token);
			}
		}

		/// <summary>
		/// Gets the number of datum in the <see cref="Buffer{TData}"/>.
		/// </summary>
		public int Size
		{
			get { return _size; }
		}

		/// <summary>
		/// Gets the <see cref="Trait"/> set of the <see cref="Buffer{TData}"/>.
		/// </summary>
		public TraitSet Traits
		{
			get { return _traits; }
		}

		#region Object

		/// <summary>
		/// ToString is accessible after disposal.
		/// </summary>
		[AccessibleAfterDispose]
		public override string ToString()
		{
			// Get display information from data store.
			string storeDisplayInformation = _data.DebugInfo;

			bool storeHasInfo = !String.IsNullOrEmpty(storeDisplayInformation);
			bool hasUnit = _unit != Unit.None;

			string format;
			if (hasUnit && storeHasInfo)
			{
				format = "{0}: Size={1}, Unit={2}, {3}";
			}
			else if (hasUnit)
			{
				format = "{0}: Size={1}, Unit={2}";
			}
			else if (storeHasInfo)
			{
				format = "{0}: Size={1}, {3}";
			}
			else
			{
				format = "{0}: Size={1}";
			}

			object[] args = new object[4];
			args[0] = GetType().GetDisplayName();
			args[1] = _size;
			args[2] = _unit;
			args[3] = storeDisplayInformation;
			return format.FormatWithCurrentCulture(args);
		}

		#endregion

		#region IBuffer

		IBuffer IBuffer.GetReadable()
		{
			return GetReadable();
		}

		IBuffer IBuffer.GetReadable(Func<Trait, Trait> traitFilter)
		{
			return GetReadable(traitFilter);
		}

		IBuffer IBuffer.Slice(int startIndex, int length)
		{
			return Slice(startIndex, length);
		}

		IBuffer IBuffer.Slice(int startIndex, int length, Func<Trait, Trait> traitFilter)
		{
			return Slice(startIndex, length, traitFilter);
		}

		#endregion

		#region IEnumerable<TData>

		private IEnumerator<TData> GetEnumeratorCore()
		{
			for (Int32 i = 0; i < _size; ++i)
				yield return this[i];
		}

		/// <inheritdoc/>
		public IEnumerator<TData> GetEnumerator()
		{
			lock (_data)
			{
				VerifyState();
			}
			return GetEnumeratorCore();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region IList

		bool ICollection<TData>.IsReadOnly
		{
			get { return true; }
		}

		int ICollection<TData>.Count
		{
			get { return _size; }
		}

		TData IList<TData>.this[int index]
		{
			get { return this[index]; }
			set { throw ExceptionBuilderBase.NotSupported(); }
		}

		/// <summary>
		/// Determines whether the <see cref="Buffer{TData}"/> contains the specified datum.
		/// </summary>
		/// <param name="item">The datum to locate.</param>
		/// <returns>True if <paramref name="item"/> is found; otherwise, false.</returns>
		public bool Contains(TData item)
		{
			lock (_data)
			{
				VerifyState();
				return _data.IndexOf(item) >= 0;
			}
		}

		/// <summary>
		/// Gets the index of the first occurrence of the specified datum in the <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <param name="item">The datum to locate.</param>
		/// <returns>The index of <paramref name="item"/>, or a negative value if it is not found.</returns>
		public int IndexOf(TData item)
		{
			lock (_data)
			{
				VerifyState();
				return _data.IndexOf(item);
			}
		}

		void ICollection<TData>.Add(TData item)
		{
			throw ExceptionBuilderBase.NotSupported();
		}

		void ICollection<TData>.Clear()
		{
			throw ExceptionBuilderBase.NotSupported();
		}

		bool ICollection<TData>.Remove(TData item)
		{
			throw ExceptionBuilderBase.NotSupported();
		}

		void IList<TData>.Insert(int index, TData item)
		{
			throw ExceptionBuilderBase.NotSupported();
		}

		void IList<TData>.RemoveAt(int index)
		{
			throw ExceptionBuilderBase.NotSupported();
		}

		#endregion

		#region Queries
		/// <summary>
		/// Gets a <see cref="Buffer{TData}"/> containing the same data as the current <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <returns>A new <see cref="Buffer{TData}"/> containing the same data as the current <see cref="Buffer{TData}"/>.
		/// </returns>
		public Buffer<TData> GetReadable()
		{
			return GetReadable(null);
		}

		/// <summary>
		/// Gets a <see cref="Buffer{TData}"/> containing the same data as the current <see cref="Buffer{TData}"/>
		/// with traits transformed through the <paramref name="traitFilter"/>.
		/// </summary>
		/// <param name="traitFilter">The function to apply to the traits of the current <see cref="Buffer{TData}"/>.</param>
		/// <returns>A new <see cref="Buffer{TData}"/> containing the same data as the current <see cref="Buffer{TData}"/>,
		/// but with transformed <see cref="Trait"/>'s.</returns>
		public Buffer<TData> GetReadable(Func<Trait, Trait> traitFilter)
		{
			lock (_data)
			{
				VerifyState();
				IEnumerable<Trait> traits = GetFilteredTraits(traitFilter);
				_data.AddReference();
				Buffer<TData> readable = new Buffer<TData>(_data, _unit, traits);

				return readable;
			}
		}

		/// <summary>
		/// Gets a <see cref="WritableBuffer{TData}"/> containing a copy of the data of the current <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <returns>A new <see cref="WritableBuffer{TData}"/> containing a copy of the data of the
		/// current <see cref="Buffer{TData}"/>.</returns>
		/// <remarks>Any writable <see cref="Trait"/>'s are preserved in the new <see cref="WritableBuffer{TData}"/>.</remarks>
		public WritableBuffer<TData> GetWritable()
		{
			lock (_data)
			{
				VerifyState();
				IEnumerable<Trait> writableTraits = _traits.GetTraits<Trait>().Where(
					t => t.Scope.IsStreamScope || t.Scope.IsBufferScope
					);
				TraitSetBuilder builder = new TraitSetBuilder(writableTraits);
				RawDataStore<TData> newData = _data.Copy();
				VerifyState();

				return new WritableBuffer<TData>(newData, _unit, builder);
			}
		}

		/// <summary>
		/// Gets a <see cref="WritableBuffer{TData}"/> containing a copy of the data of current <see cref="Buffer{TData}"/>
		/// and <b>disposes</b> the current <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <returns>A <see cref="WritableBuffer{TData}"/> containing the data of the current <see cref="Buffer{TData}"/>.</returns>
		/// <remarks>Any writable <see cref="Trait"/>'s are preserved in the new <see cref="WritableBuffer{TData}"/>.</remarks>
		public WritableBuffer<TData> MakeWritable()
		{
			lock (_data)
			{
				VerifyState();
				using (this)
				{
					IEnumerable<Trait> writableTraits = _traits.GetTraits<Trait>().Where(
						t => t.Scope.IsStreamScope || t.Scope.IsBufferScope
						);
					TraitSetBuilder builder = new TraitSetBuilder(writableTraits);
					RawDataStore<TData> newData = _data.Copy();
					VerifyState();

					return new WritableBuffer<TData>(newData, _unit, builder);
				}
			}
		}

		/// <summary>
		/// Creates a new <see cref="Buffer{TData}"/> from a contiguous subset of the data in the current <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <param name="startIndex">The position on the current <see cref="Buffer{TData}"/> to begin
		/// reading datum from.</param>
		/// <param name="length">The number of datum to read from the current <see cref="Buffer{TData}"/> beginning
		/// at <paramref name="startIndex"/>.</param>
		/// <returns>A new <see cref="Buffer{TData}"/> containing a subset of the data of the current
		/// <see cref="Buffer{TData}"/>.</returns>
		public Buffer<TData> Slice(int startIndex, int length)
		{
			return Slice(startIndex, length, null);
		}

		/// <summary>
		/// Creates a new <see cref="Buffer{TData}"/> from a contiguous subset of the data in the current
		/// <see cref="Buffer{TData}"/>, applying the specified transformation function to the <see cref="Trait"/>s
		/// associated with the current <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <param name="startIndex">The position on the current <see cref="Buffer{TData}"/> to begin
		/// reading datum from.</param>
		/// <param name="length">The number of datum to read from the current <see cref="Buffer{TData}"/> beginning
		/// at <paramref name="startIndex"/>.</param>
		/// <param name="traitFilter">A function that takes a <see cref="Trait"/> and returns a transformed <see cref="Trait"/>
		/// for the destination <see cref="Buffer{TData}"/> of sliced data.</param>
		/// <returns>A new <see cref="Buffer{TData}"/> containing a subset of the data of the current
		/// <see cref="Buffer{TData}"/>.</returns>
		public Buffer<TData> Slice(int startIndex, int length, Func<Trait, Trait> traitFilter)
		{
			lock (_data)
			{
				VerifyState();
				TraitScope newScope = new TraitScope(startIndex, length);
				// Compute the traits starting with scope, traits that aren't sliceable are assumed to translate down to the
				// start of the new buffer.  The traitFilter is applied to each to allow the caller to modify the result.
				IEnumerable<Trait> traits = Traits.Slice(newScope, -startIndex, true, traitFilter);

				// The original trait set holds references to this buffer, which means we can't keep it around.
				// Slice the data store to create a new data store which doesn't have any references.
				RawDataStore<TData> sliced = _data.Slice(startIndex, length);
				VerifyState();

				return new Buffer<TData>(sliced, Unit, traits);
			}
		}

		/// <summary>
		/// Combines the current <see cref="Buffer{TData}"/> with <paramref name="other"/> <see cref="Buffer{TData}"/>
		/// using the specified <see cref="Unit"/>.
		/// </summary>
		/// <remarks>The new <see cref="Buffer{TData}"/> contains the data of the original <see cref="Buffer{TData}"/>
		/// followed by the data of the <paramref name="other"/> <see cref="Buffer{TData}"/>.</remarks>
		/// <param name="other">The <see cref="Buffer{TData}"/> to combine with.</param>
		/// <param name="unit">The <see cref="Unit"/> of the resulting <see cref="Buffer{TData}"/>.</param>
		/// <returns>A new <see cref="Buffer{TData}"/> containing the data of both the current
		/// <see cref="Buffer{TData}"/> and the <paramref name="other"/> <see cref="Buffer{TData}"/>.</returns>
		public Buffer<TData> Join(Buffer<TData> other, Unit unit)
		{
			return Join(other, unit, null);
		}

		/// <summary>
		/// Combines the current <see cref="Buffer{TData}"/> with <paramref name="other"/> <see cref="Buffer{TData}"/>
		/// using the specified <see cref="Unit"/> and <see cref="Trait"/> transformation.
		/// </summary>
		/// <remarks>The new <see cref="Buffer{TData}"/> contains the data of the original <see cref="Buffer{TData}"/>
		/// followed by the data of the <paramref name="other"/> <see cref="Buffer{TData}"/>.</remarks>
		/// <param name="other">The <see cref="Buffer{TData}"/> to combine with.</param>
		/// <param name="unit">The <see cref="Unit"/> of the resulting <see cref="Buffer{TData}"/>.</param>
		/// <param name="traitFilter">A function to transform the <see cref="Trait"/>s of the current <see cref="Buffer{TData}"/>
		/// and the <paramref name="other"/> <see cref="Buffer{TData}"/>.</param>
		/// <returns>A new <see cref="Buffer{TData}"/> containing the data of both the current
		/// <see cref="Buffer{TData}"/> and the <paramref name="other"/> <see cref="Buffer{TData}"/>.</returns>
		public Buffer<TData> Join(Buffer<TData> other, Unit unit, Func<Trait, Trait> traitFilter)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(other, "other"));
				Validation.NotNull(Validation.GuardParam(unit, "unit"));
			}
			// The static Join locks each buffer's store in turn; holding this store's lock across it would deadlock with other.Join(this).
			return Join(new[] { this, other }, unit, traitFilter);
		}

		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/>
		/// instance using the provided <paramref name="transformer"/> function.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="unit">The display <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traits">The <see cref="Trait"/>s of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		public Buffer<TResult> Transform<TResult>(Func<TData, TResult> transformer, Unit unit, IEnumerable<Trait> traits)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(transformer, "transformer"));
				Validation.NotNull(Validation.GuardParam(unit, "unit"));
				Validation.NotNull(Validation.GuardParam(traits, "traits"));

				RawDataStore<TResult> transformed = _data.Transform(transformer);
				VerifyState();

				return new Buffer<TResult>(transformed, unit, traits);
			}
		}


		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/>
		/// instance using the provided <paramref name="traitFilter"/> function.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="unit">The display <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traitFilter">A function that transforms the <see cref="Trait"/>s of the current
		/// <see cref="Buffer{TData}"/> for the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		public Buffer<TResult> Transform<TResult>(Func<TData, TResult> transformer, Unit unit, Func<Trait, Trait> traitFilter)
		{
			IEnumerable<Trait> traits = GetFilteredTraits(traitFilter);
			return Transform(transformer, unit, traits);
		}

		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> using the zero-based index of each datum in
		/// the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/> instance using the provided
		/// <paramref name="transformer"/> function.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="unit">The display <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traits">The <see cref="Trait"/>s of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		public Buffer<TResult> Transform<TResult>(Func<TData, Int32, TResult> transformer, Unit unit, IEnumerable<Trait> traits)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(transformer, "transformer"));
				Validation.NotNull(Validation.GuardParam(unit, "unit"));
				Validation.NotNull(Validation.GuardParam(traits, "traits"));

				RawDataStore<TResult> transformed = _data.Transform(transformer);
				VerifyState();
				return new Buffer<TResult>(transformed, unit, traits);
			}
		}

		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> using the zero-based index of each datum in
		/// the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/> instance using the provided
		/// <paramref name="traitFilter"/> function.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="unit">The display <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traitFilter">A function that transforms the <see cref="Trait"/>s of the current
		/// <see cref="Buffer{TData}"/> for the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		public Buffer<TResult> Transform<TResult>(Func<TData, Int32, TResult> transformer, Unit unit, Func<Trait, Trait> traitFilter)
		{
			IEnumerable<Trait> traits = GetFilteredTraits(traitFilter);
			return Transform(transformer, unit, traits);
		}

		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/> instance from the
		/// provided <paramref name="transformer"/> function. When <paramref name="transformer"/> throws an exception, the
		/// <paramref name="fallbackResult"/> value is used as the result.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="fallbackResult">The value to use as a result if there is the <paramref name="transformer"/> throws an exception.</param>
		/// <param name="unit">The new <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traits">The <see cref="Trait"/>s of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		/// <remarks>
		/// When <paramref name="transformer"/> fails, the index of the failing datum is recorded in a
		/// <see cref="NamedIndicesTrait"/> named "Invalid Samples" on the new <see cref="Buffer{TResult}"/> instance,
		/// and the <paramref name="fallbackResult"/> is used as the result.
		/// </remarks>
		public Buffer<TResult> Transform<TResult>(TryTransform<TData, TResult> transformer, TResult fallbackResult, Unit unit, IEnumerable<Trait> traits)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(transformer, "transformer"));
				Validation.NotNull(Validation.GuardParam(unit, "unit"));
				Validation.NotNull(Validation.GuardParam(traits, "traits"));

				IList<Int32> failures = NamedIndicesTrait.GetAllIndices(_traits, "Invalid Samples");
				RawDataStore<TResult> transformed = _data.TryTransform(transformer, fallbackResult, failures);

				VerifyState();

				Buffer<TResult> destination;
				if (failures.Count != 0)
				{
					destination = new Buffer<TResult>(transformed, unit, traits.Where(AcceptsInvalidSamples));
					destination.Traits.Add(new NamedIndicesTrait(new TraitScope(0, _size), "Invalid Samples", failures));
				}
				else
				{
					destination = new Buffer<TResult>(transformed, unit, traits);
				}

				return destination;
			}
		}

		/// <summary>
		/// Transforms data from the current <see cref="Buffer{TData}"/> and creates a new <see cref="Buffer{TResult}"/> instance using the provided
		/// <paramref name="traitFilter"/> function. When <paramref name="transformer"/> throws an exception, the
		/// <paramref name="fallbackResult"/> value is used as the result.
		/// </summary>
		/// <typeparam name="TResult">The data type of the destination <see cref="Buffer{T}"/> instance from the function.</typeparam>
		/// <param name="transformer">A function to apply to each datum in the current <see cref="Buffer{TData}"/>.</param>
		/// <param name="fallbackResult">The value to use as a result if there is the <paramref name="transformer"/> throws an exception.</param>
		/// <param name="unit">The new <see cref="Unit"/> of the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <param name="traitFilter">A function that transforms the <see cref="Trait"/>s of the current
		/// <see cref="Buffer{TData}"/> for the new <see cref="Buffer{TResult}"/> instance.</param>
		/// <returns>A new <see cref="Buffer{TResult}"/> containing the transformed data.</returns>
		/// <remarks>
		/// When <paramref name="transformer"/> fails, the index of the failing datum is recorded in a
		/// <see cref="NamedIndicesTrait"/> named "Invalid Samples" on the new <see cref="Buffer{TResult}"/> instance,
		/// and the <paramref name="fallbackResult"/> is used as the result.
		/// </remarks>
		public Buffer<TResult> Transform<TResult>(TryTransform<TData, TResult> transformer, TResult fallbackResult, Unit unit, Func<Trait, Trait> traitFilter)
		{
			IEnumerable<Trait> traits = GetFilteredTraits(traitFilter);
			return Transform(transformer, fallbackResult, unit, traits);
		}

		#endregion

		#region CopyTo

		/// <summary>
		/// Copies the entire <see cref="Buffer{TData}"/> to the specified <paramref name="array"/>,
		/// beginning at the <paramref name="arrayIndex"/> element.
		/// </summary>
		/// <param name="array">A <see cref="Array"/> of type <see cref="TData"/> to which data
		/// will be copied.</param>
		/// <param name="arrayIndex">The index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo(TData[] array, int arrayIndex)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(array, "array"));
				Validation.CopyToSufficientSize(Validation.NonNegative(Validation.GuardParam(arrayIndex, "arrayIndex")),
					array.Length, _size, "Destination size and index must be large enough to hold all copied elements.");

				_data.CopyTo(array, arrayIndex);
				VerifyState();
			}
		}

		/// <summary>
		/// Copies <paramref name="length"/> data from the current <see cref="Buffer{TData}"/> to the
		/// <see cref="WritableBuffer{TData}"/> specified by <paramref name="destination"/>.
		/// </summary>
		/// <param name="sourceIndex">The zero-based index within the current <see cref="Buffer{TData}"/> from which
		/// to start copying.</param>
		/// <param name="destination">A <see cref="WritableBuffer{TData}"/> to which data will be copied.</param>
		/// <param name="destinationIndex">The zero-based index within <paramref name="destination"/> where copying
		/// will begin.</param>
		/// <param name="length">The number of datum to copy.</param>
		public void CopyTo(Int32 sourceIndex, WritableBuffer<TData> destination, Int32 destinationIndex, Int32 length)
		{
			lock (_data)
			{
				VerifyState();

				Validation.NotNull(Validation.GuardParam(destination, "destination"));
				ValidationExtensions.CopyToValid(sourceIndex, _size, destinationIndex, destination.Size, length);

				_data.CopyTo(sourceIndex, destination.GetDataStore(), destinationIndex, length);
				VerifyState();
			}
		}

		#endregion

		#region Array Indexer

		/// <summary>
		/// Attempts to get an <see cref="ArrayDataStoreIndexer" /> for this <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <returns>Returns null when indexer is not supported.</returns>
		public ArrayDataStoreIndexer? TryGetArrayIndexer()
		{
			lock (_data)
			{
				VerifyState();
				var arrayIndexer = _underlyingArray == null ? default(ArrayDataStoreIndexer?) : new ArrayDataStoreIndexer(this);
				return arrayIndexer;
			}
		}

		/// <summary>
		/// Provides fast data access by direct array indexing into the underlying data of a <see cref="Buffer{TData}"/>.
		/// </summary>
		/// <remarks>This struct does not size check your arrays. You must do so manually.</remarks>
		public struct ArrayDataStoreIndexer
		{
			private readonly Buffer<TData> _parent;

			internal ArrayDataStoreIndexer(Buffer<TData> parent)
			{
				_parent = parent;
			}

			/// <summary>
			/// Gets the datum at the specified <see cref="Buffer{TData}"/> index.
			/// </summary>
			/// <param name="index">The index of the datum to get.</param>
			public TData this[Int32 index]
			{
				get { return _parent._underlyingArray[index]; }
			}

			/// <summary>
			/// Gets the number of datum in the <see cref="Buffer{TData}"/>.
			/// </summary>
			public Int32 Size
			{
				get { return _parent._underlyingArray.Length; }
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Gets a value indicating the current <see cref="Buffer{TData}"/> has been disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				lock (_data)
				{
					return IsDisposedUnderLock();
				}
			}
		}

		/// <summary>
		/// Disposes the <see cref="Buffer{TData}"/> when all references are disposed of.
		/// </summary>
		/// <remarks>It is not safe to use the <see cref="Buffer{TData}"/> from within an enumerator.</remarks>
		public void Dispose()
		{
			lock (_data)
			{
				if (!IsDisposedUnderLock())
				{
					_underlyingArray = null;
					RawDataStore.Dispose(ref _data, _token);
				}
			}
		}

		private bool IsDisposedUnderLock()
		{
			return (_data is DisposedRawDataStore<TData>) || !RawDataStore.Verify(ref _data, _token);
		}

		private void VerifyState()
		{
			if (IsDisposedUnderLock())
			{
				_underlyingArray = null;
				_data.Touch();
			}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Gets the <see cref="RawDataStore{T}"/> associated with the buffer.
		/// </summary>
		internal RawDataStore<TData> GetDataStore()
		{
			return _data;
		}

		private IEnumerable<Trait> GetFilteredTraits(Func<Trait, Trait> traitFilter)
		{
			return traitFilter != null ?
				_traits.Select(traitFilter).WhereNotNull() :
				_traits;
		}

		private static bool AcceptsInvalidSamples(Trait trait)
		{
			NamedIndicesTrait namedIndices = trait as NamedIndicesTrait;
			return namedIndices == null || !namedIndices.Name.OrdinalEqual("Invalid Samples");
		}

		internal static Buffer<TData> Join(Buffer<TData>[] buffers, Unit unit, Func<Trait, Trait> traitFilter)
		{
			Func<Trait, Trait> filter = traitFilter == null ? (Func<Trait, Trait>)JoinDataStore.FilterJoinLocationsTrait : t =>
			{
				Trait o = JoinDataStore.FilterJoinLocationsTrait(t);
				return (o == null) ? null : traitFilter(t);
			};

			int offset = 0;
			List<Trait> traits = new List<Trait>();
			RawDataStore<TData>[] dataStores = new RawDataStore<TData>[buffers.Length];

			for (var i = 0; i < buffers.Length; i++)
			{
				Buffer<TData> buffer = buffers[i];
				TraitScope scope = new TraitScope(0, buffer.Size);

				IEnumerable<Trait> joinedTraits = buffer.Traits.Slice(scope, offset, false, filter);
				traits.AddRange(joinedTraits);

				RawDataStore<TData> ds = buffer._data;
				// By locking the RawDataStore, we ensure no one accesses the traits in an incompatible way in a multi-threaded scenario.
				lock (ds)
				{
					buffer.VerifyState();
					dataStores[i] = ds;
				}

				offset += buffer.Size;
			}

			NamedIndicesTrait joinTrait;
			RawDataStore<TData> joinedStore = JoinDataStore.Join(dataStores, out joinTrait);
			joinTrait.IfNotNull(traits.Add);

			return new Buffer<TData>(joinedStore, unit, traits);
		}

		#endregion
	}
}
