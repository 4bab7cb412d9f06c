using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Represents the calculation process for creating traits over buffers.
    /// </summary>
    public abstract class TraitFactory : MarshalByRefObject
    {
        #region Constants
        private const string LogName = "Trait Factory";
        #endregion
        #region Static Fields
        /// <summary>
        /// Factories are created on first lookup of a trait type through CreateFactoryForTraitType;
        /// a type without a usable factory maps to null.
        /// </summary>
        private static readonly LazyMap<Type, TraitFactory> traitFactories = new LazyMap<Type, TraitFactory>(CreateFactoryForTraitType);
        #endregion
        #region Properties
        /// <summary>
        /// Gets the type of trait created or aggregated by the receiver.
        /// </summary>
        public abstract Type TraitType { get; }
        #endregion
        #region Methods
        #region Static Methods
        private static TraitFactory CreateFactoryForTraitType(Type traitType)
        {
            // Inherited attributes are ignored, and only the first attribute is used when several
            // are present.
            TraitFactoryAttribute[] attributes = traitType.GetTypeInfo().GetCustomAttributes<TraitFactoryAttribute>(false).ToArray();
            Type factoryType = attributes.Length > 0 ? attributes[0].TraitFactoryType : null;
            // A missing attribute and a type not deriving from TraitFactory both end here with
            // null; the log tells them apart by the attribute count.
            if (!factoryType.IsAssignableTo<TraitFactory>())
            {
                Log.Info(LogName, "Found {0}{1} factory attributes for trait type {2}.", attributes.Length, attributes.Length == 0 ? "" : " invalid", traitType.GetDisplayName());
                return null;
            }
            Log.Verbose(LogName, "Found valid trait factory attribute for trait type {0}.", traitType.GetDisplayName());
            // Activator.CreateInstance needs a public parameterless constructor on the factory
            // type; its exceptions reach the caller.
            TraitFactory factoryInstance = (TraitFactory)Activator.CreateInstance(factoryType);
            Log.Info(LogName, "Using {0} trait factory for trait type {1}.", factoryInstance, traitType.GetDisplayName());
            return factoryInstance;
        }

        /// <summary>
        /// False means the trait type has no usable factory.
        /// </summary>
        internal static bool TryGetFactory(Type traitType, out TraitFactory factory)
        {
            factory = traitFactories[traitType];
            return factory != null;
        }
        #endregion

        #region Instance
        /// <summary>
        /// Creates traits over a buffer.
        /// </summary>
        /// <remarks>Use this method to add traits the receiver is capable of creating for a <see cref="Buffer{T}" />.</remarks>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <returns>An collection containing the traits that were created by the receiver.</returns>
        public IEnumerable<Trait> Create<TData>(Buffer<TData> buffer)
        {
            // A null buffer passes through so the overload's buffer check reports it. Invalid
            // samples come from the named indices trait "Invalid Samples".
            IList<int> invalidSamples = buffer == null ? null : NamedIndicesTrait.GetAllIndices(buffer.Traits, "Invalid Samples");
            return Create(buffer, TraitScope.BufferScope, invalidSamples);
        }

        /// <summary>
        /// Creates traits over a range within a buffer.
        /// </summary>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="scope">A <see cref="TraitScope" /> on which to add and aggregate traits.</param>
        /// <param name="invalidSamples">A sorted list of sample indices that indicate samples to be excluded in the computation of the trait.</param>
        public IEnumerable<Trait> Create<TData>(Buffer<TData> buffer, TraitScope scope, IList<int> invalidSamples)
        {
            Validation.NotNull(Validation.GuardParam(buffer, "buffer"));
            Validation.NotNull(Validation.GuardParam(invalidSamples, "invalidSamples"));

            // The buffer-wide scope becomes the concrete range starting at 0 with buffer.Size
            // samples, so CreateCore always gets real start and end indices; any other scope must
            // be a range scope.
            if (scope.IsBufferScope)
                scope = new TraitScope(0, buffer.Size);
            else
                Validation.GuardParam(scope, "scope").IsRangeScope();

            return CreateCore(buffer, scope, invalidSamples);
        }

        /// <summary>
        /// Aggregate traits to create a trait over a buffer.
        /// </summary>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="traits">An array of traits to be aggregated into a new trait.</param>
        /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
        /// <remarks>
        /// <para>Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" /> 
        /// to create an aggregate trait. You cannot modify the passed in traits in any way. You can only 
        /// return a trait of the appropriate type based on the result of your aggregate calculation.</para>
        /// </remarks>
        public Trait Aggregate<TData>(Buffer<TData> buffer, params Trait[] traits)
        {
            Validation.NotNull(Validation.GuardParam(buffer, "buffer"));
            Validation.NoNullElements(Validation.NotNull(Validation.GuardParam(traits, "traits")));
            // No traits gives null and a single trait is returned unchanged, so AggregateCore only
            // sees two or more.
            if (traits.Length == 0)
                return null;
            else if (traits.Length == 1)
                return traits[0];
            return AggregateCore(buffer, traits);
        }

        /// <summary>
        /// Aggregate traits to create a trait over a buffer.
        /// </summary>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="traits">A collection of traits to be aggregated into a new trait .</param>
        /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
        /// <remarks>
        /// <para>Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" />
        /// to create an aggregate trait. You cannot modify the passed in traits in any way. You can only 
        /// return a trait of the appropriate type based on the result of your aggregate calculation.</para>
        /// </remarks>
        public Trait Aggregate<TData>(Buffer<TData> buffer, IEnumerable<Trait> traits)
        {
            // A null sequence becomes a null array so the array overload's guard reports it.
            Trait[] arrayOfTraits = traits == null ? null : traits.ToArray();
            return Aggregate(buffer, arrayOfTraits);
        }

        /// <summary>
        /// Creates traits over a range within a buffer.
        /// </summary>
        /// <remarks>Use this method to add traits the receiver is capable of creating for a <see cref="Buffer{T}" />.</remarks>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="scope">A <see cref="TraitScope" /> on which to add and aggregate traits.</param>
        /// <param name="invalidSamples">A sorted list of sample indices that indicate samples to be excluded in the computation of the trait.</param>
        protected abstract IEnumerable<Trait> CreateCore<TData>(Buffer<TData> buffer, TraitScope scope, IList<int> invalidSamples);

        /// <summary>
        /// Aggregate traits to create a trait over buffer.
        /// </summary>
        /// <typeparam name="TData">The type of data in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="traits">An array of traits to be aggregated into a new trait.</param>
        /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
        /// <remarks>
        /// <para>Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" />
        /// to create an aggregate trait. You cannot modify the passed in traits in any way. You can only 
        /// return a trait of the appropriate type based on the result of your aggregate calculation.</para>
        /// </remarks>
        protected abstract Trait AggregateCore<TData>(Buffer<TData> buffer, Trait[] traits);

        #endregion
        #endregion
    }
}
