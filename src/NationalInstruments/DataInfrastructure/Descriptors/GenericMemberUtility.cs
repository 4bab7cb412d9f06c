using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Provides methods for creating optimized, strongly-typed delegates for <see cref="Type"/> generic type
    /// definitions and <see cref="MethodInfo"/> for generic method definitions and applying them to
    /// specific closed types.
    /// </summary>
    public static class GenericMemberUtility
    {
        #region Fields

        /// <summary>
        /// Shared empty result for every non-match. Callers only test Count or Any on it.
        /// </summary>
        private static readonly ReadOnlyCollection<TypeArgumentAssignments> NoTypeArgumentAssignments =
            new TypeArgumentAssignments[0].ToReadOnlyCollection();
        /// <summary>
        /// Results are cached per thread, so the map needs no locking, but each thread computes a
        /// given (base, derived) pair once for itself. GetAssignedTypeArgumentsCore calls back into
        /// GetAssignedTypeArguments for array elements, partly open arguments and parameter
        /// constraints.
        /// </summary>
        private static readonly ThreadLocal<LazyLocalMap<KeyValuePair<Type, Type>, ReadOnlyCollection<TypeArgumentAssignments>>>
            s_typeArgumentAssignmentsMap = new ThreadLocal<LazyLocalMap<KeyValuePair<Type, Type>, ReadOnlyCollection<TypeArgumentAssignments>>>(() =>
                new LazyLocalMap<KeyValuePair<Type, Type>, ReadOnlyCollection<TypeArgumentAssignments>>(GetAssignedTypeArgumentsCore));

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a maker for delegates used to create data type descriptors.
        /// </summary>
        public static IGenericMaker<Func<TResult>> CreateTypeMaker<TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<TResult>(candidates);
        }

        /// <inheritdoc cref="CreateTypeMaker{TResult}(Type[])"/>
        public static IGenericMaker<Func<T1, TResult>> CreateTypeMaker<T1, TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<T1, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateTypeMaker{TResult}(Type[])"/>
        public static IGenericMaker<Func<T1, T2, TResult>> CreateTypeMaker<T1, T2, TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<T1, T2, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateTypeMaker{TResult}(Type[])"/>
        public static IGenericMaker<Func<T1, T2, T3, TResult>> CreateTypeMaker<T1, T2, T3, TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<T1, T2, T3, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateTypeMaker{TResult}(Type[])"/>
        public static IGenericMaker<Func<T1, T2, T3, T4, TResult>> CreateTypeMaker<T1, T2, T3, T4, TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<T1, T2, T3, T4, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateTypeMaker{TResult}(Type[])"/>
        public static IGenericMaker<Func<T1, T2, T3, T4, T5, TResult>> CreateTypeMaker<T1, T2, T3, T4, T5, TResult>(params Type[] candidates)
        {
            return new GenericTypeMaker<T1, T2, T3, T4, T5, TResult>(candidates);
        }
                
        /// <summary>
        /// Gets a maker for delegates used to call generic method definitions.
        /// </summary>
        /// <remarks>
        /// The method calls must be invocations of static methods made using a Func type declared in
        /// <see cref="GenericMemberUtility"/> that matches the number of arguments taken by the method.
        /// Arguments that match methods of <see cref="Type"/> <typeparamref name="T1"/>... are passed as-is.
        /// For other methods, the arguments are cast to their declared type.
        /// </remarks>
        public static IGenericMaker<Func<TResult>> CreateMethodMaker<TResult>(params Expression<Func<TResult>>[] candidates)
        {
            // The expressions are only read for the method they call. See GetMethodInfos.
            return new GenericMethodMaker<TResult>(candidates);
        }

        /// <inheritdoc cref="CreateMethodMaker{TResult}(Expression{Func{TResult}}[])"/>
        public static IGenericMaker<Func<T1, TResult>> CreateMethodMaker<T1, TResult>(params Expression<Func<TResult>>[] candidates)
        {
            return new GenericMethodMaker<T1, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateMethodMaker{TResult}(Expression{Func{TResult}}[])"/>
        public static IGenericMaker<Func<T1, T2, TResult>> CreateMethodMaker<T1, T2, TResult>(params Expression<Func<TResult>>[] candidates)
        {
            return new GenericMethodMaker<T1, T2, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateMethodMaker{TResult}(Expression{Func{TResult}}[])"/>
        public static IGenericMaker<Func<T1, T2, T3, TResult>> CreateMethodMaker<T1, T2, T3, TResult>(params Expression<Func<TResult>>[] candidates)
        {
            return new GenericMethodMaker<T1, T2, T3, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateMethodMaker{TResult}(Expression{Func{TResult}}[])"/>
        public static IGenericMaker<Func<T1, T2, T3, T4, TResult>> CreateMethodMaker<T1, T2, T3, T4, TResult>(params Expression<Func<TResult>>[] candidates)
        {
            return new GenericMethodMaker<T1, T2, T3, T4, TResult>(candidates);
        }

        /// <inheritdoc cref="CreateMethodMaker{TResult}(Expression{Func{TResult}}[])"/>
        public static IGenericMaker<Func<T1, T2, T3, T4, T5, TResult>> CreateMethodMaker<T1, T2, T3, T4, T5, TResult>(params Expression<Func<TResult>>[] candidates)
        {
            return new GenericMethodMaker<T1, T2, T3, T4, T5, TResult>(candidates);
        }

#pragma warning restore 1574

        /// <summary>
        /// Determines how generic type argument values are assigned in a generic type definition that
        /// matches the specified pair of types.
        /// </summary>
        public static ReadOnlyCollection<TypeArgumentAssignments> GetAssignedTypeArguments(Type baseType, Type derivedType)
        {
            // Both types are required, and the pair is looked up in this thread's cache in (base,
            // derived) order.
            baseType.GuardParam("baseType").NotNull();
            derivedType.GuardParam("derivedType").NotNull();

            var key = new KeyValuePair<Type, Type>(baseType, derivedType);
            var map = s_typeArgumentAssignmentsMap.Value;
            return map[key];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Key.Key is the declared base type and Key.Value is the candidate derived type. The order
        /// matters: swapping them asks a different question.
        /// </summary>
        private static ReadOnlyCollection<TypeArgumentAssignments> GetAssignedTypeArgumentsCore(
            KeyValuePair<Type, Type> key)
        {
            var baseType = key.Key;
            var derivedType = key.Value;
            var baseTypeInfo = ReflectionCompatibility.GetTypeInfo(baseType);

            // Validate the base type is a constructed type or an array of a constructed type.
            if (!baseTypeInfo.ContainsGenericParameters)
            {
                // If the base type is a constructed type, that type may be a base type or interface of the
                // base type.  If one of the types declared for the arguments is a generic parameter,
                // we don't need to know the runtime type because we will just create a list of constraints
                // that must be satisfied later.
                if (baseTypeInfo.IsAssignableFrom(ReflectionCompatibility.GetTypeInfo(derivedType)))
                {
                    // A closed base needs no inference. The result repeats the base's own
                    // arguments on both sides, such as [int] and [int] for IList<int> against
                    // List<int>, or the element type for int[].
                    Type[] unusedTypeArguments = baseType.IsArray
                        ? new[] { baseType.GetElementType() }
                        : baseTypeInfo.GetGenericArguments();
                    var assignment = new TypeArgumentAssignments(
                        baseType,
                        baseType,
                        derivedType,
                        unusedTypeArguments,
                        unusedTypeArguments);
                    return new[] { assignment }.ToReadOnlyCollection();
                }
                return NoTypeArgumentAssignments;
            }
            // If the base type is a generic parameter, we only need to make sure the derived type could
            // potentially satisfy the base type.  The type may be resolved later, in which caseit will be
            // validated again.
            if (baseType.IsGenericParameter)
            {
                // A bare generic parameter matches when the derived type meets its attribute and
                // type constraints. Example: T where T : struct against int gives arguments [T]
                // and assignments [int].
                return ContainsGenericParameterConstraints(baseType, derivedType)
                    ? new[] { new TypeArgumentAssignments(
                        baseType,
                        derivedType,
                        derivedType,
                        new[] { baseType },
                        new[] { derivedType }) }.ToReadOnlyCollection()
                    : NoTypeArgumentAssignments;
            }

            // Validate array as well.
            if (baseType.IsArray)
            {
                // Arrays match only arrays of the same rank: T[] never matches T[,] or a non-array
                // type.
                if (!derivedType.IsArray || baseType.GetArrayRank() != derivedType.GetArrayRank())
                    return NoTypeArgumentAssignments;

                // Because of covariance, an array of string could be assigned to an array of object.
                var assignments = GetAssignedTypeArguments(baseType.GetElementType(), derivedType.GetElementType());
                // Only the first element match becomes the array's assignment. Any further element
                // matches are not carried over.
                if (assignments.Count > 0)
                {
                    var assignment = assignments[0];

                    var declarationType = baseType;
                    var runtimeType = derivedType;
                    var definitionType = derivedType;
                    var unambiguousDefinitionTypes = new[] { assignment.BaseType };
                    var assignedTypes = new[] { assignment.DerivedType };
                    var mappedAssignment = new TypeArgumentAssignments(
                        declarationType,
                        runtimeType,
                        definitionType,
                        unambiguousDefinitionTypes,
                        assignedTypes);
                    return new[] { mappedAssignment }.ToReadOnlyCollection();
                }
                return NoTypeArgumentAssignments;
            }

            // Try to find a closed interface or base class in derived type's ancestors that matches the
            // static base type.
            var ancestors = new List<Type>();
            // GetInterfaces does not include the type itself, so an interface derived type is
            // added explicitly to let IEnumerable<T> match IEnumerable<int> directly.
            if (baseTypeInfo.IsInterface)
            {
                // Array is an exception to this rule; it does not declare the original interfaces
                ancestors.AddRange(derivedType.GetInterfaces());
                if (ReflectionCompatibility.GetTypeInfo(derivedType).IsInterface)
                {
                    // Inherited types returns base classes but not derived interface types
                    ancestors.Add(derivedType);
                }
            }
            else
            {
                ancestors.AddRange(derivedType.GenerateUntilNull(t => ReflectionCompatibility.GetTypeInfo(t).BaseType));
            }
            var declarationGenericType = baseType.GetGenericTypeDefinition();
            var hasParamters= baseTypeInfo.GetGenericArguments();
            var candidateAssignmentsList = new List<TypeArgumentAssignments>();
            // Several ancestors can match one definition. A class implementing both
            // IEnumerable<int> and IEnumerable<string> gives two candidates for IEnumerable<T>, in
            // the order the ancestors were listed.
            foreach (var ancestor in ancestors)
            {
                var ancestorTypeInfo = ReflectionCompatibility.GetTypeInfo(ancestor);
                if (!ancestorTypeInfo.IsGenericType
                    || declarationGenericType != ancestor.GetGenericTypeDefinition())
                    continue;
                var assignedTypeArguments = ancestorTypeInfo.GetGenericArguments();
                if (!ContainsGenericParameterConstraints(hasParamters, assignedTypeArguments))
                    continue;
                candidateAssignmentsList.Add(new TypeArgumentAssignments(
                    baseType,
                    ancestor,
                    derivedType,
                    hasParamters,
                    assignedTypeArguments));
            }
            return candidateAssignmentsList.ToReadOnlyCollection();
        }
        /// <summary>
        /// Positions holding a generic parameter accept any type. Concrete positions must be the
        /// same type, or partly open with the same definition and a recursive match, so
        /// List&lt;T&gt; accepts List&lt;int&gt;. The loop stops at the first failed position. Both
        /// arrays come from the same generic definition, so they have the same length.
        /// </summary>
        private static bool ContainsGenericParameterConstraints(Type[] typeArguments, Type[] decendentTypeArguments)
        {
            var satisfiesConstraints = true;
            for (int i = 0; satisfiesConstraints && i < typeArguments.Length; i++)
            {
                var typeArgument = typeArguments[i];
                if (typeArgument.IsGenericParameter)
                    continue;

                var assignedType = decendentTypeArguments[i];
                satisfiesConstraints = typeArgument == assignedType
                    || (ReflectionCompatibility.GetTypeInfo(typeArgument).ContainsGenericParameters
                       && ReflectionCompatibility.GetTypeInfo(assignedType).IsGenericType
                       && typeArgument.GetGenericTypeDefinition() == assignedType.GetGenericTypeDefinition()
                       && GetAssignedTypeArguments(typeArgument, assignedType).Any());
            }
            return satisfiesConstraints;
        }

        /// <summary>
        /// Attribute constraints such as struct, class or new() are checked first. Then every
        /// declared constraint must match the derived type, and a parameter with no declared
        /// constraints passes, since All is true on an empty set.
        /// </summary>
        private static bool ContainsGenericParameterConstraints(
            Type baseType,
            Type derivedType)
        {
            var genericParameter = ReflectionCompatibility.GetTypeInfo(baseType);

            // Check that the derived type's "struct" or "new()" attributes satisfy the generic parameter's corresponding attributes.
            var satisfiesConstraints =
                OpenTypeArgument.SatisfiesAttributeConstraints(derivedType, genericParameter.GenericParameterAttributes);

            // Check that all constraints (greater than object) are implemented.
            if (satisfiesConstraints)
            {
                var constraints = genericParameter.GetGenericParameterConstraints();
                satisfiesConstraints = constraints.All(constraint =>
                    GetAssignedTypeArguments(constraint, derivedType).Any());
            }
            return satisfiesConstraints;
        }
        #endregion

        #region Types

        /// <summary>
        /// The private parameterless constructor of this class is a marker for a value type's
        /// implicit parameterless constructor, which is not among the public constructors that
        /// GetConstructors enumerates. MakeInvoker recognizes it by reference and emits a plain new
        /// of the closed type. Its empty parameter array lets TryMapArguments succeed when the
        /// delegate has no parameters.
        /// </summary>
        private sealed class StructParameterlessConstructorProxy
        {
            private StructParameterlessConstructorProxy()
            {
            }

            public static readonly KeyValuePair<ConstructorInfo, ParameterInfo[]> Value = new KeyValuePair<ConstructorInfo, ParameterInfo[]>(
                ReflectionCompatibility.GetConstructor(typeof(StructParameterlessConstructorProxy), null, Accessibility.NonPublic),
                new ParameterInfo[0]);
        }
        private abstract class GenericMaker<TDelegate, TMember> : IGenericMaker<TDelegate>
           where TDelegate : class
           where TMember : MemberInfo
        {
            #region Fields

            /// <summary>
            /// Generic arguments of the delegate type, with the result last. Func&lt;T1, T2,
            /// TResult&gt; gives [T1, T2, TResult], so InvokerArgumentCount is 2.
            /// </summary>
            protected static readonly ReadOnlyCollection<Type> InvokerArgumentTypes = ReflectionCompatibility.GetTypeInfo(typeof(TDelegate)).GetGenericArguments().ToReadOnlyCollection();

            private readonly ReadOnlyCollection<MemberInfo> _candidateDefinitions;
            private readonly ReadOnlyCollection<Candidate> _candidates;
            private readonly LazyMap<KnownTypeArgument[], Tuple<TDelegate, Type[]>> _resultsMap;

            private IDictionary _additionalResults;

            #endregion

            #region Construction

            protected GenericMaker(TMember[] candidates)
            {
                candidates.GuardParam("candidates")
                    .NotNull()
                    .NotEmpty()
                    .NoNullElements();

                _candidateDefinitions = candidates.ToReadOnlyCollection<MemberInfo>();
                _candidates = GetCandidates(candidates);
                // The map compares keys element by element, so equal argument arrays share one
                // entry. Missing entries are built by MakeAlternateResult.
                _resultsMap = new LazyMap<KnownTypeArgument[], Tuple<TDelegate, Type[]>>(
                    MakeAlternateResult,
                    ArrayEqualityComparer<KnownTypeArgument>.Instance);
            }

            protected sealed class Candidate
            {
                #region Fields

                public readonly TMember Member;
                public readonly ReadOnlyCollection<OpenTypeArgument> OpenTypeArguments;

                #endregion

                #region Construction

                private Candidate(
                    TMember member,
                    ReadOnlyCollection<OpenTypeArgument> openTypeArguments)
                {
                    Member = member;
                    OpenTypeArguments = openTypeArguments;
                }

                #endregion

                #region Methods

                public static ReadOnlyCollection<Candidate> GetCandidates(
                    TMember[] candidates,
                    Func<TMember, ReadOnlyCollection<OpenTypeArgument>> getOpenTypeArguments)
                {
                    return candidates
                        .Select(c => new Candidate(c, getOpenTypeArguments(c)))
                        .ToArray()
                        .ToReadOnlyCollection();
                }

                #endregion
            }

            #endregion

            #region Abstract Members

            protected abstract ReadOnlyCollection<Candidate> GetCandidates(TMember[] candidates);

            protected abstract bool IsGenericMemberDefinition(TMember member);

            protected abstract TMember MakeGenericMember(TMember member, Type[] typeArguments);

            protected abstract TDelegate MakeCore(ReadOnlyCollection<Candidate> candidates, KnownTypeArgument[] knownTypeArguments);

            #endregion

            #region IGenericMaker<TDelegate> Members

            /// <inheritdoc />
            public bool IsCaching
            {
                get
                {
                    return _resultsMap.IsCaching;
                }
            }

            /// <inheritdoc />
            public ReadOnlyCollection<MemberInfo> Candidates
            {
                get
                {
                    return _candidateDefinitions;
                }
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return "{0}: Candidates={1}, IsCaching={2}".FormatWithCurrentCulture(
                    GetType().GetDisplayName(),
                    Candidates.Count,
                    IsCaching);
            }

            /// <inheritdoc />
            public IGenericMaker<TDelegate> DisableCaching()
            {
                _resultsMap.DisableCaching();
                return this;
            }

            /// <inheritdoc />
            public IGenericMaker<TDelegate> Cache(TDelegate specialization, params Tuple<Type, Type>[] expectedTypeArguments)
            {
                // A null pair leaves its position null both in the key and in the recorded
                // assignments.
                var guard = expectedTypeArguments.GuardParam("expectedTypeArguments")
                    .NotNull()
                    .ElementSatisfies(
                        expectedTypeArguments.IndexOf(pair => pair != null && pair.Item1 == null),
                        "The known data type must be specified for all non-null expected type arguments.");

                var typeCount = expectedTypeArguments.Length;
                var knownTypeArguments = new Type[typeCount];
                var argumentAssignments = new Type[typeCount];
                for (var i = 0; i < typeCount; i++)
                {
                    var expectation = expectedTypeArguments[i];
                    if (expectation == null)
                        continue;

                    knownTypeArguments[i] = expectation.Item1;
                    argumentAssignments[i] = expectation.Item2;
                }

                var knownArguments = KnownTypeArgument.GetArguments(knownTypeArguments);
                // Only one entry may exist per key. Make checks the recorded assignment types on
                // first use and falls back to a computed result if they differ.
                guard.Satisfies(
                    !_resultsMap.CurrentlyContainsKey(knownArguments),
                    "An entry for the specified known type arguments has already been created.");

                _resultsMap[knownArguments] = Tuple.Create(specialization, argumentAssignments);
                return this;
            }

            /// <inheritdoc />
            public TDelegate Make(Type knownTypeArgument)
            {
                var maker = knownTypeArgument;
                // The untyped field holds one dictionary at a time. A call with another arity gets
                // null from this cast, and its own dictionary replaces the stored one.
                var additionalResults = _additionalResults as NIConcurrentDictionary<Type, TDelegate>;
                TDelegate delegateResult;
                if (additionalResults != null && additionalResults.TryGetValue(maker, out delegateResult))
                    return delegateResult;

                // The one-element array goes through the same map as the params overload, and the
                // dictionary only shortcuts repeated calls.
                delegateResult = Make(new[] {knownTypeArgument});

                CacheDelegateResult(additionalResults, maker, delegateResult);
                return delegateResult;
            }

            /// <inheritdoc />
            public TDelegate Make(Type knownTypeArgument1, Type knownTypeArgument2)
            {
                var maker = new TypePair(knownTypeArgument1, knownTypeArgument2);
                var additionalResults = _additionalResults as NIConcurrentDictionary<TypePair, TDelegate>;
                TDelegate delegateResult;
                if (additionalResults != null && additionalResults.TryGetValue(maker, out delegateResult))
                    return delegateResult;

                delegateResult = Make(new[] {knownTypeArgument1, knownTypeArgument2});

                CacheDelegateResult(additionalResults, maker, delegateResult);
                return delegateResult;
            }

            /// <inheritdoc />
            public TDelegate Make(Type knownTypeArgument1, Type knownTypeArgument2, Type knownTypeArgument3)
            {
                var maker = new TypeTriple(knownTypeArgument1, knownTypeArgument2, knownTypeArgument3);
                var additionalResults = _additionalResults as NIConcurrentDictionary<TypeTriple, TDelegate>;
                TDelegate delegateResult;
                if (additionalResults != null && additionalResults.TryGetValue(maker, out delegateResult))
                    return delegateResult;

                delegateResult = Make(new[] {knownTypeArgument1, knownTypeArgument2, knownTypeArgument3});

                CacheDelegateResult(additionalResults, maker, delegateResult);
                return delegateResult;
            }

            /// <inheritdoc />
            public TDelegate Make(params Type[] knownTypeArguments)
            {
                knownTypeArguments.GuardParam("knownTypeArguments").NotNull();

                var knownArguments = KnownTypeArgument.GetArguments(knownTypeArguments);
                var result = _resultsMap[knownArguments];

                // If  the result's recorded the expected input types are not the same types we've been asked to make from, don't use the result.
                var resultAssignments = result.Item2;
                // Only entries added by Cache carry assignments. knownTypeArguments must be at
                // least as long as the array passed to Cache, because positions are compared index
                // by index.
                if (resultAssignments.Length > 0)
                {
                    // If the known types are the same as the result assignment types from an in exact match, don't bother examining the results again.
                    var match = true;
                    for (var i = 0; match && i < resultAssignments.Length; ++i)
                    {
                        var knownType = knownTypeArguments[i];
                        var resultType = resultAssignments[i];

                        var knownDescriptorType = knownType.GetValueOrDefault<Type, Type>(DataTypeDescriptors.GetDescriptorType);
                        match = resultType == knownDescriptorType;
                    }

                    // The entry is rewritten with no assignments, so this comparison runs once per
                    // key.
                    result = match
                                 ? Tuple.Create(result.Item1, ReflectionCompatibility.EmptyTypes)
                                 : MakeAlternateResult(knownArguments);
                    _resultsMap[knownArguments] = result;
                }

                return result.Item1;
            }

            #endregion

            #region Members

            protected static int InvokerArgumentCount
            {
                get { return InvokerArgumentTypes.Count - 1; }
            }

            /// <summary>
            /// Each invoker argument type must be the member's parameter type or a base of it. When
            /// the parameter is narrower, the argument is cast at call time. Example: an object
            /// invoker argument for a string parameter is converted and throws if the value is not
            /// a string. A string invoker argument for an object parameter is rejected.
            /// memberParameters must hold at least InvokerArgumentCount entries, which the callers
            /// ensure by matching counts.
            /// </summary>
            private static bool TryMapArguments(ParameterInfo[] memberParameters,
                                                out Expression[] memberArguments,
                                                out ParameterExpression[] invokerArguments)
            {
                memberArguments = new Expression[InvokerArgumentCount];
                invokerArguments = new ParameterExpression[InvokerArgumentCount];
                for (var i = 0; i < InvokerArgumentCount; i++)
                {
                    // Check if the type is in the Func<...> that is being casted to.
                    var invokerType = InvokerArgumentTypes[i];
                    var parameter = memberParameters[i];
                    var parameterType = parameter.ParameterType;

                    if (invokerType.IsAssignableFrom(parameterType))
                    {
                        invokerArguments[i] = Expression.Parameter(
                            invokerType,
                            parameter.Name);
                        memberArguments[i] = parameterType.IsAssignableFrom(invokerType)
                             ? invokerArguments[i].AssertType<Expression>()
                             : Expression.Convert(invokerArguments[i], parameterType);
                    }
                    else
                    {
                        invokerArguments = null;
                        memberArguments = null;
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns data type descriptors for a <see cref="TMember"/> Based on known and unknown data type descriptors.
            /// </summary>
            /// <remarks>
            /// Because <see cref="KnownTypeArgument"/>s are iterated over in the corresponding order of the <see cref="TMember"/>
            /// <see cref="GenericMemberUtility.GetAssignedTypeArguments"/>, members known types can be evaluated.
            /// </remarks>
            private static IEnumerable<Type[]> GetPossibleTypeArguments(ReadOnlyCollection<OpenTypeArgument> openTypeArguments, KnownTypeArgument[] knownTypeArguments)
            {
                var initialKnownTypes = KnownTypeArgument.InitializeAssignedTypes(openTypeArguments.Count, knownTypeArguments);
                return GetPossibleTypeArguments(openTypeArguments, initialKnownTypes);
            }

            /// <summary>
            /// Returns the first closing that succeeds. A non-generic candidate is returned
            /// unchanged once any complete argument array exists. Returns null when no array closes
            /// the member.
            /// </summary>
            protected TMember GetClosedMember(Candidate candidate, KnownTypeArgument[] knownTypeArguments)
            {
                var candidateMember = candidate.Member;
                foreach (var knownTypes in GetPossibleTypeArguments(candidate.OpenTypeArguments, knownTypeArguments))
                {
                    if (knownTypes == null)
                        continue;

                    // If candidate is closed definition, the given member is the result.
                    if (!IsGenericMemberDefinition(candidateMember))
                        return candidateMember;

                    // Because some generic constraints can't be fully validated until the arguments are explicitly specified, close candidate
                    // members ignoring ArgumentException in order to try alternate possibilities.
                    try
                    {
                        return MakeGenericMember(candidateMember, knownTypes);
                    }
                    catch (ArgumentException ex)
                    {
                        Log.Error("Generic Maker", ex);
                    }
                }
                return null;
            }

            /// <summary>
            /// Compiles a delegate that invokes <paramref name="member"/>, or returns null when its parameters don't fit the invoker's arguments.
            /// </summary>
            protected static TDelegate MakeInvoker(Type closedType, MethodBase member, ParameterInfo[] memberParameters)
            {
                Expression[] memberArguments;
                ParameterExpression[] invokerArguments;
                if (!TryMapArguments(memberParameters, out memberArguments, out invokerArguments))
                    return null;

                // Create the expression for the correct caller.
                var resultType = closedType;
                Expression callExpression;

                var memberConstructor = member as ConstructorInfo;
                if (memberConstructor != null)
                {
                    if (ReferenceEquals(memberConstructor, StructParameterlessConstructorProxy.Value.Key))
                    {
                        resultType = closedType;
                        callExpression = Expression.New(resultType);
                    }
                    else
                    {
                        resultType = memberConstructor.DeclaringType;
                        callExpression = Expression.New(memberConstructor, memberArguments);
                    }
                }
                else
                {
                    // Methods are called as static, so no instance expression is passed.
                    // GetMethodInfos requires every candidate to be static.
                    var memberMethod = member.AssertType<MethodInfo>();
                    resultType = memberMethod.ReturnType;
                    callExpression = Expression.Call(memberMethod, memberArguments);
                }

                // Value-type results are converted to the delegate's result type when they differ,
                // such as int to object. Reference results are used as they are.
                if (ReflectionCompatibility.GetTypeInfo(resultType).IsValueType)
                {
                    var expectedResultType = InvokerArgumentTypes.Last();
                    if (resultType != expectedResultType)
                        callExpression = Expression.Convert(callExpression, expectedResultType);
                }

                var expression = Expression.Lambda<TDelegate>(callExpression, invokerArguments);
                return expression.Compile();
            }

            /// <summary>
            /// Computed results carry no assignments, so Make never rechecks them. The delegate is
            /// null when no candidate could be closed and invoked.
            /// </summary>
            private Tuple<TDelegate, Type[]> MakeAlternateResult(KnownTypeArgument[] knownTypeArguments)
            {
                var result = MakeCore(_candidates, knownTypeArguments);
                return Tuple.Create(result, ReflectionCompatibility.EmptyTypes);
            }

            private void CacheDelegateResult<TKey>(
                NIConcurrentDictionary<TKey, TDelegate> additionalResults,
                TKey maker,
                TDelegate delegateResult)
            {
                // After DisableCaching, the fast-path dictionaries are neither created nor filled.
                if (!IsCaching)
                    return;

                // Use lazy allocation to conserve memory for makers that won't be using cache.
                if (additionalResults == null)
                    _additionalResults = additionalResults = new NIConcurrentDictionary<TKey, TDelegate>();

                additionalResults[maker] = delegateResult;
            }

            private static Type GetAssignedValueTypeOrNull(Type[] assignedValues, Type argument)
            {
                var assignedPosition = argument.GenericParameterPosition;
                return assignedPosition >= 0 ? assignedValues[assignedPosition] : null;
            }

            /// <summary>
            /// Only the first entry that resolves to a type is used. If that type is an interface,
            /// the result is null and later entries are not tried.
            /// </summary>
            private static Type GetAssignedDescriptorTypeOrNull(Type[] assignedValues, OpenTypeArgument unassignedType)
            {
                var forcedTypeAssignment = unassignedType.DescriptorTypeAssignments
                    .Select(type => type.IsGenericParameter
                        ? GetAssignedValueTypeOrNull(assignedValues, type)
                        : type)
                    .WhereNotNull()
                    .FirstOrDefault();
                return forcedTypeAssignment != null
                    && !ReflectionCompatibility.GetTypeInfo(forcedTypeAssignment).IsInterface
                    ? DataTypeDescriptors.GetDescriptorType(forcedTypeAssignment)
                    : null;
            }
            
            /// <summary>
            /// Writes descriptor types into knownTypes in place for positions that were null, so
            /// the caller's array changes. Positions with no forced descriptor stay null and their
            /// derivation constraints are skipped.
            /// </summary>
            private static IList<TypeArgumentAssignments> GetNewlyQualifiedAssignments(IEnumerable<OpenTypeArgument> openTypeArguments, Type[] knownTypes)
            {
                var newlyQualifiedAssignments = new List<TypeArgumentAssignments>();
                foreach (var openTypeArgument in openTypeArguments)
                {
                    // If the argument's type is unset, try to set its value using the definition's restrictions.
                    // If the types can't be assigned due to conflicts, give up.
                    var position = openTypeArgument.Position;
                    if (knownTypes[position] == null)
                    {
                        knownTypes[position] = GetAssignedDescriptorTypeOrNull(
                            knownTypes,
                            openTypeArgument);

                        if (knownTypes[position] == null)
                            continue;
                    }

                    // Find the potential type argument assignments for the corresponding open type parameter.
                    foreach (var baseType in openTypeArgument.DerivationConstraints)
                    {
                        // Each derivation constraint is matched against the type now known at that
                        // position, and every ancestor match becomes a candidate.
                        var argumentAssignments = GetAssignedTypeArguments(baseType, knownTypes[openTypeArgument.Position]);

                        // Proceed to datatype member only if more finite types have been determined.
                        // These types may resolve types that are not unknown.
                        foreach (var assignments in argumentAssignments)
                        {
                            // An assignment is kept only if it has a concrete argument or targets
                            // a position that is still null. Assignments that only restate filled
                            // positions add nothing.
                            if (assignments.Arguments.Any(argument => !argument.IsGenericParameter || knownTypes[argument.GenericParameterPosition] == null))
                                newlyQualifiedAssignments.Add(assignments);
                        }
                    }
                }
                return newlyQualifiedAssignments;
            }

            /// <summary>
            /// Uses an algorithm based on  NextPermutation
            /// http://stackoverflow.com/questions/77631/lexicographic-permutations (and his other version on mathforge)
            /// to iterate through a full rank list of permutations of assigned type arguments.
            /// </summary>
            /// <remarks>
            /// The algorithm is slightly modified to depend on iterating through the <see cref="GenericMemberUtility.GetAssignedTypeArguments"/> available
            /// for each unknown type in the case we don't have enough data information available to even start analyzing.
            /// </remarks>
            private static IEnumerable<Type[]> GetPossibleTypeArguments(ReadOnlyCollection<OpenTypeArgument> openTypeArguments, Type[] initialKnownTypes)
            {
                // Cache to prevent duplicate result from being processed again.
                var cache = new HashSet<Type[]>(ArrayEqualityComparer<Type>.Instance);

                // Tries to fill all unknown list item with types described in restrictions.
                // When unknown types are found that we don't have data for, they are added to the queue.
                var queue = new HashSet<Type[]>(ArrayEqualityComparer<Type>.Instance) { initialKnownTypes };
                // The queue is a set, so two orderings that reach the same partial result are
                // processed once.
                while (queue.Count > 0)
                {
                    var currentPermutation = queue.First();
                    // The permutation is removed before GetNewlyQualifiedAssignments writes
                    // descriptor types into it, because both sets hash arrays by content and an
                    // entry must not change while it is stored.
                    queue.Remove(currentPermutation);

                    // Track the number of available type argument assignments for each argument.
                    var newlyQualifiedTypeArguments = GetNewlyQualifiedAssignments(openTypeArguments, currentPermutation);

                    // If any type argument has one type available, begin tracking the same index of the available candidate assignments
                    // such that each time the arguments shift by one position, they will also shift by one candidate type if available.
                    // When there are no candidates available, go back to the previous iteration of the that argument permutation.
                    var trackedArrayIndices = Enumerable.Range(0, newlyQualifiedTypeArguments.Count).ToArray();

                    // Because the number of argument in the assigned type may vary from candidate to candidate,
                    // this loop gradually will mark trackedArrayIndices as being not available.
                    // When we've run out of types, the loop gives up on the permutation.
                    do
                    {
                        // Each ordering works on its own copy, so filling positions never changes
                        // currentPermutation or an array already queued or yielded.
                        var newTypeAssignmentsPermutation = new Type[currentPermutation.Length];

                        Array.Copy(currentPermutation, 0, newTypeAssignmentsPermutation, 0, currentPermutation.Length);
                        var unknownIndex = Array.IndexOf(newTypeAssignmentsPermutation, null);

                        // Assignments are applied from the last tracked index back to the first. A
                        // position keeps the first type written to it, so the ordering decides
                        // which of two conflicting assignments wins.
                        for (var listIndex = trackedArrayIndices.Length - 1; unknownIndex >= 0 && listIndex >= 0; listIndex--)
                        {
                            var orderedAssignmentsIndex = trackedArrayIndices[listIndex];
                            var orderedAssignments = newlyQualifiedTypeArguments[orderedAssignmentsIndex];
                            if (TrySetUnknownArguments(orderedAssignments, newTypeAssignmentsPermutation))
                                unknownIndex = Array.IndexOf(newTypeAssignmentsPermutation, null, unknownIndex);
                        }

                        // If unknown types are still available that we don't have information for,
                        // mark the result for later processing.
                        if (unknownIndex >= 0)
                        {
                            queue.Add(newTypeAssignmentsPermutation);
                            // In a do-while loop, continue jumps to the NextPermutation condition,
                            // so the remaining orderings are still tried.
                            continue;
                        }

                        // If the added set is distinct from previous additions and is satisfies the generic
                        // gate's constraints, return it as a valid answer without queuing all possible answers.
                        if (cache.Add(newTypeAssignmentsPermutation)
                            && OpenTypeArgument.SatisfiesConstraints(openTypeArguments, newTypeAssignmentsPermutation))
                        {
                            yield return newTypeAssignmentsPermutation;
                        }
                    }
                    while (NextPermutation(trackedArrayIndices));

                    // Remove  the original permutation since we have iterated through all its variations.
                    queue.Remove(currentPermutation);
                }
            }

            /// <summary>
            /// Sets all unknown values of <paramref name="typeArguments"/> given that the TypeArgumentAssignments can  all be resolved without conflicting.
            /// </summary>
            private static bool TrySetUnknownArguments(TypeArgumentAssignments typeArguments, Type[] typeArgumentsPermutation)
            {
                var argumentCount = typeArguments.Arguments.Count;
                var completelyUpdated = true;
                var openedArguments = new List<int>();

                // Determine whether the possibilities are completely contained in typeArguments possibleValueAssignments.
                for (var i = 0; completelyUpdated && i < argumentCount; i++)
                {
                    var argument = typeArguments.Arguments[i];
                    // Concrete arguments carry no parameter position and are skipped.
                    if (!argument.IsGenericParameter)
                        continue;

                    var assignment = typeArguments.Assignments[i];
                    var position = argument.GenericParameterPosition;
                    var fullTypeArgument = typeArgumentsPermutation[position];
                    if (ReferenceEquals(fullTypeArgument, null))
                    {
                        openedArguments.Add(position);
                        typeArgumentsPermutation[position] = assignment;
                    }
                    else
                    {
                        completelyUpdated = ReferenceEquals(fullTypeArgument, assignment);
                    }
                }

                // If the possibilities do not fit, reset position values.
                if (!completelyUpdated)
                {
                    foreach (var modifiedPosition in openedArguments)
                        typeArgumentsPermutation[modifiedPosition] = null;
                }

                return completelyUpdated ? openedArguments.Count > 0 : false;
            }

            /// <summary>
            /// Picks an updated array of sets next potential
            /// </summary>
            private static bool NextPermutation(int[] trackedArrayIndices)
            {
                // Find longest non-ascending sequence from the end and decrement its position.
                var i = trackedArrayIndices.Length - 2;
                while (i >= 0 && trackedArrayIndices[i] > trackedArrayIndices[i + 1])
                    i--;

                // If there is no previous sequence, the answer is the full permutation.
                if (i < 0)
                    return false;

                // Find the largest value after the initial position and change it.
                var j = trackedArrayIndices.Length - 1;
                while (trackedArrayIndices[i] > trackedArrayIndices[j])
                    j--;
                Swap(ref trackedArrayIndices[i], ref trackedArrayIndices[j]);

                // Reverse the remaining tail
                for (int start = i + 1, end = trackedArrayIndices.Length - 1; end > start; end--, start++)
                    Swap(ref trackedArrayIndices[end], ref trackedArrayIndices[start]);
                return true;
            }

            private static void Swap(ref int a, ref int b)
            {
                var temp = a;
                a = b;
                b = temp;
            }

            #endregion
            #region Types

            /// <summary>
            /// Key for the two-argument fast path, with no array to allocate. Types are compared
            /// with ==.
            /// </summary>
            private struct TypePair : IEquatable<TypePair>
            {
                public TypePair(Type type1, Type type2)
                {
                    _type1 = type1;
                    _type2 = type2;
                }

                #region Fields

                private readonly Type _type1;
                private readonly Type _type2;

                #endregion

                #region CLR Overrides

                /// <summary>
                /// Resturns the hash code for this instance.
                /// </summary>
                public override int GetHashCode()
                {
                    return ConversionUtility.CombineItemHashCodes(_type1, _type2);
                }

                /// <summary>
                /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
                /// </summary>
                public override bool Equals(object obj)
                {
                    return obj is TypePair && Equals((TypePair)obj);
                }

                #endregion

                #region IEquatable<TypePair> Members
                /// <summary>
                /// Returns whether or not two <see cref="TypePair"/> are equal.
                /// </summary>
                /// <param name="other">The other.</param>
                /// <returns>
                /// <c>true</c> if the specified <see cref="other"/> is equal to this instance; otherwise, <c>false</c>.
                /// </returns>
                public bool Equals(TypePair other)
                {
                    return _type1 == other._type1
                        && _type2 == other._type2;
                }

                #endregion
            }

            /// <summary>
            /// Key for the three-argument fast path, compared the same way as TypePair.
            /// </summary>
            private struct TypeTriple : IEquatable<TypeTriple>
            {
                public TypeTriple(Type type1, Type type2, Type type3)
                {
                    _type1 = type1;
                    _type2 = type2;
                    _type3 = type3;
                }

                #region Fields

                private readonly Type _type1;
                private readonly Type _type2;
                private readonly Type _type3;

                #endregion

                #region CLR Overrides

                /// <summary>
                /// Resturns the hash code for this instance.
                /// </summary>
                public override int GetHashCode()
                {
                    var p0 = ConversionUtility.CombineItemHashCodes(_type1, _type2);
                    var p1 = ConversionUtility.GetHashCode(_type3);
                    return ConversionUtility.CombineHashCodes(p0, p1);
                }

                /// <summary>
                /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
                /// </summary>
                public override bool Equals(object obj)
                {
                    return obj is TypeTriple && Equals((TypeTriple)obj);
                }

                #endregion

                #region IEquatable<TypeTriple> Members
                /// <summary>
                /// Returns whether or not two <see cref="TypeTriple"/> are equal.
                /// </summary>
                /// <param name="other">The other.</param>
                /// <returns>
                /// <c>true</c> if the specified <see cref="other"/> is equal to this instance; otherwise, <c>false</c>.
                /// </returns>
                public bool Equals(TypeTriple other)
                {
                    return _type1 == other._type1
                        && _type2 == other._type2
                        && _type3 == other._type3;
                }

                #endregion
            }

            #endregion
        }

        private abstract class GenericMethodMakerBase<TDelegate, TResult> : GenericMaker<TDelegate, MethodInfo>
            where TDelegate : class
        {
            protected GenericMethodMakerBase(Expression<Func<TResult>>[] candidates) : this(GetMethodInfos(candidates))
            {           
            }

            private GenericMethodMakerBase(MethodInfo[] candidateDefinitions)
                : base(candidateDefinitions)
            {
            }

            protected override ReadOnlyCollection<Candidate> GetCandidates(MethodInfo[] candidates)
            {
                return Candidate.GetCandidates(candidates, OpenTypeArgument.GetOpenTypeArguments);
            }

            protected override bool IsGenericMemberDefinition(MethodInfo member)
            {
                return member.IsGenericMethodDefinition;
            }

            protected override MethodInfo MakeGenericMember(MethodInfo member, Type[] typeArguments)
            {
                return member.MakeGenericMethod(typeArguments);
            }

            /// <summary>
            /// Candidates are tried in the order given, and evaluation is lazy: the first one that
            /// closes and maps its parameters wins, and later ones are not examined.
            /// </summary>
            protected override TDelegate MakeCore(ReadOnlyCollection<Candidate> candidates, KnownTypeArgument[] knownTypeArguments)
            {
                var closedMembers = candidates.Select(candidate => GetClosedMember(candidate, knownTypeArguments))
                    .WhereNotNull();

                // closedType is only read for the value-type constructor marker, which never
                // appears for methods.
                var delegates = closedMembers.Select(method => MakeInvoker(null, method, method.GetParameters()))
                    .WhereNotNull();

                return delegates.FirstOrDefault();
            }

            /// <summary>
            /// Each lambda only identifies a method and is never compiled or invoked. The body may
            /// be a call or a cast wrapping a call, such as a boxing conversion to TResult.
            /// </summary>
            private static MethodInfo[] GetMethodInfos(Expression<Func<TResult>>[] candidates)
            {
                var guard = candidates.GuardParam("candidates").NotNull().NotEmpty().NoNullElements();

                var count = candidates.Length;
                var methodDefinitions = new MethodInfo[count];
                for (var i = 0; i < count; i++)
                {
                    // Allow the root to be a cast.
                    var candidate = candidates[i];
                    var methodCallExpression = candidate.Body as MethodCallExpression
                        ?? (candidate.Body as UnaryExpression).GetValueOrDefault(e => e.Operand as MethodCallExpression);
                    if (methodCallExpression == null)
                        guard.ElementSatisfies(i, "Could not retrieve {0} from expression '{1}'.", typeof(MethodCallExpression), candidate);

                    var methodInfo = methodCallExpression.Method;
                    if (!methodInfo.IsStatic)
                        guard.ElementSatisfies(i, "Expression '{0}' does not reference a static method.", candidate);
                    var methodArgumentCount = methodInfo.GetParameters().Length;
                    // The method's parameter count must equal the delegate's, because
                    // TryMapArguments maps parameters by position.
                    if (methodArgumentCount != InvokerArgumentCount)
                        guard.ElementSatisfies(i, "Expression '{0}' does not reference a method that takes {1} arguments.", candidate, InvokerArgumentCount);

                    // Generic methods are reduced to their definitions, so the type arguments
                    // written in the expression only select the overload. The real arguments are
                    // inferred in Make.
                    methodDefinitions[i] = methodInfo.IsGenericMethod ? methodInfo.GetGenericMethodDefinition() : methodInfo;
                }
                return methodDefinitions;
            }
        }

        private abstract class GenericTypeMakerBase<TDelegate> : GenericMaker<TDelegate, Type>
            where TDelegate : class
        {
            /// <summary>
            /// GetTypeInfos runs before the base constructor, so its null and empty checks come
            /// before any candidate is used. Each candidate must derive from the result type, or
            /// from its generic definition when the result type is generic, and must have a usable
            /// constructor for the delegate's arity.
            /// </summary>
            protected GenericTypeMakerBase(Type[] candidates)
                : base(GetTypeInfos(candidates))
            {
                var resultType = InvokerArgumentTypes.Last();
                if (ReflectionCompatibility.GetTypeInfo(resultType).IsGenericType)
                    resultType = resultType.GetGenericTypeDefinition();

                candidates
                    .GuardParam("candidates")
                    .ElementSatisfies(candidates.IndexOf(candidate => !GetAssignedTypeArguments(resultType, candidate).Any()), 
                                     "All candidate types must be assignable to {0}.", resultType)
                    .ElementSatisfies(candidates.IndexOf(candidate => GetConstructors(ReflectionCompatibility.GetTypeInfo(candidate)).IsEmpty()), "All candidate types must have a constructor taking {0} arguments.", InvokerArgumentCount);
            }

            protected override ReadOnlyCollection<Candidate> GetCandidates(Type[] candidates)
            {
                return Candidate.GetCandidates(candidates, OpenTypeArgument.GetOpenTypeArguments);
            }

            protected override bool IsGenericMemberDefinition(Type member)
            {
                return member.IsGenericTypeDefinition;
            }

            /// <summary>
            /// Returns the TypeInfo of the closed type, and later steps use AsType to recover the
            /// Type.
            /// </summary>
            protected override Type MakeGenericMember(Type member, Type[] typeArguments)
            {
                return ReflectionCompatibility.GetTypeInfo(member.MakeGenericType(typeArguments));
            }

            /// <summary>
            /// The first candidate, in the order given, with a closable type and a constructor
            /// whose parameters map produces the delegate.
            /// </summary>
            protected override TDelegate MakeCore(ReadOnlyCollection<Candidate> candidates, KnownTypeArgument[] knownTypeArguments)
            {
                var closedTypes = candidates.Select(candidate => GetClosedMember(candidate, knownTypeArguments)).WhereNotNull();
                var delegates = closedTypes.SelectMany(closedType => GetClosedTypeMakers(closedType));
                return delegates.FirstOrDefault();
            }

            private IEnumerable<TDelegate> GetClosedTypeMakers(Type closedType)
            {
                var closedConstructors = GetConstructors(closedType);
                return closedConstructors.Select(closedConstructor => MakeInvoker(ReflectionCompatibility.AsType(closedType), closedConstructor.Key, closedConstructor.Value)).WhereNotNull();
            }

            /// <summary>
            /// Only public constructors with exactly InvokerArgumentCount parameters are offered.
            /// The value-type marker is added only for a zero-argument delegate on a value type
            /// with no public parameterless constructor.
            /// </summary>
            private static IEnumerable<KeyValuePair<ConstructorInfo, ParameterInfo[]>> GetConstructors(Type candidate)
            {
                var constructorCount = 0;
                foreach (var member in ReflectionCompatibility.GetConstructors(ReflectionCompatibility.AsType(candidate), Accessibility.Public))
                {
                    // Ensure the parameter argument to respect the interface.
                    var mapper = new KeyValuePair<ConstructorInfo, ParameterInfo[]>(member, member.GetParameters());
                    if (mapper.Value.Length == InvokerArgumentCount)
                    {
                        constructorCount++;
                        yield return mapper;
                    }
                }

                // If no constructors match the invoker's parameter count and the delegate has a parameterless create method, use swizzle the auto-generated parameterless constructor.
                if (constructorCount == 0 && InvokerArgumentCount == 0 && candidate.IsValueType)
                    yield return StructParameterlessConstructorProxy.Value;
            }

            private static Type[] GetTypeInfos(Type[] candidates)
            {
                candidates.GuardParam("candidates").NotNull().NotEmpty().NoNullElements();

                var typeInfos = new Type[candidates.Length];
                for (var i = 0; i < candidates.Length; i++)
                    typeInfos[i] = ReflectionCompatibility.GetTypeInfo(candidates[i]);
                return typeInfos;
            }
        }

        private sealed class GenericMethodMaker<TResult> : GenericMethodMakerBase<Func<TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericMethodMaker<T1, TResult> : GenericMethodMakerBase<Func<T1, TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericMethodMaker<T1, T2, TResult> : GenericMethodMakerBase<Func<T1, T2, TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericMethodMaker<T1, T2, T3, TResult> : GenericMethodMakerBase<Func<T1, T2, T3, TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericMethodMaker<T1, T2, T3, T4, TResult> : GenericMethodMakerBase<Func<T1, T2, T3, T4, TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericMethodMaker<T1, T2, T3, T4, T5, TResult> : GenericMethodMakerBase<Func<T1, T2, T3, T4, T5, TResult>, TResult>
        {
            public GenericMethodMaker(Expression<Func<TResult>>[] candidates) : base(candidates)
            {
            }
        }

        private sealed class GenericTypeMaker<TResult> : GenericTypeMakerBase<Func<TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericTypeMaker<T1, TResult> : GenericTypeMakerBase<Func<T1, TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericTypeMaker<T1, T2, TResult> : GenericTypeMakerBase<Func<T1, T2, TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericTypeMaker<T1, T2, T3, TResult> : GenericTypeMakerBase<Func<T1, T2, T3, TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericTypeMaker<T1, T2, T3, T4, TResult> : GenericTypeMakerBase<Func<T1, T2, T3, T4, TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
            
        private sealed class GenericTypeMaker<T1, T2, T3, T4, T5, TResult> : GenericTypeMakerBase<Func<T1, T2, T3, T4, T5, TResult>>
        {
            public GenericTypeMaker(Type[] candidates) : base(candidates)
            {
            }
        }
        #endregion
    }
}
