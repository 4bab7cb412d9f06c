using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides a debug view for any collection.
	/// </summary>
	/// <remarks>
	/// Use this type to get a debug view for any collection object that implements ICollection{T} by applying a <see cref="DebuggerTypeProxyAttribute"/> to the target type.
	/// </remarks>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CollectionDebugView
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly IGenericMaker<Func<IEnumerable, Array>> getItemsMaker;

		private readonly IEnumerable collection;
		private readonly Type elementType;

		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionDebugView"/> class.
		/// </summary>
		/// <param name="collection">
		/// The collection to display.
		/// </param>
		/// <seealso cref="CollectionDebugView.Items"/>
		public CollectionDebugView(IEnumerable collection)
		{
			// This needs a non-null collection whose runtime type implements ICollection<T>. When
			// several are implemented, only the first assignment and its single type argument are
			// used.
			ReadOnlyCollection<TypeArgumentAssignments> assignedArguments = GenericMemberUtility.GetAssignedTypeArguments(typeof(ICollection<>), collection.GetType());

			this.collection = collection;
			this.elementType = assignedArguments[0].Assignments[0];
		}

		/// <summary>
		/// Gets the items of the collection.
		/// </summary>
		/// <seealso cref="CollectionDebugView.CollectionDebugView(IEnumerable)"/>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public Array Items
		{
			get
			{
				return CollectionDebugView.GetItems(this.collection, this.elementType);
			}
		}

		internal static Array GetItems(IEnumerable collection, Type elementType)
		{
			// A new array is built on every read of Items, so the debugger always shows a fresh
			// copy.
			Func<IEnumerable, Array> getItems = getItemsMaker.Make(elementType);
			return getItems(collection);
		}

		/// <summary>
		/// The array is sized from Count, so CopyTo must write exactly Count items.
		/// </summary>
		private static TElement[] GetItems<TElement>(ICollection<TElement> collection)
		{
			TElement[] items = new TElement[collection.Count];
			collection.CopyTo(items, 0);

			return items;
		}

		#region Static Members
		//==============================================================
		// Static members
		//==============================================================
		static CollectionDebugView()
		{
			// The sample call only picks out the generic ICollection<TElement> overload of
			// GetItems. The object type argument and the null argument serve only to select it.
			Expression<Func<Array>>[] sampleArrays =
				{
					() => CollectionDebugView.GetItems((ICollection<object>)null),
				};

			getItemsMaker = GenericMemberUtility.CreateMethodMaker<IEnumerable, Array>(sampleArrays);
		}
		#endregion
	}
}
