using System;
using System.Collections;
using System.Runtime.Serialization;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using System.Security;

namespace NationalInstruments
{
	/// <summary>
	/// ExtendedPropertyDictionary stores zero or more ExtendedProperty objects in an unordered set.
	/// Keys are unique and cannot be null
	/// </summary>
    [Serializable]
	public class ExtendedPropertyDictionary : IDictionary, ISerializable, ICloneable
	{
		private const string ExtendedPropertiesKey = "ExtendedProperties";
		private Hashtable _extendedProperties;

		/// <summary>
		/// Aggregated ValueChanged event.
		/// </summary>
        internal event EventHandler<ExtendedPropertyChangedEventArgs> ValueChanged;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ExtendedPropertyDictionary() 
		{
			_extendedProperties = new Hashtable();
		}

		/// <summary>
		/// Constructor from serialized data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ExtendedPropertyDictionary(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
				throw ExceptionBuilderBase.ArgumentNull("info");
			_extendedProperties = (Hashtable) info.GetValue(ExtendedPropertiesKey, typeof(Hashtable));
		}

	    #endregion

        #region ISerializable members

        /// <summary>
        /// This method supports the .NET Framework infrastructure and is not intended to be used
        /// directly from your code.
        /// </summary>
        /// <param name="info">
        /// Serialization info to be populated with data
        /// </param>
        /// <param name="context">
        /// Streaming context
        /// </param>
        [SecurityCritical]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if(info == null)
				throw ExceptionBuilderBase.ArgumentNull("info");
			info.AddValue(ExtendedPropertiesKey, _extendedProperties);
		}

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GetObjectData(info, context);
        }

	    #endregion

        #region IDictionary members

        /// <summary>
        /// Gets the number of key-value pairs contained in the <see cref="ExtendedPropertyDictionary"/>.
        /// </summary>
        /// <value>
        /// The number of key-value pairs contained in the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </value>
        public int Count{get{return _extendedProperties.Count;}}

	    /// <summary>
        /// Removes all entries from the dictionary
        /// </summary>
		public void Clear()
		{
			string[] keys = new string[_extendedProperties.Keys.Count];
			_extendedProperties.Keys.CopyTo(keys, 0);
			_extendedProperties.Clear();
			foreach(string key in keys)
				OnValueChanged(new ExtendedPropertyChangedEventArgs(key));
		}

        /// <overload>
        /// Removes the specified key/value pair.
        /// </overload>
        /// <summary>
        /// Removes the specified key/value pair from the 
        /// <see cref="ExtendedPropertyDictionary"/> if it is present.
        /// </summary>
        /// <param name="key">
        /// Key to the key/value pair being removed
        /// </param>
        public void Remove(string key)
		{
			if(key == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("key");
			}

			if(_extendedProperties.Contains(key))
			{
				_extendedProperties.Remove(key);
				OnValueChanged(new ExtendedPropertyChangedEventArgs(key));
			}
		}

		/// <summary>
		/// Removes key/value pair
		/// </summary>
		/// <param name="key">
		/// Key to the key/value pair to be removed. <i>key</i> must be a string.
		/// </param>
		void IDictionary.Remove(object key)
		{
			string stringKey = key as string;
			if(stringKey == null)
			{
				throw ExceptionBuilderBase.TypedCollectionDoesNotSupportType(typeof (string), key);
			}

			Remove(stringKey);
		}

        /// <summary>
        /// Indicates whether the <see cref="ExtendedPropertyDictionary"/> contains an element
        /// with the specified key.
        /// </summary>
        /// <param name="key">
        /// Key to search for in the <see cref="ExtendedPropertyDictionary"/>.
        /// </param>
        /// <returns>
        /// <b>true</b> if key is found in the <see cref="ExtendedPropertyDictionary"/>; 
        /// otherwise, <b>false</b>.
        /// </returns>
        /// <remarks>
        /// <i>Null</i> is not a valid value for <i>key</i> and will produce an
        /// ArgumentNull exception.
        /// </remarks>
        public bool Contains(string key)
		{
			if(key == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("key");
			}

			return _extendedProperties.ContainsKey(key);
		}

		/// <summary>
		/// Indicates whether the <see cref="ExtendedPropertyDictionary"/> contains an element
		/// with the specified key.
		/// </summary>
		/// <param name="key">
		/// Key to search for in the <see cref="ExtendedPropertyDictionary"/>.
		/// </param>
		/// <returns>
		/// <b>true</b> if key is found in the <see cref="ExtendedPropertyDictionary"/>; 
		/// otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// <paramref name="key"/> must of type string.
		/// </exception>
        bool IDictionary.Contains(object key)
		{
			string stringKey = key as string;
			if(stringKey == null)
			{
				throw ExceptionBuilderBase.TypedCollectionDoesNotSupportType(typeof (string), key);
			}
			return Contains(stringKey);
		}

		/// <summary>
        /// Returns an <see cref="IDictionaryEnumerator"/> that can iterate through the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="IDictionaryEnumerator"/> for the <see cref="ExtendedPropertyDictionary"/>.
        /// </returns>
        public IDictionaryEnumerator GetEnumerator()
		{
			return _extendedProperties.GetEnumerator();
		}

        #endregion

        #region IDictionary Strongly Typed members

        /// <summary>
        /// Gets or sets the element in the <see cref="ExtendedPropertyDictionary"/> associated
        /// with the specified key.
    	/// </summary>
        /// <value>
    	/// The element with the specified key.
    	/// </value>
        /// <param name="key">
    	/// The key associated with the element to get or set.
    	/// </param>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is <see langword="null"/>.</exception>
        public object this[string key]
		{
			get
			{
				if(key == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("key");
				}
				return _extendedProperties[key];
			}
			set
			{
				if(key == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("key");
				}
				_extendedProperties[key] = value;
				OnValueChanged(new ExtendedPropertyChangedEventArgs(key));
			}
		}

		#endregion

        #region IDictionary Loosely Typed members

        /// <summary>
        /// Gets or sets the element in the <see cref="ExtendedPropertyDictionary"/> 
        /// associated with the specified key.
        /// </summary>
        /// <value>
        /// The element with the specified key.
        /// </value>
        object IDictionary.this[object key]
		{
			get
			{
				var stringKey = key as string;
				if(stringKey == null)
				{
					throw ExceptionBuilderBase.TypedCollectionDoesNotSupportType(typeof (string), key);
				}
				return this[stringKey];
			}
			set
			{
				var stringKey = key as string;
				if(stringKey == null)
				{
					throw ExceptionBuilderBase.TypedCollectionDoesNotSupportType(typeof (string), key);
				}
				this[stringKey] = value;
			}
		}

        #endregion

        #region ICollection Members


        /// <summary>
        /// Gets an <see cref="ICollection"/> containing the values of the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </summary>
        /// <value>
        /// An <see cref="ICollection"/> containing the values of the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </value>
        /// <remarks>
        /// The returned collection is not a copy and should not be modified directly.
        /// </remarks>
        public ICollection Values{get{return _extendedProperties.Values;}}

        /// <summary>
        /// Gets an <see cref="ICollection"/> containing the keys of the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </summary>
        /// <value>
        /// An <see cref="ICollection"/> containing the keys of the 
        /// <see cref="ExtendedPropertyDictionary"/>.
        /// </value>
        /// <remarks>
        /// The returned collection is not a copy and should not be modified directly.
        /// </remarks>
        public ICollection Keys{get{return _extendedProperties.Keys;}}
        #endregion

        #region Other IDictionary memebers
        void IDictionary.Add(Object key, Object value)
		{
            var stringKey = key as string;
            if (stringKey == null)
            {
                throw ExceptionBuilderBase.TypedCollectionDoesNotSupportType(typeof(string), key);
            }

            Add(stringKey, value);
		}

        /// <summary>
        /// Adds key/value pair
        /// </summary>
        /// <param name="key">
        /// Key to the key/value pair being added
        /// </param>
        /// <param name="value">
        /// Value to the key/value pair being added
        /// </param>
        public void Add(string key, object value)
        {
            if (key == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("key");
            }

            _extendedProperties.Add(key, value);
            OnValueChanged(new ExtendedPropertyChangedEventArgs(key));
        }
	    #endregion

        #region Class helper methods

		/// <summary>
		/// Creates a duplicate of the current ExtendedPropertyDictionary
		/// </summary>
		/// <returns>
        /// Cloned <see cref="ExtendedPropertyDictionary"/>
        /// </returns>
		public ExtendedPropertyDictionary Clone()
		{
			ExtendedPropertyDictionary epd = new ExtendedPropertyDictionary();
			epd._extendedProperties = _extendedProperties.Clone() as Hashtable;
			return epd;
		}

		/// <summary>
		/// Raises the <see cref="ValueChanged"/> event.
		/// </summary>
		/// <param name="e">
		/// Contains information about what has changed.
		/// </param>
		internal virtual void OnValueChanged(ExtendedPropertyChangedEventArgs e)
		{
		    EventHandler<ExtendedPropertyChangedEventArgs> spike = ValueChanged;
		    if(spike != null)
			{
				spike(this, e);
			}
		}
		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion

		#region ICollection members
		void ICollection.CopyTo(Array array, int index)
		{
			_extendedProperties.CopyTo(array, index);
		}

		/// <summary>
		/// Returns true if the number of key/value pairs is sychronized.
		/// </summary>
		bool ICollection.IsSynchronized
		{
			get { return _extendedProperties.IsSynchronized; }
		}

		/// <summary>
		/// Gets the Syncroot value
		/// </summary>
		object ICollection.SyncRoot
		{
			get { return _extendedProperties.SyncRoot; }
		}

		/// <summary>
		/// Returns true if the number of key/value pairs is a fixed size.
		/// </summary>
		bool IDictionary.IsFixedSize
		{
			get { return _extendedProperties.IsFixedSize; }
		}

		/// <summary>
		/// Returns true if the ExtendedPropertyDictionary is readonly
		/// </summary>
		bool IDictionary.IsReadOnly
		{
			get { return _extendedProperties.IsReadOnly; }
		}

		/// <summary>
		/// Returns the enumerator for the dictionary
		/// </summary>
		/// <returns></returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Copies any new properties from other to this dictionary. Will not override
		/// any properties that already exist in this dictionary.
		/// </summary>
		/// <param name="other"></param>
		internal void Merge(ExtendedPropertyDictionary other)
		{
			foreach (string key in other.Keys)
				if (!Contains(key))
					Add(key, other[key]);
		}
		#endregion
	}
}
