using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
	/// <summary>
	/// The ArrayBufferPool implements an IBufferPool which uses Array as
	/// the underlying data structure for its raw data.
	/// </summary>
	public class ArrayBufferPool : AllocatingBufferPool
	{
		internal const string LogCategory = "Array Buffer Pool";

		readonly ArrayDataStoreCache arrayDataStoreCache = new ArrayDataStoreCache();

		/// <summary>Constructs an ArrayBufferPool object.</summary>
		public ArrayBufferPool()
		{
		}

		/// <summary>Retrieves a data store with a certain number of elements.</summary>
		/// <typeparam name="TData">The type of the elements to be stored in the data store.</typeparam>
		/// <param name="size">The number of elements to be stored in the data store.</param>
		/// <returns>A data store of the specified type and size.</returns>
		protected override RawDataStore<TData> GetRawDataStoreCore<TData>(int size)
		{
			return arrayDataStoreCache.GetDataStore<TData>(this, size);
		}

		/// <summary>Retrieves a data store containing the given data.</summary>
		/// <typeparam name="TData">The type of the elements contained in the data store.</typeparam>
		/// <param name="samples">The samples to be stored in the data store.</param>
		/// <returns>A data store containing the given data.</returns>
		protected override RawDataStore<TData> GetRawDataStoreCore<TData>(IEnumerable<TData> samples)
		{
			Log.Verbose<Type, IEnumerable<TData>>(LogCategory, "Retrieving {0} data store for {1} samples.", typeof(TData), samples);
			// The input is materialized at most once, so Count and CopyFrom see the same items
			// even for a lazy sequence.
			var collection = AsCollection(samples);

			// Empty input returns the shared empty store and never touches the cache.
			if (collection.Count == 0)
			{
				return EmptyDataStore<TData>.Instance;
			}

			var dataStore = arrayDataStoreCache.GetDataStore<TData>(this, collection.Count);
			Log.Verbose<Type, IEnumerable<TData>, int>(LogCategory, "Copying {0} samples from {1} to data store of size {2}.", typeof(TData), samples, dataStore.Size);
			dataStore.CopyFrom(collection);
			return dataStore;
		}

		/// <summary>
		/// Increases the buffer reference count of the data store by one.
		/// </summary>
		/// <typeparam name="TData">
		/// The type of the element being stored in the data store.
		/// </typeparam>
		/// <param name="dataStore">The data store to be referenced.</param>
		internal virtual void AddReference<TData>(ArrayDataStore<TData> dataStore)
		{
			ArrayDataStoreCache.AddReference(dataStore);
		}

		/// <summary>
		/// Reduces the buffer reference count of the data store by one. If the
		/// data store no longer has any buffer references, then it will be placed
		/// in a cached data store collection for reuse.
		/// </summary>
		/// <typeparam name="TData">
		/// The type of the element being stored in the data store.
		/// </typeparam>
		/// <param name="dataStore">The data store to be dereferenced.</param>
		internal virtual void RemoveReference<TData>(ArrayDataStore<TData> dataStore)
		{
			arrayDataStoreCache.RemoveReference(dataStore);
		}

		/// <summary>
		/// Returns the items in the specified collection as an <see cref="ICollection{T}"/>.
		/// </summary>
		/// <typeparam name="TData">
		/// The type of the element in the collection.
		/// </typeparam>
		/// <param name="samples">The data to be placed in the array.</param>
		/// <returns>
		/// The <paramref name="samples"/> argument as an <see cref="ICollection{T}"/>,
		/// or an array containing the items in the <paramref name="samples"/> argument.
		/// </returns>
		/// <remarks>
		/// This method will only return the <paramref name="samples"/> argument as an
		/// <see cref="ICollection{T}"/> if the type of the collection appears to be
		/// immutable. Immutable collections can safely be wrapped in an ArrayDataStore
		/// and be copied to other ArrayDataStore instances. Mutable collections must be
		/// converted to an array in order to ensure that client code cannot mutate the
		/// array wrapped in an ArrayDataStore, thereby affecting objects outside that array
		/// data store. The type of a collection is considered immutable by this method if
		/// the type is an array, or if it comes from one of a few well-known namespaces of
		/// immutable collections.
		/// </remarks>
		static ICollection<TData> AsCollection<TData>(IEnumerable<TData> samples)
		{
			// This is null when samples is not an ICollection<TData>.
			var collection = samples as ICollection<TData>;
			if (IsImmutable(collection))
			{
				return collection;
			}

			return samples.ToArray();
		}

		/// <summary>Indicates whether the specified instance is immutable.</summary>
		/// <typeparam name="TData">The type of the data being stored in the collections.</typeparam>
		/// <param name="collection">The collection to check.</param>
		/// <returns>True if the collection is immutable; otherwise false.</returns>
		static bool IsImmutable<TData>(ICollection<TData> collection)
		{
			if (collection is TData[])
			{
				return true;
			}

			var collectionType = ConversionUtility.GetType(collection);
			Assembly collectionAssembly = collectionType.GetTypeInfo().Assembly;
			// From the core library only ReadOnlyCollection is kept as is; lists and other
			// collections are copied.
			if (collectionAssembly.Equals(typeof(object).GetTypeInfo().Assembly))
			{
				return collection is ReadOnlyCollection<TData>;
			}

			if (collectionAssembly.Equals(typeof(ArrayBufferPool).GetTypeInfo().Assembly))
			{
				// Types from this assembly are kept as is, except DigitalSample.
				return collectionType != typeof(DigitalSample);
			}

			// Collections from any other assembly are copied to an array.
			return false;
		}

		sealed class ArrayDataStoreCache
		{
			/// <summary>
			/// Stores with fewer elements than this are never cached. The same value is the bucket
			/// width in ToKey.
			/// </summary>
			const int MaxCachedSize = 1024;
			/// <summary>
			/// Held in a field so GetOrAdd does not allocate a new delegate from the method group
			/// on every call.
			/// </summary>
			static readonly Func<KeyValuePair<int, Type>, SortedSet<CacheEntry>> newCacheEntrySet = CreateCacheEntrySet;

			readonly NIConcurrentDictionary<KeyValuePair<int, Type>, SortedSet<CacheEntry>> cache =
				new NIConcurrentDictionary<KeyValuePair<int, Type>, SortedSet<CacheEntry>>();

			/// <summary>Retrieves a data store of the given type and size.</summary>
			/// <typeparam name="TData">
			/// The type of the elements stored in the data store.
			/// </typeparam>
			/// <param name="bufferPool">
			/// The buffer pool that created this API instance.
			/// </param>
			/// <param name="size">The size of the data store to return.</param>
			/// <returns>The retrieved data store.</returns>
			public ArrayDataStore<TData> GetDataStore<TData>(ArrayBufferPool bufferPool, int size)
			{
				var dataType = typeof(TData);
				Log.Verbose<Type, int>(LogCategory, "Retrieving {0} data store of size {1}.", dataType, size);

				// Looks for an existing array cached in the pool with the same type and size
				var cached = Validation.AssertTypeOrNull<ArrayDataStore<TData>>(GetFromCache(size, dataType));

				// A fresh allocation is not put into the cache here. Stores only enter the cache
				// through RemoveReference.
				return cached ?? AllocateDataStore<TData>(bufferPool, size);
			}

			/// <summary>Increases the buffer reference count by one.</summary>
			/// <remarks>
			/// You must call this method before you return an <see cref="ArrayDataStore{T}"/>
			/// implementation to a client that owns the data store.
			/// </remarks>
			/// <typeparam name="TData">
			/// The type of the elements stored in the data store.
			/// </typeparam>
			/// <param name="dataStore">The data store to be referenced.</param>
			public static void AddReference<TData>(ArrayDataStore<TData> dataStore)
			{
				// Small and reference-type stores never get a token, so no count is tracked for
				// them.
				if (!ShouldCache(dataStore.Size, typeof(TData)))
				{
					return;
				}

				// A store without a token gets one starting at 1. The first AddReference therefore
				// leaves the count at 2, and a store that was never referenced reaches 0 on its
				// first RemoveReference.
				var token = Token.Get(dataStore);
				Log.Verbose<Type, int, int>(LogCategory, "Adding reference to {0} data store of size {1} with count {2}.", token.DataType, token.Size, token.BufferReferenceCount);
				Interlocked.Increment(ref token.BufferReferenceCount);
			}

			/// <summary>
			/// Reduces the reference count of the <see cref="ArrayDataStore{T}"/> by one.
			/// </summary>
			/// <typeparam name="TData">
			/// The type of the elements stored in the data store.
			/// </typeparam>
			/// <remarks>
			/// This reference count is also the buffer reference count. If the reference
			/// count reaches zero, it means the data in this array data store is no longer
			/// being accessed. The client should also call <see cref="RemoveReference{T}"/>
			/// to remove the buffer reference. If no more buffer references exists
			/// (<see cref="Buffer{T}.HasBufferReference"/> returns false), the
			/// <see cref="ArrayDataStore{T}"/> will be cached for later reuse.
			/// </remarks>
			/// <param name="dataStore">The data store to dereference.</param>
			public void RemoveReference<TData>(ArrayDataStore<TData> dataStore)
			{
				if (!ShouldCache(dataStore.Size, typeof(TData)))
				{
					return;
				}

				var token = Token.Get(dataStore);
				Log.Verbose<Type, int, int>(LogCategory, "Removing reference from {0} data store of size {1} with count {2}.", token.DataType, token.Size, token.BufferReferenceCount);
				// The store is cached only when the count lands exactly on zero.
				if (Interlocked.Decrement(ref token.BufferReferenceCount) == 0)
				{
					PutInCache(token);
				}
			}

			static bool ShouldCache(int size, Type elementType)
			{
				// Arrays of reference types are never cached, whatever their size.
				return size >= MaxCachedSize && elementType.GetTypeInfo().IsValueType;
			}

			static KeyValuePair<int, Type> ToKey(int size, Type dataType)
			{
				// Buckets are 1024 sizes wide: 1024..2047 map to 1 and 2048..3071 map to 2.
				// GetViewBetween then narrows a bucket to the exact size.
				int largestSizeInBucket = size / MaxCachedSize;
				var key = new KeyValuePair<int, Type>(largestSizeInBucket, dataType);
				return key;
			}

			/// <summary>Attempts to retrieve a data store from the cache.</summary>
			/// <param name="size">The size of the data store to retrieve.</param>
			/// <param name="dataType">The type of the data store to retrieve.</param>
			/// <returns>
			/// The first non-expired data store of the specified type and size it
			/// can find or null if none are found.
			/// </returns>
			RawDataStore GetFromCache(int size, Type dataType)
			{
				if (!ShouldCache(size, dataType))
				{
					return null;
				}

				Log.Verbose<Type, int>(LogCategory, "Searching cache for {0} data store of size {1}.", dataType, size);
				RawDataStore dataStore = null;
				int expiredCount = 0;
				var key = ToKey(size, dataType);
				var entrySet = cache.GetOrAdd(key, newCacheEntrySet);
				bool lockTaken = false;
				try
				{
					// SortedSet is not thread-safe, so each bucket's set is locked on its own.
					// Lookups in different buckets do not contend.
					Monitor.Enter(entrySet, ref lockTaken);
					// Search entries have a null token and sort before every real entry of the
					// same size. The view from SearchSize(size) to SearchSize(size + 1) therefore
					// holds exactly the entries of this size. For example, size 1500 spans (1500,
					// null) up to (1501, null).
					var lowerLimit = CacheEntry.SearchSize(size);
					var upperLimit = CacheEntry.SearchSize(size + 1);
					var view = entrySet.GetViewBetween(lowerLimit, upperLimit);
					while (view.Count > 0)
					{
						// Min is the entry with the lowest sequence number for this size.
						var entry = view.Min;
						view.Remove(entry);
						// The entry is already out of the set, so a collected store is pruned as
						// it is met. On success the count goes from the 0 set in PutInCache to 1,
						// so the caller gets a store already counted as referenced once.
						if (entry.Token.TryReferenceDataStore(out dataStore))
						{
							break;
						}

						++expiredCount;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(entrySet);
					}
				}

				if (expiredCount > 0)
				{
					Log.Verbose<int, Type, string>(LogCategory, "Removed {0} expired {1} data store{2} from cache.", expiredCount, dataType, Log.Plural(expiredCount, "s"));
				}

				if (dataStore != null)
				{
					Log.Info<Type, int>(LogCategory, "Found cached {0} data store of size {1}.", dataType, size);
				}

				return dataStore;
			}

			/// <summary>Puts the given cache token into cache.</summary>
			/// <param name="token">The cache token to place in cache.</param>
			void PutInCache(Token token)
			{
				Log.Info<Type, int>(LogCategory, "Caching {0} data store of size {1}.", token.DataType, token.Size);
				// Entries wait in the cache with a count of zero; TryReferenceDataStore raises it
				// to one on reuse.
				token.BufferReferenceCount = 0;
				var entry = CacheEntry.ForToken(token);
				var key = ToKey(token.Size, token.DataType);
				var entrySet = cache.GetOrAdd(key, newCacheEntrySet);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(entrySet, ref lockTaken);
					entrySet.Add(entry);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(entrySet);
					}
				}
			}

			/// <summary>Allocates a data store of the specified type and size.</summary>
			/// <typeparam name="TData">
			/// The type of the elements to be stored in the data store.
			/// </typeparam>
			/// <param name="bufferPool">
			/// The buffer pool that created this API instance.
			/// </param>
			/// <param name="size">The size of the data store to allocate.</param>
			/// <returns>A new data store of the given type and size.</returns>
			static ArrayDataStore<TData> AllocateDataStore<TData>(ArrayBufferPool bufferPool, int size)
			{
				Log.Info<Type, int>(LogCategory, "Allocating {0} data store of size {1}.", typeof(TData), size);
				return new ArrayDataStore<TData>(bufferPool, new TData[size]);
			}

			/// <summary>Creates an empty, ordered set of cache entries.</summary>
			/// <param name="key">The cache key the set is created for.</param>
			/// <returns>A new set of cache entries.</returns>
			static SortedSet<CacheEntry> CreateCacheEntrySet(KeyValuePair<int, Type> key)
			{
				return new SortedSet<CacheEntry>(CacheEntryComparer.Instance);
			}

			/// <summary>
			/// Token used to track the buffer reference count of an
			/// <see cref="ArrayDataStore{T}"/> in a thread-safe manner.
			/// </summary>
			sealed class Token
			{
				static long nextSequenceNumber;
				/// <summary>
				/// The store is held weakly so the cache does not keep large arrays alive. A cached
				/// store the garbage collector reclaims is detected and discarded in GetFromCache.
				/// </summary>
				readonly WeakReference dataStore;

				/// <summary>Information about a data store in the cache.</summary>
				public readonly long SequenceNumber;

				/// <summary>The type of data store being cached.</summary>
				public readonly Type DataType;

				/// <summary>The number of elements in the cached data store.</summary>
				public readonly int Size;

				/// <summary>
				/// The number of buffers referencing this data store.
				/// </summary>
				public int BufferReferenceCount;

				/// <summary>Constructs a Token instance.</summary>
				/// <param name="dataStore">The data store to cache.</param>
				Token(RawDataStore dataStore)
				{
					this.dataStore = new WeakReference(dataStore);
					DataType = dataStore.DataType;
					Size = dataStore.Size;
					BufferReferenceCount = 1;
					// Each token gets a process-wide unique sequence number. Entries of equal size
					// compare by it, so the SortedSet never treats two cached stores as duplicates
					// and drops one.
					SequenceNumber = Interlocked.Increment(ref nextSequenceNumber);
				}

				/// <summary>
				/// Gets the token for the given data store, or creates a new
				/// token if one does not already exist.
				/// </summary>
				/// <typeparam name="TData">
				/// The type of the elements in the data store.
				/// </typeparam>
				/// <param name="dataStore">
				/// The data store for which to get the token.
				/// </param>
				/// <returns>
				/// The token which the specified data store is using to track
				/// its buffer reference count.
				/// </returns>
				public static Token Get<TData>(ArrayDataStore<TData> dataStore)
				{
					var token = Validation.AssertTypeOrNull<Token>(dataStore.Token);
					if (token == null)
					{
						token = new Token(dataStore);
						dataStore.Token = token;
					}

					return token;
				}

				/// <summary>
				/// Increments the token reference count and retrieves the associated
				/// data store if it has not been reclaimed by the garbage collector.
				/// </summary>
				/// <param name="dataStore">On success, contains the data store.</param>
				/// <returns>
				/// True if the data store was successfully retrieved; false if
				/// the data store has been reclaimed by the garbage collector.
				/// </returns>
				public bool TryReferenceDataStore(out RawDataStore dataStore)
				{
					// Reference this token again so it can be reused
					Interlocked.Increment(ref BufferReferenceCount);
					dataStore = Validation.AssertTypeOrNull<RawDataStore>(this.dataStore.Target);

					return !ReferenceEquals(dataStore, null);
				}
			}

			/// <summary>An entry in the cache.</summary>
			struct CacheEntry
			{
				/// <summary>The size of the data store referenced by the token.</summary>
				public readonly int Size;

				/// <summary>
				/// The <see cref="Token"/> of the <see cref="ArrayDataStore{T}"/>. May be null.
				/// </summary>
				public readonly Token Token;

				CacheEntry(int size, Token token)
				{
					Size = size;
					Token = token;
				}

				/// <summary>
				/// Creates a search entry that indicates the minimum entry of a given
				/// size. The token reference must be a token, never a search entry.
				/// </summary>
				/// <param name="size">The size of the data store to create.</param>
				/// <returns>The minimum entry of the given size.</returns>
				public static CacheEntry SearchSize(int size)
				{
					return new CacheEntry(size, null);
				}

				/// <summary>Creates an entry for the given token.</summary>
				/// <param name="token">The token to place in the entry.</param>
				/// <returns>An entry for the given token.</returns>
				public static CacheEntry ForToken(Token token)
				{
					return new CacheEntry(token.Size, token);
				}

				/// <summary>Indicates whether this is a search entry.</summary>
				public bool IsSizeSearchEntry
				{
					get { return Token == null; }
				}
			}

			/// <summary>
			/// Orders an array by size, then by token sequence number within a single size.
			/// </summary>
			sealed class CacheEntryComparer : IComparer<CacheEntry>
			{
				/// <summary>Singleton instance of the CacheEntryComparer.</summary>
				public static readonly CacheEntryComparer Instance = new CacheEntryComparer();

				CacheEntryComparer()
				{
				}

				public int Compare(CacheEntry x, CacheEntry y)
				{
					int order = x.Size.CompareTo(y.Size);
					if (order == 0)
					{
						var xIsSearchEntry = x.IsSizeSearchEntry;
						var yIsSearchEntry = y.IsSizeSearchEntry;
						if (xIsSearchEntry != yIsSearchEntry)
						{
							// Search entries should come first
							order = xIsSearchEntry ? -1 : 1;
						}
						else if (!xIsSearchEntry)
						{
							// Two search entries of the same size compare equal here.
							order = x.Token.SequenceNumber.CompareTo(y.Token.SequenceNumber);
						}
					}

					return order;
				}
			}
		}
	}
}
