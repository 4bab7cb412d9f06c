using NationalInstruments.DataInfrastructure.Descriptors;
using System.Collections.Concurrent;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    public static partial class DataTypeDescriptors
    {
        #region Loggers

        private const string DataTypeDescriptorsLogger = "Data Type Descriptors";

        private const string DataTypeConversionLogger = "Data Type Conversions";

        #endregion

        #region Data Types

        /// <summary>
        /// Instance stays null until DescriptorType is set to a closed type. An entry whose
        /// DescriptorType stays null records that no descriptor was found.
        /// </summary>
        private sealed class DescriptorEntry
        {
            private object _instance;
            private Type _descriptorType;

            public Type DescriptorType
            {
                get { return _descriptorType; }
                set
                {
                    _descriptorType = value;
                    // Open generic descriptor types leave Instance null. Closed ones are
                    // instantiated as soon as they are set, which in the shown callers happens
                    // while DescriptorsLock is held.
                    if (!_descriptorType.GetTypeInfo().ContainsGenericParameters)
                        _instance = InstantiateType(_descriptorType);
                }
            }

            public object Instance
            {
                get { return _instance; }
            }
        }

        #endregion

        #region Fields

        // This dictionary should be read-only after initialization (to maintain thread safety).
        private static readonly NIConcurrentDictionary<Type, DescriptorEntry> FastTable =
            new NIConcurrentDictionary<Type, DescriptorEntry>();

        // This dictionary is used for synchronizing writes to both this dictionary and the read-only dictionary.
        private static readonly Dictionary<Type, DescriptorEntry> Descriptors = new Dictionary<Type, DescriptorEntry>();

        private static readonly Type OpLosslessConversionGenericType = typeof(IOpLosslessConversion<,>);
        private static readonly Type OpNormalConversionGenericType = typeof(IOpConversion<,>);

        /// <summary>
        /// Each type gets its own conversion dictionary, created on first access.
        /// </summary>
        private static readonly LazyMap<Type, ConversionPathDictionary> ConversionPathCache = new LazyMap<Type, ConversionPathDictionary>(
            dataType => new ConversionPathDictionary(dataType));

        // This field is exposed internally for testing.
        internal static Func<Type, object> InstantiateType = type => Activator.CreateInstance(type);

        #endregion

        #region Constructors

        static DataTypeDescriptors()
        {
            // This registers the descriptors named by this assembly before any lookup can run.
            ExamineAssembly(typeof(DataTypeDescriptors).GetTypeInfo().Assembly);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every shared table is guarded by this one monitor. Monitor locks are reentrant, so
        /// GetConverter can hold it while ConversionPathDictionary.TryGetValue takes it again.
        /// </summary>
        private static object DescriptorsLock
        {
            get { return Descriptors; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the type of the descriptor used to implement descriptor functionality for the specified
        /// data type.
        /// </summary>
        /// <param name="dataType">
        /// The type of data whose descriptor type is required. 
        /// </param>
        /// <returns>
        /// A <see cref="Type"/> that represents the data type descriptor used to implement
        /// <see cref="IDataTypeDescriptor{TData}"/> on the specified <see cref="dataType"/>.
        /// </returns>
        public static Type GetDescriptorType(Type dataType)
        {
            // An interface or open generic type cannot be a key here.
            Validation.NotNull(Validation.GuardParam(dataType, "dataType"))
                .Satisfies(!dataType.GetTypeInfo().IsInterface, "Data type must be a non-interface type.")
                .Satisfies(!dataType.GetTypeInfo().ContainsGenericParameters, "Data type must be a non-generic type or a closed generic type.");

            var entry = GetEntry(dataType);
            return entry.DescriptorType;
        }

        /// <summary>
        /// Gets an instance of a type that implements the <see cref="IDataTypeDescriptor{T}"/> interface for
        /// the specified data type.
        /// </summary>
        /// <typeparam name="T">
        /// The data type whose <see cref="IDataTypeDescriptor{T}"/> interface is required.
        /// </typeparam>
        /// <returns>
        /// A <see cref="IDataTypeDescriptor{T}"/> object that describes the data type of T.
        /// </returns>
        public static IDataTypeDescriptor<T> GetDescriptorInstance<T>()
        {
            Validation.GuardParam(typeof(T), "dataType")
                .Satisfies(!typeof(T).GetTypeInfo().IsInterface, "Data type must be a non-interface type.");

            var entry = GetEntry(typeof(T));
            // Instance is null when no descriptor was found or the descriptor type is an open
            // generic.
            return Validation.AssertTypeOrNull<IDataTypeDescriptor<T>>(entry.Instance);
        }

        /// <summary>
        /// Examines the specified assembly for metadata that defines and informs the use of custom data type descriptors.
        /// </summary>
        /// <remarks>
        /// Although this method must be called to examine an assembly for metadata defining custom
        /// data descriptors, it does not commonly need to be called explicitly since all currently
        /// loaded assemblies are examined when application startup occurs. This method need only
        /// be called to examine custom data types dynamically loaded at runtime and cannot be relied
        /// upon to provide an exhaustive list of all types described by custom descriptors.
        /// </remarks>
        /// <param name="assembly">
        /// Specifies the containing assembly of custom data type descriptors.
        /// </param>
        /// <returns>
        /// A sequence of <see cref="Type"/> objects corresponding to the types for which new
        /// custom descriptors were installed. This sequence may omit some types described by
        /// the specified <paramref name="assembly"/> if their descriptors have been superceded
        /// by those registered by another assembly.
        /// </returns>
        public static IEnumerable<Type> ExamineAssembly(Assembly assembly)
        {
            Validation.NotNull(Validation.GuardParam(assembly, "assembly"));
            var assemblyDataTypeDescriptorsAttributes = assembly.GetCustomAttributes<AssemblyDataTypeDescriptorsAttribute>();
            var descriptorTypes = from attribute in assemblyDataTypeDescriptorsAttributes
                                  from type in attribute.DescriptorTypes
                                  where type != null
                                  select type;
            // Distinct keeps a descriptor listed by more than one attribute from being counted
            // twice.
            var descriptorGroups = from descriptorType in descriptorTypes.Distinct()
                                   from dataTypeAssignment in GenericMemberUtility.GetAssignedTypeArguments(typeof(IDataTypeDescriptor<>), descriptorType)
                                   group dataTypeAssignment.DerivedType by dataTypeAssignment.Assignments.Single() into descriptorGroup
                                   select descriptorGroup;

            var updatedDataTypes = new List<Type>();

            // We need to synchronize this because we write to both the concurrent dictionary and
            // normally dictionary. The writes to the normal dictionary must occur second so that
            // other threads either see an up to date copy of the concurrent dictionary entry
            // *or* spin while the write lock is held (awaiting the update).
            lock (DescriptorsLock)
            {
                foreach (var descriptorGroup in descriptorGroups)
                {
                    var dataType = descriptorGroup.Key;
                    // When several descriptors from this assembly name the same data type, only
                    // the first is used.
                    var firstDescriptorType = descriptorGroup.First();
                    DescriptorEntry entry;
                    // A type already in FastTable keeps its descriptor. Only provisional entries
                    // in Descriptors take the new one, so a later assembly overrides an earlier
                    // one only until the type is first looked up.
                    if (!FastTable.TryGetValue(dataType, out entry))
                    {
                        if (!(Descriptors.TryGetValue(dataType, out entry)))
                        {
                            entry = new DescriptorEntry();
                            Descriptors.Add(dataType, entry);
                        }
                        entry.DescriptorType = firstDescriptorType;
                    }
                    // The type is reported only when its descriptor is now this one. A type
                    // already fixed to another descriptor is omitted.
                    if (entry.DescriptorType == firstDescriptorType)
                        updatedDataTypes.Add(dataType);
                }
            }

            return updatedDataTypes;
        }

        /// <summary>
        /// Gets the list of all data types for which custom descriptors are currently registered.
        /// </summary>
        /// <remarks>
        /// This method is primarily used for debugging and testing purposes and is not intended
        /// for general use.
        /// </remarks>
        /// <returns>
        /// The set of all system-known custom descriptor data types.
        /// </returns>
        public static Type[] GetCurrentRegisteredDataTypes()
        {
            lock (DescriptorsLock)
            {
                // A key is never in both tables: it is removed from Descriptors when fixed, and
                // ExamineAssembly adds to Descriptors only keys missing from FastTable.
                return FastTable.Keys.Concat(Descriptors.Keys).ToArray();
            }
        }

        /// <summary>
        /// Retrieves an instance of a lossless conversion class suitable for converting the specified
        /// data type to the specified result type.
        /// </summary>
        /// <typeparam name="TData">
        /// The data type to convert from.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type to convert to.
        /// </typeparam>
        /// <returns>
        /// A lossless converter from <typeparamref name="TData"/> to <typeparamref name="TResult"/>
        /// if such a conversion exists, otherwise <c>null</c>.
        /// </returns>
        public static IOpLosslessConversion<TData, TResult> GetLosslessConverter<TData, TResult>()
        {
            var converter = GetConverter(typeof(TData), typeof(TResult));
            return converter as IOpLosslessConversion<TData, TResult>;
        }

        /// <summary>
        /// Retrieves an instance of a general conversion class suitable for converting the specified
        /// data type to the specified result type.
        /// </summary>
        /// <typeparam name="TData">
        /// The data type to convert from.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type to convert to.
        /// </typeparam>
        /// <returns>
        /// A converter from <typeparamref name="TData"/> to <typeparamref name="TResult"/>
        /// if such a conversion exists, otherwise <c>null</c>.
        /// </returns>
        public static IOpConversion<TData, TResult> GetConverter<TData, TResult>()
        {
            var converter = GetConverter(typeof(TData), typeof(TResult));
            return converter as IOpConversion<TData, TResult>;
        }

        #endregion

        #region Private Methods

        // dataType must be non-null, non-generic or a closed generic type.
        private static DescriptorEntry GetEntry(Type dataType)
        {
            DescriptorEntry entry;
            // FastTable is read without the lock. A miss is retried under the lock, where another
            // thread may already have fixed the entry.
            if (!FastTable.TryGetValue(dataType, out entry))
            {
                lock (DescriptorsLock)
                {
                    entry = GetEntryFromLockedContext(dataType);
                }
            }
            return entry;
        }

        // dataType must be non-null, non-generic or a closed generic type.
        private static DescriptorEntry GetEntryFromLockedContext(Type dataType)
        {
            string dataTypeName = dataType.GetDisplayName();
            Log.Verbose(DataTypeDescriptorsLogger, "Retrieving descriptor for data type {0}.", dataTypeName);

            DescriptorEntry entry;
            if (!FastTable.TryGetValue(dataType, out entry))
            {
                // The entry moves from Descriptors to FastTable and is fixed from then on, even
                // when no descriptor was found.
                if (Descriptors.TryGetValue(dataType, out entry))
                    Descriptors.Remove(dataType);
                else
                    entry = CreateEntryFromLockedContext(dataType);

                Log.Info(DataTypeDescriptorsLogger, "Fixing descriptor used for data type {0} to {1}.", dataTypeName, entry.DescriptorType.GetDisplayName() ?? "<null>");
                FastTable[dataType] = entry;
            }
            else
                Log.Verbose(DataTypeDescriptorsLogger, "Using descriptor {1} for data type {0}.", dataTypeName, entry.DescriptorType.GetDisplayName() ?? "<null>");

            return entry;
        }

        // Must be called while locked.
        // dataType must be non-null, non-generic or a closed generic type.
        private static DescriptorEntry CreateEntryFromLockedContext(Type dataType)
        {
            var dataTypeInfo = dataType.GetTypeInfo();
            var descriptorInterfaceType = typeof(IDataTypeDescriptor<>).MakeGenericType(dataType);

            string dataTypeName = dataType.GetDisplayName();
            Log.Verbose(DataTypeDescriptorsLogger, "Searching for DataTypeDescriptor attributes on data type {0}.", dataTypeName);
            var typeAttributes = dataTypeInfo.GetCustomAttributes<DataTypeDescriptorAttribute>(true);
            var descriptorTypeCandidates = typeAttributes.Select(a => a.DescriptorType)
                                                         .Where(t =>
                                                             {
                                                                 // Attribute-declared descriptors must be value
                                                                 // types; other types are ignored.
                                                                 return t != null && t.GetTypeInfo().IsValueType;
                                                             });
            // FilterEnumerableToMostDerived is lazy, so FirstOrDefault stops at the first
            // compatible candidate and later candidates are never constructed.
            var descriptorType = FilterEnumerableToMostDerived(dataType, descriptorInterfaceType, descriptorTypeCandidates)
                              .FirstOrDefault();

            if (descriptorType == null)
            {
                Log.Verbose(DataTypeDescriptorsLogger, "Searching for compatible generic descriptors for data type {0}.", dataTypeName);
                // The fallback considers only generic type definitions already registered. The
                // result therefore depends on which assemblies were examined before the first
                // lookup of dataType.
                var descriptorTypeInstances = FastTable.Values.Concat(Descriptors.Values)
                                                              .Select(e => e.DescriptorType)
                                                              .Where( t =>
                                                                 {
                                                                     return t != null
                                                                             && t.GetTypeInfo().IsGenericTypeDefinition;
                                                                 });
                descriptorTypeCandidates = FilterEnumerableToMostDerived(dataType, descriptorInterfaceType, descriptorTypeInstances);
                // The highest score wins. OrderByDescending keeps ties in their original order, so
                // the earlier candidate wins a tie.
                descriptorType = descriptorTypeCandidates.OrderByDescending(t => ComputeMatchQuality(dataType, t)).FirstOrDefault();
            }

            var entry = new DescriptorEntry();
            // DescriptorType is set only with a non-null type.
            if (descriptorType != null)
                entry.DescriptorType = descriptorType;
            return entry;
        }

        // Computes a goodness-of-fit score for a particular descriptor candidate:
        // - The closer in the class hierarchy a constraint type is to the data type, the higher
        //   the score.
        // - Interfaces receive a lower score than classes, and interfaces from the System namespaces
        //   receive the lowest score.
        // The 'selected' descriptor type is supposed to have the highest value.

        // Assumption:
        // - 'dataType' and 'descriptorType' are not null
        private static int ComputeMatchQuality(Type dataType, Type descriptorType)
        {
            // Get its definition
            var genericDefinition = descriptorType.GetGenericTypeDefinition();

            // Determine which type argument corresponds to IDataTypeDescriptor<TData>
            var genericInterfaceArgs = GenericMemberUtility.GetAssignedTypeArguments(typeof(IDataTypeDescriptor<>), genericDefinition);
            var genericInterfaceArgsOfGeneric = GenericMemberUtility.GetAssignedTypeArguments(typeof(IDataTypeDescriptor<>), descriptorType);
            var genericArgsOfGeneric = GenericMemberUtility.GetAssignedTypeArguments(genericDefinition, descriptorType);

            // Find the set of constraints specified for the type argument...
            List<Type[]> constraintQueue = new List<Type[]>();
            for (int i = 0; i < genericInterfaceArgs.Count; ++i)
            {
                var genericInterfaceArg = genericInterfaceArgs[i];
                var dataTypeArg = genericInterfaceArg.Assignments.Single();
                foreach (var implementationCandidate in genericArgsOfGeneric)
                {
                    var indexOfArg = implementationCandidate.Arguments.IndexOf(dataTypeArg);
                    // When the data type parameter is not an argument of this implementation, the
                    // closed interface argument itself is used as the constraint.
                    if (indexOfArg < 0)
                    {
                        var assignmentToGenericInterfaceArg = genericInterfaceArgsOfGeneric[i].Assignments.Single();
                        constraintQueue.Add(new[] { assignmentToGenericInterfaceArg });
                        continue;
                    }

                    // The constraints of the type parameter are used only when its assigned type
                    // accepts dataType.
                    var assignmentSource = implementationCandidate.Assignments[indexOfArg];
                    if (assignmentSource.IsAssignableFrom(dataType))
                    {
                        constraintQueue.Add((from constraint in dataTypeArg.GetTypeInfo().GetGenericParameterConstraints()
                                             from constraintAssignment in GenericMemberUtility.GetAssignedTypeArguments(constraint, assignmentSource)
                                             select constraintAssignment.ClosedBaseType
                                            ).ToArray());
                    }
                }
            }

            int quality = 0;
            foreach (var level in constraintQueue)
            {
                int unitQuality = 0;
                foreach (var levelItem in level)
                {
                    // The hint is close if the preferred type is compatible with a descriptor
                    // defined in terms of items at this level.
                    Type finger = dataType;
                    // This starts at 268435455 so that the largest weight of 8 still fits in an
                    // int: 268435455 * 8 = 2147483640. Each base class that still satisfies the
                    // constraint halves it. For example, a constraint two classes above dataType
                    // ends at 67108863.
                    int typeQuality = int.MaxValue >> 3;
                    while (finger != null && levelItem.IsAssignableFrom(finger.GetTypeInfo().BaseType))
                    {
                        finger = finger.GetTypeInfo().BaseType;
                        typeQuality >>= 1;
                    }

                    // The hint is important if this item is more 'core' (as a first theory) to the system types.  The
                    // hint becomes important if the type is assignable...
                    int systemBranchQuality = (levelItem.GetTypeInfo().IsInterface
                                                  ? (levelItem.Namespace != null && levelItem.Namespace.OrdinalStartsWith("System", true) ? 1 : 2)
                                                  : 8);
                    // Class constraints weigh 8, interfaces 2, and interfaces whose namespace
                    // starts with System weigh 1. Within a level the weighted scores add up.
                    unitQuality += typeQuality * systemBranchQuality;
                }
                // The score is that of the best level.
                quality = Math.Max(quality, unitQuality);
            }

            return quality;
        }

        // Given a descriptor type, a sequence of possible descriptors for the specified
        // data type, and a sequence of descriptor candidates, resolves the appropriate
        // most derived descriptor applicable to a data type.

        // Assumptions:
        // - dataType != null
        // - descriptorType != null
        private static IEnumerable<Type> FilterEnumerableToMostDerived(Type dataType, Type descriptorType, IEnumerable<Type> filterCandidates)
        {
            string dataTypeName = dataType.GetDisplayName();
            foreach (var filterCandidate in filterCandidates)
            {
                string filterCandidateName = filterCandidate.GetDisplayName();

                // If the candidate type (a currently cached runtime instance of a descriptor) is assignable
                // to the attribute-defined descriptor type, then this is a type we can use.
                Log.Verbose(DataTypeDescriptorsLogger, "Testing whether descriptor {1} can be used for data type {0}.", dataTypeName, filterCandidateName);
                // A candidate already implementing IDataTypeDescriptor<dataType> is used as is;
                // otherwise it is tried as a generic definition below.
                if (descriptorType.IsAssignableFrom(filterCandidate))
                {
                    Log.Info(DataTypeDescriptorsLogger, "Found compatible descriptor {1} for data type {0}.", dataTypeName, filterCandidateName);
                    yield return filterCandidate;
                    continue;
                }

                // If the candidate type is a generic class definition, then we need to test to see if the descriptor type
                // implements IDataTypeDescriptor<T>, and the assigned type of T is compatible to the specified data type.
                var compatibleBases = EnumerateCompatibleBaseImplementations(dataType, dataTypeName, filterCandidate, filterCandidateName);
                using (var enumerator = compatibleBases.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var compatibleBase = enumerator.Current;
                        Log.Info(DataTypeDescriptorsLogger, "Found compatible descriptor {1} for data type {0}.", dataTypeName, compatibleBase.GetDisplayName());
                        yield return compatibleBase;
                    }
                }
            }
        }

        // Examines a candidate generic class definition to detect whether one of its constructed implementations of
        // IDataTypeDescriptor<T> is compatible to a specified data type.
        private static IEnumerable<Type> EnumerateCompatibleBaseImplementations(Type dataType, string dataTypeName, Type candidate, string candidateName)
        {
            var interfaceAssignments = GenericMemberUtility.GetAssignedTypeArguments(typeof(IDataTypeDescriptor<>), candidate);
            Log.Verbose(DataTypeDescriptorsLogger, "Resolving among {2} type assignments for generic descriptor {1} for data type {0}.", dataTypeName, candidateName, interfaceAssignments.Count);
            foreach (var interfaceAssignment in interfaceAssignments)
            {
                // This is the T the candidate gives IDataTypeDescriptor<T>, matched against
                // dataType on the next line.
                var implementationType = interfaceAssignment.Assignments[0];
                var interfaceImplementations = GenericMemberUtility.GetAssignedTypeArguments(implementationType, dataType);
                var implementationAssignment = interfaceImplementations.FirstOrDefault();
                if (implementationAssignment != null && implementationAssignment.Assignments.Count > 0)
                {
                    Log.Verbose(DataTypeDescriptorsLogger, "Resolving generic descriptor {1} implementation {2} for data type {0}.", dataTypeName, candidateName, implementationType.GetDisplayName());
                    var assignmentTargetType = implementationAssignment.Assignments[0];
                    var creator = GenericMemberUtility.CreateTypeMaker<object>(new[] { candidate }).DisableCaching();
                    var typeCreate = creator.Make(assignmentTargetType);
                    // An assignment that yields no creator is skipped.
                    if (typeCreate != null)
                    {
                        // The instance is built only to read its runtime type, so the descriptor's
                        // constructor runs during lookup.
                        var instance = typeCreate();
                        yield return instance.GetType();
                    }
                }
            }
        }

        // Retrieves a conversion from one type to another.
        // dataType must be non-null, non-generic or a closed generic type.
        private static object GetConverter(Type dataType, Type resultType)
        {
            string dataTypeName = dataType.GetDisplayName();
            string resultTypeName = resultType.GetDisplayName();
            Log.Verbose(DataTypeConversionLogger, "Retrieving converter from {0} to {1}.", dataTypeName, resultTypeName);

            var conversionPaths = ConversionPathCache[dataType];
            ConversionPath instance;
            // This is a double-checked lookup: the first TryGetValue avoids creating a path when
            // one is cached, and the second repeats it under the lock in case another thread
            // stored one meanwhile.
            if (!conversionPaths.TryGetValue(resultType, out instance))
            {
                lock (DescriptorsLock)
                {
                    if (!conversionPaths.TryGetValue(resultType, out instance))
                    {
                        instance = CreateConversionPath(dataType, resultType);
                        // Only failures are stored here. A path that is found was already stored
                        // by Update, either as an explicit conversion or as a composite from
                        // ConversionPath.Append. Storing the failure lets later requests skip the
                        // search.
                        if (!instance.IsValid)
                        {
                            Log.Info(DataTypeConversionLogger, "Could not find converter from {0} to {1}.", dataType.GetDisplayName(), resultType.GetDisplayName());
                            if (!conversionPaths.ContainsKey(resultType))
                                conversionPaths.Update(resultType, instance);
                        }
                    }
                }
            }

            Log.Verbose(DataTypeConversionLogger, "Using converter {2} for conversion from {0} to {1}.", dataTypeName, resultTypeName, instance.Converter ?? "<null>");
            return instance.Converter;
        }

        private static ConversionPath CreateConversionPath(Type dataType, Type resultType)
        {
            // string is allowed as an intermediate only when it is one of the two endpoints.
            bool allowString = dataType == typeof(string) || resultType == typeof(string);
            ConversionPath bestConversion = ConversionPath.Invalid;
            var searchQueue = new PrioritySearchQueue(dataType, resultType);
            ConversionSearch search;
            // The search ends when the queue is empty or the best remaining estimate is not below
            // the best complete cost. With no complete path yet, that bound is Maximum.
            while (searchQueue.Dequeue(out search) && search.EstimatedCost < bestConversion.Cost)
            {
                if (search.IsComplete)
                {
                    // The first complete search dequeued is taken.
                    bestConversion = search.GetPath();
                    break;
                }

                var leadingType = search.GetLeadingType();
                var candidates = ConversionPathCache[leadingType];
                // Forward steps follow conversions out of the leading type, and backward steps
                // follow those into it.
                var conversionKeys = candidates.GetKeys(search.IsForwardSearch);
                foreach (var conversionKey in conversionKeys)
                {
                    if (search.IsIllegalType(conversionKey, allowString))
                        continue;

                    var childSearches = search.Append(conversionKey);
                    searchQueue.Enqueue(childSearches);
                }
            }

            return bestConversion;
        }

        // Describes a conversion from one type to another by composing a number of intermediate conversions.
        private sealed class ConversionPath
        {
            // This is the worst possible conversion that we can perform, logically consisting of
            // only other worst possible operations abstracted over the number of required types.
            public static readonly ConversionPath Invalid = new ConversionPath(ConversionCost.Maximum);

            private readonly int _cost;
            private readonly uint _sizeChangePenalty;
            private readonly object _converter;
            private readonly Type[] _typePath;

            private static readonly IGenericMaker<Func<ConversionPath, ConversionPath, object>> s_methodMaker;

            public ConversionPath(Type dataType, Type resultType, object converter, ConversionCost cost, uint sizeChangePenalty)
                : this((int)cost, sizeChangePenalty, converter, dataType, resultType)
            {
            }

            /// <summary>
            /// Invalid has no converter and an empty type path, so IsValid is false and its cost is
            /// Maximum.
            /// </summary>
            private ConversionPath(ConversionCost cost)
                : this((int)cost, 0, null, ReflectionCompatibility.EmptyTypes)
            {
            }

            private ConversionPath(int cost, uint sizeChangePenalty, object converter, params Type[] path)
            {
                _cost = cost;
                _sizeChangePenalty = sizeChangePenalty;
                _converter = converter;
                _typePath = path;
            }

            public int Cost
            {
                get { return _cost; }
            }

            public uint SizeChangePenalty
            {
                get { return _sizeChangePenalty; }
            }

            public object Converter
            {
                get { return _converter; }
            }

            public IList<Type> Path
            {
                get { return _typePath; }
            }

            public bool IsValid
            {
                get { return !ReferenceEquals(_converter, null); }
            }

            // Both conversions must not be Invalid (which they can't be if this instance isn't invalid) and they must be adjacent.
            public ConversionPath Append(ConversionPath other)
            {
                // other must start on the type this path ends on. Only the first type of each path
                // and the last type of other are read.
                Type dataType = _typePath[0];
                Type intermediateType = other._typePath[0];
                Type actualResultType = other._typePath[other._typePath.Length - 1];

                var conversionPaths = ConversionPathCache[dataType];
                ConversionPath combinedConversion;
                // An existing entry for dataType to actualResultType is returned as is. A new
                // composite is built only when none exists.
                if (!conversionPaths.TryGetValue(actualResultType, out combinedConversion))
                {
                    Log.Info(DataTypeConversionLogger, "Creating indirect conversion from {0} to {1} via {2}.", dataType.GetDisplayName(), actualResultType.GetDisplayName(), intermediateType.GetDisplayName());
                    var compositeCreator = s_methodMaker.Make(dataType, intermediateType, actualResultType);
                    var converter = compositeCreator(this, other);
                    // The shared middle type is stored once. For example, [A, B] joined with [B,
                    // C] gives [A, B, C], of length 2 + 2 - 1.
                    var combinedTypePath = new Type[_typePath.Length + other._typePath.Length - 1];
                    Array.Copy(_typePath, 0, combinedTypePath, 0, _typePath.Length);
                    Array.Copy(other._typePath, 1, combinedTypePath, _typePath.Length, other._typePath.Length - 1);
                    int combinedCost = _cost + other._cost;
                    // Each join adds 1. For example, penalties 5 and 7 combine to 13.
                    uint combinedSizeChangePenalty = 1 + _sizeChangePenalty + other._sizeChangePenalty;
                    combinedConversion = new ConversionPath(combinedCost, combinedSizeChangePenalty, converter, combinedTypePath);
                    conversionPaths.Update(actualResultType, combinedConversion);
                }
                return combinedConversion;
            }

            private static object CreateCompositeConversion<TData, TIntermediate, TResult>(ConversionPath first, ConversionPath second)
            {
                IOpConversion<TData, TIntermediate> firstConverter = Validation.AssertType<IOpConversion<TData, TIntermediate>>(first.Converter);
                IOpConversion<TIntermediate, TResult> secondConverter = Validation.AssertType<IOpConversion<TIntermediate, TResult>>(second.Converter);
                var firstLossless = firstConverter as IOpLosslessConversion<TData, TIntermediate>;
                var secondLossless = secondConverter as IOpLosslessConversion<TIntermediate, TResult>;
                // The composite is lossless only when both halves are; otherwise it is a normal
                // conversion.
                if (firstLossless != null && secondLossless != null)
                    return new IntermediateLosslessConverter<TData, TIntermediate, TResult>(firstLossless, secondLossless);
                return Validation.AssertType<object>(new IntermediateNormalConverter<TData, TIntermediate, TResult>(firstConverter, secondConverter));
            }

            static ConversionPath()
            {
                // The expression only serves as a shape: Make closes CreateCompositeConversion
                // over the three concrete types on each call.
                var expressions = new Expression<Func<object>>[]
                {
                    () => CreateCompositeConversion<object, object, object>(null, null)
                };
                s_methodMaker = GenericMemberUtility.CreateMethodMaker<ConversionPath, ConversionPath, object>(expressions);
            }
        }

        // Finds and stores all conversions from the associated data type to result types.
        // All of these conversions start from the associated data type.
        private sealed class ConversionPathDictionary
        {
            private readonly Dictionary<Type, ConversionPath> _candidates = new Dictionary<Type, ConversionPath>();
            private readonly IList<Type> _resultTypes = new List<Type>();
            private readonly IList<Type> _dataTypes = new List<Type>();
            private readonly Type _dataType;
            /// <summary>
            /// This starts at ConversionCost.Maximum and only falls as cheaper conversions are
            /// stored.
            /// </summary>
            private int _minimumCost = 1000;

            private Type _descriptorType;
            private bool _isContinuous;
            private int _maximumPrecision;

            private static readonly IGenericMaker<Func<object, int>> s_precisionMethodMaker;

            public ConversionPathDictionary(Type dataType)
            {
                _dataType = dataType;
            }

            public int MinimumCost
            {
                get
                {
                    EnsureInitialized();
                    return _minimumCost;
                }
            }

            public ConversionPath this[Type resultType]
            {
                get { return _candidates[resultType]; }
            }

            public IEnumerable<Type> GetKeys(bool isForwardSearch)
            {
                EnsureInitialized();
                return isForwardSearch ? _resultTypes : _dataTypes;
            }

            public bool ContainsKey(Type resultType)
            {
                return _candidates.ContainsKey(resultType);
            }

            public bool TryGetValue(Type resultType, out ConversionPath instance)
            {
                lock (DescriptorsLock)
                {
                    return _candidates.TryGetValue(resultType, out instance);
                }
            }

            public void Update(Type resultType, ConversionPath instance)
            {
                bool alreadyContainsKey = _candidates.ContainsKey(resultType);
                // An equal cost does not replace an entry, so the first conversion stored for a
                // pair wins ties. This also keeps Lossless when a descriptor implements both
                // interfaces for the same pair, since those are added first.
                if (alreadyContainsKey && instance.Cost >= _candidates[resultType].Cost)
                    return;

                if (instance.Cost < _minimumCost)
                    _minimumCost = instance.Cost;
                Log.Verbose(DataTypeConversionLogger, "Updating conversion from {0} to {1} to use {2}.", _dataType.GetDisplayName(), resultType.GetDisplayName(), instance.Converter ?? "<null>");
                _candidates[resultType] = instance;
                // The reverse link is added once per pair and gives backward searches the types
                // that convert into resultType.
                if (!alreadyContainsKey)
                {
                    _resultTypes.Add(resultType);
                    var resultTypeDict = ConversionPathCache[resultType];
                    resultTypeDict._dataTypes.Add(_dataType);
                }
            }

            private void EnsureInitialized()
            {
                if (_descriptorType != null)
                    return;

                // Extract the actual descriptor type so contained calls to GetType on the native type
                // (for example, to compute numeric descriptors) aren't sent back up here.
                var entry = GetEntryFromLockedContext(_dataType);
                // _descriptorType is set before any conversion is added because
                // AddExplicitConversions calls EnsureInitialized on other dictionaries, and
                // possibly on this one. The non-null check at the top then returns at once, which
                // ends the recursion over cyclic conversions. A dictionary reached this way during
                // its own initialization exposes only the conversions added so far.
                _descriptorType = entry.DescriptorType;
                if (_descriptorType == null)
                {
                    // typeof(object) marks a type with no descriptor as initialized, with no
                    // conversions, not continuous and unknown precision.
                    _descriptorType = typeof(object);
                    _isContinuous = false;
                    _maximumPrecision = 0;
                    return;
                }

                Log.Verbose(DataTypeConversionLogger, "Examining {0} descriptor {1} for conversions.", _dataType.GetDisplayName(), _descriptorType.GetDisplayName());
                var continuousType = typeof(IOpContinuous<>).MakeGenericType(_dataType);
                _isContinuous = continuousType.IsAssignableFrom(_descriptorType);
                // Continuity and precision are stored before AddExplicitConversions runs because
                // that method reads them from the dictionaries of each conversion's source and
                // target, which may be this one.
                _maximumPrecision = s_precisionMethodMaker.Make(_dataType).Invoke(entry.Instance);

                var instance = entry.Instance;
                AddExplicitConversions(instance, ConversionCost.Lossless, OpLosslessConversionGenericType);
                AddExplicitConversions(instance, ConversionCost.Normal, OpNormalConversionGenericType);
            }

            private void AddExplicitConversions(object instance, ConversionCost strength, Type searchedType)
            {
                var sources = GenericMemberUtility.GetAssignedTypeArguments(searchedType, _descriptorType);
                foreach (var source in sources)
                {
                    var dataType = source.Assignments[0];
                    var resultType = source.Assignments[1];
                    var dataTypeDictionary = ConversionPathCache[dataType];
                    var resultTypeDictionary = ConversionPathCache[resultType];
                    // Both ends are initialized so their continuity and precision are known before
                    // the cost is chosen.
                    dataTypeDictionary.EnsureInitialized();
                    resultTypeDictionary.EnsureInitialized();
                    // A conversion that crosses between continuous and non-continuous types costs
                    // CrossContinuous whatever its declared strength.
                    var cost = dataTypeDictionary._isContinuous != resultTypeDictionary._isContinuous
                                    ? ConversionCost.CrossContinuous
                                    : strength;

                    // Among searches of equal estimated cost, the one with the larger penalty is
                    // dequeued first (see CompareTo), so uint.MaxValue is the most favoured value.
                    // It stays for same-sign conversions to an equal or wider precision and for
                    // sign-changing conversions to a wider one. With precisions from
                    // ComputePrecision: 64 to 32 gives 2*64-32 = 96, -32 to 16 gives 3*32-16 = 80,
                    // and 16 to 32 stays uint.MaxValue.
                    uint sizeChangePenalty = uint.MaxValue;
                    uint sourcePrecision = (uint)Math.Abs(dataTypeDictionary._maximumPrecision);
                    uint sinkPrecision = (uint)Math.Abs(resultTypeDictionary._maximumPrecision);
                    if (Math.Sign(dataTypeDictionary._maximumPrecision) != Math.Sign(resultTypeDictionary._maximumPrecision))
                    {
                        if (sourcePrecision >= sinkPrecision)
                            sizeChangePenalty = checked(3 * sourcePrecision - sinkPrecision);
                    }
                    else if (sourcePrecision > sinkPrecision)
                        sizeChangePenalty = checked(2 * sourcePrecision - sinkPrecision);

                    var explicitConversion = new ConversionPath(dataType, resultType, instance, cost, sizeChangePenalty);
                    dataTypeDictionary.Update(resultType, explicitConversion);
                }
            }

            private static int ComputePrecision<TData>(IDataTypeDescriptor<TData> self)
            {
                var thisIntegral = self as IOpBitwise<TData>;
                if (thisIntegral == null)
                    return 0; // Unknown precision.

                // The sign records signedness and the magnitude the bit count, so a signed 32-bit
                // type gives -32 and an unsigned 16-bit type gives 16. 0 means unknown.
                if (!(self is IOpSigned<TData>))
                    return thisIntegral.BitCount;
                return -thisIntegral.BitCount;
            }

            static ConversionPathDictionary()
            {
                // The expression is a template; Make closes ComputePrecision over each data type.
                var expressions = new Expression<Func<int>>[]
                {
                    () => ComputePrecision(default(IDataTypeDescriptor<object>))
                };
                s_precisionMethodMaker = GenericMemberUtility.CreateMethodMaker<object, int>(expressions).DisableCaching();
            }
        }

        private abstract class IntermediateConverterBase<TData, TIntermediate, TResult> : IOpConversion<TData, TResult>
        {
            protected abstract IOpConversion<TData, TIntermediate> FirstConverter { get; }

            protected abstract IOpConversion<TIntermediate, TResult> SecondConverter { get; }

            public ConversionResult TryConvert(TData value, out TResult result)
            {
                TIntermediate intermediate;
                // The second converter runs even when the first one fails. The result is whichever
                // of the two compares greater.
                var first = FirstConverter.TryConvert(value, out intermediate);
                var second = SecondConverter.TryConvert(intermediate, out result);
                if (first < second)
                    return second;
                return first;
            }
        }

        private sealed class IntermediateNormalConverter<TData, TIntermediate, TResult>
            : IntermediateConverterBase<TData, TIntermediate, TResult>
        {
            private readonly IOpConversion<TData, TIntermediate> _firstConverter;
            private readonly IOpConversion<TIntermediate, TResult> _secondConverter;

            public IntermediateNormalConverter(IOpConversion<TData, TIntermediate> firstConverter, IOpConversion<TIntermediate, TResult> secondConverter)
            {
                _firstConverter = firstConverter;
                _secondConverter = secondConverter;
            }

            protected override IOpConversion<TData, TIntermediate> FirstConverter
            {
                get { return _firstConverter; }
            }

            protected override IOpConversion<TIntermediate, TResult> SecondConverter
            {
                get { return _secondConverter; }
            }

            public override string ToString()
            {
                return "IOpConversion<" + typeof(TData).GetDisplayName() + ", " + typeof(TResult).GetDisplayName() + ">";
            }
        }

        private sealed class IntermediateLosslessConverter<TData, TIntermediate, TResult>
            : IntermediateConverterBase<TData, TIntermediate, TResult>, IOpLosslessConversion<TData, TResult>
        {
            private readonly IOpLosslessConversion<TData, TIntermediate> _firstConverter;
            private readonly IOpLosslessConversion<TIntermediate, TResult> _secondConverter;

            public IntermediateLosslessConverter(IOpLosslessConversion<TData, TIntermediate> firstConverter, IOpLosslessConversion<TIntermediate, TResult> secondConverter)
            {
                _firstConverter = firstConverter;
                _secondConverter = secondConverter;
            }

            protected override IOpConversion<TData, TIntermediate> FirstConverter
            {
                get { return _firstConverter; }
            }

            protected override IOpConversion<TIntermediate, TResult> SecondConverter
            {
                get { return _secondConverter; }
            }

            /// <summary>
            /// Neither step reports failure here; this relies on both halves being lossless.
            /// </summary>
            public TResult Convert(TData value)
            {
                TIntermediate intermediate = _firstConverter.Convert(value);
                return _secondConverter.Convert(intermediate);
            }

            public override string ToString()
            {
                return "IOpLosslessConversion<" + typeof(TData).GetDisplayName() + ", " + typeof(TResult).GetDisplayName() + ">";
            }
        }

        private sealed partial class ConversionSearch : IEquatable<ConversionSearch>, IComparable<ConversionSearch>
        {
            /// <summary>
            /// _testPath and _conversionPath run in parallel. Filled segments hold a full type path
            /// and its conversion, and the one open segment holds a [from, to] pair with a null
            /// conversion. _searchIndex points at the open segment, or is -1 when the search is
            /// complete.
            /// </summary>
            private readonly ConversionPath[] _conversionPath;
            private readonly IList<Type>[] _testPath;
            private readonly int _searchIndex;
            private readonly int _searchingCost;
            private readonly uint _sizeChangePenalty;
            private readonly int _hashCode;

            private ConversionSearch(ConversionPath[] conversionPath, IList<Type>[] testPath, int index, bool forward)
            {
                _searchIndex = index;
                _testPath = testPath;
                _conversionPath = conversionPath;
                // The purpose of this computation is that during the search the invariant "_searchingCost <= next.CompareTo(this)" must
                // always hold.  We can ensure this by:
                // 1) Intentionally ignoring 'Maximum' values in the estimated cost (which appear as null)
                // 2) Calculating the size penalty as a search enters into inner parts of the array
                GetSearchCostIncrementSizePenaltyAndValidity(forward, GetLeadingType(forward), conversionPath, out _searchingCost, out _sizeChangePenalty);
                _hashCode = GenerateHashCode(_searchIndex, _searchingCost, this.ToConversionTypeEnumerable());
            }
            
            public bool IsForwardSearch
            {
                get { return _searchingCost > 0; }
            }

            public int EstimatedCost
            {
                get
                {
                    int estimatedCost = Math.Abs(_searchingCost);
                    // A seed search that holds no conversions and was estimated at Maximum is
                    // re-estimated on each read. MinimumCost of its leading type may fall later as
                    // Update stores cheaper conversions.
                    if (estimatedCost == ConversionPath.Invalid.Cost && _conversionPath == null)
                    {
                        var forwardType = GetLeadingType(IsForwardSearch);
                        estimatedCost = GetNullSearchItemCost(forwardType);
                    }
                    return estimatedCost;
                }
            }

            public int ConversionLength
            {
                get { return _conversionPath?.Length ?? 0; }
            }

            public bool IsComplete
            {
                get { return _searchIndex < 0; }
            }

            public ConversionPath GetPath()
            {
                var forwardPath = _conversionPath;
                // This is only valid on a complete search, since every slot must hold a
                // conversion. Each Append also stores the composite in ConversionPathCache.
                return forwardPath.Aggregate((current, next) => current.Append(next));
            }

            public bool IsIllegalType(Type type)
            {
                return IsIllegalType(type, false);
            }

            public bool IsIllegalType(Type type, bool allowString)
            {
                return (!allowString && type == typeof(string))
                    || IsAlreadyTested(type)
                    || IsReverseSearchingAgainstForwardConversion(type);
            }

            // Determines whether the specified type has already been tested in this path.
            private bool IsAlreadyTested(Type type)
            {
                // For the open segment, a candidate equal to its leading end would add a step that
                // goes nowhere. The check is skipped when both ends are the same type.
                var innerTypes = _testPath[_searchIndex];
                
                // Skip paths where both types are equal, thus redundant.
                return innerTypes[0] != innerTypes[1]
                            && innerTypes[IsForwardSearch ? 0 : 1] == type;
            }

            // Determines whether a search that has proceeded forward can use the specified
            // type in a search toward the end.
            private bool IsReverseSearchingAgainstForwardConversion(Type type)
            {
                // Any type already inside a filled segment is refused, so one path never passes
                // through the same type twice.
                return _conversionPath != null
                    && _testPath.Where((path, i) => _conversionPath[i] != null)
                                .Any(path => path.Contains(type));
            }

            public Type GetLeadingType()
            {
                return GetLeadingType(IsForwardSearch);
            }

            public ConversionSearch[] Append(Type type)
            {
                // terminals is the open [from, to] pair. A forward search extends from its first
                // type, a backward search into its second.
                var terminals = _testPath[_searchIndex];
                Type dataType;
                Type resultType;
                ConversionPath conversion;
                if (IsForwardSearch)
                {
                    dataType = terminals[0];
                    resultType = terminals[1];
                    // Forward keys come from this dictionary's result types, so the indexer finds
                    // the entry. The backward lookup at 972 relies on Update having recorded the
                    // data type in the reverse list.
                    conversion = ConversionPathCache[dataType][type];
                }
                else
                {
                    var leadingType = terminals[1];
                    resultType = terminals[0];
                    conversion = ConversionPathCache[type][leadingType];
                }

                int originalPathCount = _testPath.Length;
                var conversionTypePath = conversion.Path;

                // No inner type of the conversion may be an illegal type.
                if (conversionTypePath.Take(conversionTypePath.Count - 1).Skip(1).Any(IsIllegalType))
                    return new ConversionSearch[0];

                // Reaching the other end of the one open segment closes it. Only one segment is
                // ever open, because each expansion fills the side it grows from. A search index
                // of -1 therefore marks the whole path complete.
                if (type == resultType)
                {
                    var newTestPath = new IList<Type>[originalPathCount];
                    var newConversionPath = new ConversionPath[originalPathCount];
                    // With one segment there is nothing else to keep, and _conversionPath is still
                    // null for a seed search, which Array.Copy would reject.
                    if (originalPathCount > 1)
                    {
                        Array.Copy(_testPath, newTestPath, originalPathCount);
                        Array.Copy(_conversionPath, newConversionPath, originalPathCount);
                    }
                    newTestPath[_searchIndex] = conversionTypePath;
                    newConversionPath[_searchIndex] = conversion;
                    var conversionSearch = new ConversionSearch(newConversionPath, newTestPath, -1, true);
                    return new[] { conversionSearch };
                }

                var newPath = new IList<Type>[originalPathCount + 1];
                var newConversions = new ConversionPath[originalPathCount + 1];
                for (int i = 0; i < originalPathCount; ++i)
                {
                    if (i == _searchIndex)
                    {
                        if (IsForwardSearch)
                        {
                            newPath[i] = conversionTypePath;
                            newPath[i + 1] = new[] { type, resultType };
                            newConversions[i] = conversion;
                        }
                        else
                        {
                            newPath[i] = new[] { resultType, type };
                            newPath[i + 1] = conversionTypePath;
                            newConversions[i + 1] = conversion;
                        }
                    }
                    else
                    {
                        // Segments after the one being split move one slot to the right.
                        int effectiveIndex = i + (i < _searchIndex ? 0 : 1);
                        newPath[effectiveIndex] = _testPath[i];
                        newConversions[effectiveIndex] = _conversionPath[i];
                    }
                }
                // Growing forward fills slot i and leaves the open pair at i + 1. Growing backward
                // fills i + 1 and leaves the open pair at i.
                int searchIndex = _searchIndex + (IsForwardSearch ? 1 : 0);
                var forwardSearch = new ConversionSearch(newConversions, newPath, searchIndex, true);
                // Both directions are returned so the next step may grow either end of the new
                // open segment.
                var reverseSerch = new ConversionSearch(newConversions, newPath, searchIndex, false);
                return new[] { forwardSearch, reverseSerch };
            }

            private Type GetLeadingType(bool isForwardSearch)
            {
                if (_searchIndex < 0)
                    return null;
                var innerPath = _testPath[_searchIndex];
                return innerPath[isForwardSearch ? 0 : 1];
            }

            private IEnumerable<Type> ToConversionTypeEnumerable()
            {
                for (int i = 0; i < _testPath.Length; ++i)
                {
                    var testPath = _testPath[i];
                    // Each later segment starts with the type the previous one ended on, so that
                    // joint is skipped. For example, [A, B] and [B, C] flatten to A, B, C.
                    bool first = (i <= 0);
                    int copyStart = first ? 0 : 1;
                    for (int j = copyStart; j < testPath.Count; ++j)
                        yield return testPath[j];
                }
            }

            private static int GetNullSearchItemCost(Type type)
            {
                // A complete search has no leading type and adds nothing to the estimate.
                return type != null ? ConversionPathCache[type].MinimumCost : 0;
            }

            private static void GetSearchCostIncrementSizePenaltyAndValidity(bool forward, Type type, IEnumerable<ConversionPath> conversionPaths, out int cost, out uint penalty)
            {
                // Every open segment is estimated at the leading type's cheapest stored
                // conversion. For example, a leading type whose cheapest conversion is Lossless
                // adds 1.
                int caseCost = GetNullSearchItemCost(type);

                if (conversionPaths == null)
                {
                    cost = caseCost;
                    // No segment is filled yet, so the penalty is 0. Among equal-cost searches
                    // this one is dequeued last.
                    penalty = 0;
                }
                else
                {
                    cost = 0;
                    penalty = uint.MaxValue;
                    foreach (var conversionPath in conversionPaths)
                    {
                        if (conversionPath == null)
                            cost += caseCost;
                        else
                        {
                            cost += conversionPath.Cost;
                            // With unchecked uint arithmetic, starting at uint.MaxValue and adding
                            // 1 + p per filled segment gives p1 + 1 + p2 for two segments. That is
                            // the same total ConversionPath.Append records for their join.
                            penalty += 1 + conversionPath.SizeChangePenalty;
                        }
                    }
                }

                // Direction is carried by the sign of the cost: IsForwardSearch reads it, and
                // Equals and the hash code tell otherwise equal forward and backward searches
                // apart.
                if (!forward)
                    cost = -cost;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as ConversionSearch);
            }

            public bool Equals(ConversionSearch other)
            {
                if (ReferenceEquals(this, other))
                    return true;
                // Cost and index are compared first so the full type-sequence comparison runs only
                // for likely matches.
                if (!ReferenceEquals(other, null)
                    && Equals(_searchingCost, other._searchingCost)
                    && Equals(_searchIndex, other._searchIndex))
                    return ToConversionTypeEnumerable().SequenceEqual(other.ToConversionTypeEnumerable());
                return false;
            }

            // This comparison method is defined so that if path 'A' has a search cost 3 and search
            // cost 8, while path 'B' has a search cost 3 and search cost 7, A is "less than" B because
            // A is more likely to be expanded and considered "closer" to the search goal.
            public int CompareTo(ConversionSearch other)
            {
                // Any search compares less than null. PrioritySearchQueue depends on this so that
                // nothing is rejected against _best before a complete search exists.
                if (ReferenceEquals(other, null))
                    return -1;
                int estimatedCost = EstimatedCost;
                var compareTo = estimatedCost.CompareTo(other.EstimatedCost);
                // On equal estimated cost the search with the larger _sizeChangePenalty compares
                // lower, and PrioritySearchQueue dequeues the lowest first.
                if (compareTo == 0)
                    compareTo = other._sizeChangePenalty.CompareTo(_sizeChangePenalty);
                return compareTo;
            }

            public override int GetHashCode()
            {
                return _hashCode;
            }

            private static int GenerateHashCode(int searchIndex, int searchCost, IEnumerable<Type> conversionPath)
            {
                unchecked
                {
                    // Multiply by 33 and XOR per item. It is computed once in the constructor,
                    // which is valid because every field it reads is readonly.
                    int hashCode = searchIndex.GetHashCode();
                    hashCode = ((hashCode << 5) + hashCode) ^ searchCost.GetHashCode();
                    foreach (var testPath in conversionPath)
                        hashCode = ((hashCode << 5) + hashCode) ^ testPath.GetHashCode();
                    return hashCode;
                }
            }
        }

        // This is a queue for all of the currently invalidated conversion paths (per attempt to convert from A->B).  The intended
        // usage pattern is to have this queue and process the best path at the end until that path needs to be expanded because
        // it's either complete, or reaches the end of its conversions.  If we successfully expand (add children paths), then
        // all of the new children paths are added to the queue and the process begins again.  From some experimentation, we
        // have found that if we remove equivalent paths, we do not have any problems with memory.
        //
        // There is also one further thing we do to prevent most of the path explosion that would ordinarily occur.  We keep
        // track of the best path we can currently find.  We store this in _best.  Once we have a complete path, only
        // new paths that are better can be expanded.
        private sealed class PrioritySearchQueue
        {
            // Bounds the maximum number of conversions we can use when converting a type.
            private const int MaxConversionLength = 5;
            private readonly HashSet<ConversionSearch> _published = new HashSet<ConversionSearch>();
            private readonly List<ConversionSearch> _sortedTests = new List<ConversionSearch>();
            private ConversionSearch _best;

            public PrioritySearchQueue(Type dataType, Type resultType)
            {
                var forward = new ConversionSearch(dataType, resultType, true);
                var backward = new ConversionSearch(dataType, resultType, false);
                Enqueue(forward, backward);
            }

            public void Enqueue(params ConversionSearch[] searches)
            {
                foreach (var search in searches)
                {
                    // This prevents any instances that are worse than the best case
                    if (search.CompareTo(_best) > 0 || search.ConversionLength > MaxConversionLength || search.EstimatedCost > ConversionPath.Invalid.Cost)
                        continue;

                    if (_published.Add(search))
                    {
                        // ReverseSearchComparer inverts CompareTo, so BinarySearch works on the
                        // descending order. On an exact match the index walks left past equal
                        // entries. The new search goes in ahead of them, so searches already
                        // queued with the same rank are dequeued before it.
                        var searchEntry = _sortedTests.BinarySearch(search, ReverseSearchComparer.Instance);
                        if (searchEntry < 0)
                            searchEntry = ~searchEntry;
                        else if (searchEntry < _sortedTests.Count)
                        {
                            while (searchEntry > 0 && _sortedTests[searchEntry - 1].CompareTo(search) == 0)
                                --searchEntry;
                        }
                        _sortedTests.Insert(searchEntry, search);

                        // If the search is complete then it's the best path since the queue is sorted by largest cost.  Leftover elements are discarded.
                        if (search.IsComplete)
                        {
                            // Entries before the insertion point compare greater than this
                            // complete search and can no longer win, so they are dropped. Equal
                            // and lower entries stay queued. From here on, Enqueue refuses any
                            // search that compares greater than _best.
                            _best = search;
                            _sortedTests.RemoveRange(0, searchEntry);
                        }
                    }
                }
            }

            public bool Dequeue(out ConversionSearch search)
            {
                // _sortedTests is kept in descending CompareTo order, so the last element has the
                // lowest estimated cost and is taken first. Removing from the end avoids shifting
                // the list.
                int elementCount = _sortedTests.Count - 1;
                if (elementCount < 0)
                    search = null;
                else
                {
                    search = _sortedTests[elementCount];
                    _sortedTests.RemoveAt(elementCount);
                }
                return !ReferenceEquals(search, null);
            }

            private sealed class ReverseSearchComparer : IComparer<ConversionSearch>
            {
                private ReverseSearchComparer()
                {
                }

                public int Compare(ConversionSearch x, ConversionSearch y)
                {
                    // This method specifically expects x and y to be reversed.
                    return y.CompareTo(x);
                }

                public static readonly PrioritySearchQueue.ReverseSearchComparer Instance = new PrioritySearchQueue.ReverseSearchComparer();
            }
        }
        #endregion

        // Describes the cost against which conversions are measured.
        private enum ConversionCost

        {
            /// <summary>
            /// Each level is ten times the one below. Within MaxConversionLength of 5, five Normal
            /// steps (50) still beat one CrossContinuous step (100), and five Lossless steps (5)
            /// beat one Normal step. Maximum (1000) exceeds five CrossContinuous steps (500).
            /// </summary>
            Lossless = 1,
            Normal = 10,
            CrossContinuous = 100,
            Maximum = 1000,
        }
    }
}
