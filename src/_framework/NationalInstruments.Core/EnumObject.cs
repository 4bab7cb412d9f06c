using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using NationalInstruments;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using Math=System.Math;
using Type=System.Type;
using System.Security;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

namespace NationalInstruments
{
    /// <summary>
    /// A base-class that encapsulates semantics for defining a type where possible values
    /// are instantiated as objects rather than as enumerated-type values.
    /// </summary>
    /// <remarks>
    /// <overviewSatisfied>true</overviewSatisfied>
    /// <para>
    /// Use derivatives of this class when you need to provide a means for developers to
    /// select from a set of pre-defined values or to extend that set of values on their
    /// own, but where limitations of the standard CLR <see cref="Enum"/> type preclude the
    /// use of a true enumerated type in the design.
    /// </para>
    /// <para>
    /// Enum objects are, by definition, immutable.  They may implement additional
    /// features, such as extended properties, but those features must not reflect the
    /// fact that the enum has been modified.
    /// </para>
    /// </remarks>
    /// <seealso cref="ExtendedPropertyDictionary"/>
    [Serializable]
    public abstract partial class EnumObject : IComparable
    {
        private const string LogCategory = "EnumObject";
        
        /// <summary>
        /// The factory builds each type's member container by reflection, which evaluates every
        /// public static property and field of that type.
        /// </summary>
        private static readonly LazyMap<Type,EnumObjectMemberContainer>
            EnumObjectMembers
            = new LazyMap<Type,EnumObjectMemberContainer>(
                type => new EnumObjectMemberContainer(type));

        /// <summary>Initializes a new instance of the EnumObject class.</summary>
        /// <remarks>
        ///     <para>
        ///         Each derived class must provide a "New[Member]" public static method,
        ///         an instances property, or an instances field that produces instances of
        ///         the class.  This enables the <see cref="Parse"/> class-method to
        ///         instantiate the derived class even in the case where the member has not
        ///         yet been instantiated or its that instance has been garbage-collected.
        ///     </para>
        /// </remarks>
        protected EnumObject()
        { }

        #region Name / UnderlyingType / SafeUnderlyingType

        /// <summary>
        /// Gets the name of the current enum object.  The resulting name may be in a
        /// human-readable format and may include punctuation or whitespace.
        /// </summary>
        /// <value>
        /// The name of an enum object.  This will be non-nullable and have a length
        /// greater than zero.
        /// </value>
        /// <seealso cref="UnderlyingType"/>
        /// <seealso cref="SafeUnderlyingType"/>
        public virtual string Name
        {
            [DebuggerStepThrough]
            get{return SafeUnderlyingType.Name;}
        }

        /// <summary>
        /// When defined by a derived class, returns the type of the enum object that
        /// this enum object defines.
        /// </summary>
        /// <value>
        /// The type of enum object in this pair.  This will be a subclass of the
        /// EnumObject type.
        /// </value>
        /// <seealso cref="Name"/>
        /// <seealso cref="SafeUnderlyingType"/>
        public abstract Type UnderlyingType {get;}

        /// <summary>
        /// Gets the <see cref="UnderlyingType"/> value if it is non-null, or the runtime
        /// type of the current instance if the property is null.
        /// </summary>
        /// <value>
        /// Same as the <see cref="UnderlyingType"/> property, except that a null
        /// value underlying type will result in the current instance's runtime type to
        /// be returns.
        /// </value>
        /// <seealso cref="Name"/>
        /// <seealso cref="UnderlyingType"/>
        private Type SafeUnderlyingType
        {
            // A null UnderlyingType falls back to the runtime type, so Name and the type ordering
            // in CompareTo always have a type to read.
            get{return UnderlyingType ?? GetType();}
        }

        /// <summary>
        /// Returns a string representation of a child class to produce a string that is
        /// easier to process in sorting and searching methods.
        /// </summary>
        /// <returns>
        /// The <see cref="Name"/> property.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region IComparable

        /// <overloads>
        /// Compares the current instance with another object of the same type.
        /// </overloads>
        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="obj">
        /// An object to compare with this instance.  If obj is null, then a non-zero is
        /// returned.
        /// </param>
        /// <returns>
        /// An integer value that indicates the relative order of the objects being
        /// compared, in the form of -1 (this object is less than obj), 0 (this object
        /// equals obj), or +1 (this object is greater than obj).
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>The specified object is not the proper type.</para>
        /// </exception>
        public int CompareTo(object obj)
        {
            // Null passes this check and sorts before every instance. Any other non-EnumObject
            // argument throws.
            if(obj != null && !(obj is EnumObject))
            {
                throw ExceptionBuilder.ObjectMustBeEnumObject("obj");
            }
            
            EnumObject other = (EnumObject) obj;
            
            int compareValue;
            if(ReferenceEquals(other, null))
            {
                compareValue = 1;
            }
            else if(UnderlyingType != other.UnderlyingType)
            {
                compareValue =
                    string.CompareOrdinal(
                        SafeUnderlyingType.FullName,
                        other.SafeUnderlyingType.FullName);
            }
            else
            {
                compareValue = string.CompareOrdinal(Name, other.Name);
            }

            if(compareValue == 0)
            {
                compareValue = CompareParameters(other);
            }
            
            // CompareOrdinal and CompareParameters may return any magnitude. Sign reduces the
            // result to -1, 0 or +1 as documented.
            return Math.Sign(compareValue);
        }

        /// <summary>
        /// When overridden in a derived class, returns an integer value that determines
        /// relative order of current instance (when considered with its call arguments)
        /// and another instance.
        /// </summary>
        /// <param name="other">
        /// The comparison target.
        /// </param>
        /// <returns>
        /// An integer value that indicates the relative order of the objects being
        /// compared, in the form of -1 (this object is less than obj), 0 (this object
        /// equals obj), or +1 (this object is greater than obj).
        /// </returns>
        protected virtual int CompareParameters(EnumObject other)
        {
            // By default, instances of the same type and name compare equal. Derived types that
            // carry arguments override this to tell them apart.
            return 0;
        }
        #endregion
        
        #region Object

        /// <summary>
        /// Determines whether this instance and another specified
        /// <see cref="EnumObject"/> are equivalent.
        /// </summary>
        /// <param name="obj">
        /// An <see cref="EnumObject"/> to compare to this instance.
        /// </param>
        /// <remarks>
        /// <para>
        /// Two EnumObjects are equal if they are of the same type and contain the same
        /// name.
        /// </para>
        /// </remarks>
        /// <returns>
        /// <b>true</b> if <i>obj</i> represents the same object as this instance;
        /// otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // A non-EnumObject argument becomes null through the cast, and CompareTo(null) returns
            // 1, so such objects are unequal here instead of throwing as CompareTo would.
            int compareValue = CompareTo(obj as EnumObject);
            // This holds when Name is the very string instance of the type name, as the default
            // Name getter returns. Every instance of such a type then shares one name, so equality
            // falls back to reference identity.
            if(compareValue == 0 && ReferenceEquals(Name, SafeUnderlyingType.Name))
            {
                compareValue = ReferenceEquals(this, obj) ? 0 : 1;
            }
            return compareValue == 0;
        }

        /// <summary>
        /// Returns the HashCode for this EnumObject.
        /// </summary>
        /// <returns>
        /// <para>Hash code value for this object.</para>
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes ToString(), which returns Name unless overridden. Equal instances then share
            // a hash.
            return EqualityComparer<string>.Default.GetHashCode(ToString());
        }
        #endregion

        #region Class helper methods

        /// <summary>
        /// Gets the names of each value defined by an enum object.
        /// </summary>
        /// <param name="type">
        /// The type of enum object from which to retrieve all value names.
        /// </param>
        /// <returns>
        /// The names of the values defined by <i>type</i>.
        /// </returns>
        public static string[] GetNames(Type type)
        {
            CheckType(type);
            // GetValues builds an EnumObject[] typed as Array, so the cast holds. Names come from
            // the instances, not from member names, and cover only properties and fields.
            EnumObject[] values = (EnumObject[]) GetValues(type);
            string[] names = new string[values.Length];
            
            for(int i = 0; i < values.Length; i++)
            {
                names[i] = values[i].Name;
            }
            
            return names;
        }

        /// <summary>
        /// Gets an Array object that contains all of the values for the specified
        /// enum object type.
        /// </summary>
        /// <param name="type">
        /// The type of <see cref="EnumObject"/> from which to retrieve the values.
        /// </param>
        /// <returns>
        /// An Array object that contains an element for each constant defined by
        /// <i>type</i>.
        /// </returns>
        public static Array GetValues(Type type)
        {
            CheckType(type);
            EnumObjectMemberContainer container = EnumObjectMembers[type];
            return container.GetParameterlessValues();
        }

        /// <overloads>
        /// Parses a string for an enumerated object expressed as "Type:Name".
        /// </overloads>
        /// <summary>
        /// Parses a case-sensitive string for an EnumObject value.
        /// </summary>
        /// <param name="type">
        /// The type of object being requested.
        /// </param>
        /// <param name="value">
        /// The string to parse.
        /// </param>
        /// <returns>
        /// The EnumObject value of the matching name.
        /// </returns>
        /// <remarks>
        /// <para>
        /// Same as <see cref="Parse(Type,String,Boolean)"/>, except that the string
        /// comparison is case-sensitive.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// <para>
        /// No instance of <i>value</i> was found on the enum object type,
        /// <i>type</i>.
        /// </para> 
        /// </exception>
        public static object Parse(Type type, string value)
        {
            return Parse(type, value, false);
        }

        /// <summary>
        /// Parses a string for an EnumObject value.
        /// </summary>
        /// <param name="type">
        /// The type of object being requested.
        /// </param>
        /// <param name="value">
        /// The string to parse.
        /// </param>
        /// <param name="ignoreCase">
        /// true if the operation should be case-insensitive; otherwise, false.
        /// </param>
        /// <returns>
        /// The EnumObject instance that matches the name.
        /// </returns>
        public static object Parse(Type type, string value, bool ignoreCase)
        {
            CheckType(type);
            EnumObjectMemberContainer container = EnumObjectMembers[type];
            EnumObject result = container.Parse(value, ignoreCase);
            
            // The container signals no match with null, which becomes an ArgumentException for
            // value.
            if(result == null)
            {
                throw ExceptionBuilder.EnumObjectNotFound("value");
            }
            
            return result;
        }

        
        private static void CheckType(Type type)
        {
            if(type == null)
            {
                throw NationalInstruments.Restricted.ExceptionBuilderBase.ArgumentNull("type");
            }
            
            // EnumObject itself passes this check, as does any derived type.
            if(!typeof(EnumObject).IsAssignableFrom(type))
            {
                throw ExceptionBuilder.TypeMustBeEnumObject("type");
            }
        }
        #endregion

        #region EnumObjectMemberContainer

        /// <summary>
        /// Represents the contents of a member query against an EnumObject type.
        /// </summary>
        private sealed class EnumObjectMemberContainer
        {
            private readonly int _parameterlessCount;
            private readonly ReadOnlyCollection<EnumObjectMember> _members;

            /// <summary>Initializes a new instance of the EnumObjectMemberContainer class.</summary>
            /// <param name="type">
            /// The type against which we are querying metadata members.
            /// </param>
            public EnumObjectMemberContainer(Type type)
            {
                Log.Info(
                    LogCategory,
                    "Searching for {0} members on type {1}.",
                    typeof(EnumObject),
                    type);

                List<ParameterlessMember> parameterlessMembers =
                    new List<ParameterlessMember>();

                IEnumerable<PropertyInfo> properties =
                    ReflectionCompatibility.GetProperties(
                        type,
                        Accessibility.Public,
                        Scope.Static);
                foreach(PropertyInfo property in properties)
                {
                    Log.Verbose(
                        LogCategory,
                        "Testing property '{0}' on {1} type {2}.",
                        property,
                        typeof(EnumObject),
                        type);
                    
                    ParameterlessMember member = new ParameterlessMember(property);
                    // Reads the property to test it, so static getters run during discovery. The
                    // instance must be non-null, and its UnderlyingType must be non-null and
                    // assignable from the scanned type.
                    if(IsEnumObjectMember(type, member))
                    {
                        Log.Verbose(
                            LogCategory,
                            "Found property member {0} on {1} type {2}.",
                            member.Name,
                            typeof(EnumObject),
                            type);
                        parameterlessMembers.Add(member);
                    }
                }
                
                IEnumerable<FieldInfo> fields =
                    ReflectionCompatibility.GetFields(
                        type,
                        Accessibility.Public,
                        Scope.Static);
                foreach(FieldInfo field in fields)
                {
                    Log.Verbose(
                        LogCategory,
                        "Testing field '{0}' on {1} type {2}.",
                        field,
                        typeof(EnumObject),
                        type);

                    ParameterlessMember member = new ParameterlessMember(field);
                    if(IsEnumObjectMember(type, member))
                    {
                        Log.Verbose(
                            LogCategory,
                            "Found field member {0} on {1} type {2}.",
                            member.Name,
                            typeof(EnumObject),
                            type);

                        parameterlessMembers.Add(member);
                    }
                }
                
                // Properties and fields are merged and ordered by member name, ordinally.
                // GetValues therefore returns them in name order, not declaration order.
                parameterlessMembers.Sort();
                _parameterlessCount = parameterlessMembers.Count;
                Log.Info(
                    LogCategory,
                    "Found {0} parameterless {1} members on type {2}.",
                    _parameterlessCount,
                    typeof(EnumObject),
                    type);

                List<ParameterizedMember> parameterizedMembers =
                    new List<ParameterizedMember>();

                IEnumerable<MethodInfo> methods =
                    ReflectionCompatibility.GetMethods(
                        type,
                        Accessibility.Public,
                        Scope.Static);
                foreach(MethodInfo method in methods)
                {
                    Log.Verbose(
                        LogCategory,
                        "Testing method '{0}' on {1} type {2}.",
                        method,
                        typeof(EnumObject),
                        type);

                    // Excludes property accessors and operators (special names), and EnumObject's
                    // own static helpers such as Parse. Those would otherwise be invoked as
                    // candidates.
                    if(!method.IsSpecialName && method.DeclaringType != typeof(EnumObject))
                    {
                        ParameterizedMember member = new ParameterizedMember(method);
                        // A method qualifies by declared return type alone, without being invoked,
                        // so it must return a type the scanned type derives from or equals.
                        if(IsEnumObjectMember(type, member))
                        {
                            Log.Verbose(
                                LogCategory,
                                "Found method member {0} on {1} type {2}.",
                                member.Name,
                                typeof(EnumObject),
                                type);

                            parameterizedMembers.Add(member);
                        }
                    }
                }
                parameterizedMembers.Sort();
                
                Log.Info(
                    LogCategory,
                    "Found {0} parameterized {1} members on type {2}.",
                    parameterizedMembers.Count,
                    typeof(EnumObject),
                    type);

                // Parameterless members must occupy the first _parameterlessCount slots.
                // GetParameterlessValues casts exactly those entries to ParameterlessMember.
                int totalMemberCount = _parameterlessCount + parameterizedMembers.Count;
                EnumObjectMember[] allMembers = new EnumObjectMember[totalMemberCount];
                for(int i = 0; i < totalMemberCount; i++)
                {
                    EnumObjectMember member;
                    if(i < _parameterlessCount)
                    {
                        member = parameterlessMembers[i];
                    }
                    else
                    {
                        int index = i - _parameterlessCount;
                        member = parameterizedMembers[index];
                    }
                    
                    allMembers[i] = member;
                }
                
                _members = new ReadOnlyCollection<EnumObjectMember>(allMembers);
            }
            
            /// <summary>
            /// Gets the instances exposed by parameterless members.
            /// </summary>
            /// <returns>
            /// Returns an array of <see cref="EnumObject"/> values that correlate to the
            /// constant values defined by the encapsulated type.
            /// </returns>
            public EnumObject[] GetParameterlessValues()
            {
                EnumObject[] values = new EnumObject[_parameterlessCount];
                for(int i = 0; i < values.Length; i++)
                {
                    ParameterlessMember member=
                        (ParameterlessMember) _members[i];
                    
                    // The getter runs again on every call, so the array holds whatever each member
                    // returns now.
                    EnumObject value = member.GetValue();
                    
                    values[i] = value;
                }
                
                return values;
            }
            
            /// <summary>
            /// Parses a string for an EnumObject value.
            /// </summary>
            /// <param name="value">
            /// The string to parse.
            /// </param>
            /// <param name="ignoreCase">
            /// true if the operation should be case-insensitive; otherwise, false.
            /// </param>
            /// <returns>
            /// The EnumObject instance that matches the name.
            /// </returns>
            public EnumObject Parse(string value, bool ignoreCase)
            {
                string name;
                string arguments;
                // The text after ":" is split on commas. "NewFoo:1,2," yields "1", "2" and a
                // trailing empty argument.
                string[] splitArguments =
                    ConversionUtility.Separate(value, ":", out name, out arguments)
                        ? arguments.Split(',')
                        : null;
                
                // Whitespace is removed from the requested name and from each candidate's Name.
                // "Dark Red" thus matches a value named "DarkRed".
                name = ConversionUtility.RemoveWhitespace(name);
                for(int i = 0; splitArguments != null && i < splitArguments.Length; i++)
                {
                    splitArguments[i] = splitArguments[i].Trim();
                }
                StringComparison comparison =
                    ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                
                EnumObjectMember[] members =
                    ConversionUtility.ToArray<EnumObjectMember>(_members);
                
                // Orders candidates by where the searched name occurs in the member name. A later
                // occurrence is tried first, and members not containing it (-1) go last. Searching
                // "Foo", "NewFoo" (index 3) precedes "Foo" (index 0). Ties go to fewer parameters.
                // Array.Sort is unstable, so remaining ties have no fixed order.
                Array.Sort(
                    members,
                    delegate(EnumObjectMember x, EnumObjectMember y)
                    {
                        if(ReferenceEquals(x, y))
                        {
                            return 0;
                        }
                        int value1 = y.Name.IndexOf(name, comparison);
                        int value2 = x.Name.IndexOf(name, comparison);
                        return value1 == value2
                            ? x.Parameters.Count.CompareTo(y.Parameters.Count)
                            : value1.CompareTo(value2);
                    });

                EnumObject result = null;
                foreach(EnumObjectMember member in members)
                {
                    // Every member gets the same argument list. Parameterless members yield null
                    // whenever arguments are present, so text with arguments matches only methods.
                    EnumObject currentObject = member.GetValue(splitArguments);
                    
                    // The match is on the produced instance's Name with whitespace removed, not on
                    // the member name. The first match in sort order wins.
                    if(currentObject != null
                        && string.Compare(name, ConversionUtility.RemoveWhitespace(currentObject.Name), comparison) == 0)
                    {
                        result = currentObject;
                        break;
                    }
                }
                
                return result;
            }

            private static bool IsEnumObjectMember(
                Type container,
                ParameterlessMember member)
            {
                EnumObject instance = member.GetValue();
                return IsEnumObjectMember(container, instance);
            }
            
            private static bool IsEnumObjectMember(
                Type container,
                ParameterizedMember member)
            {
                return IsEnumObjectMember(container, member.DeclaredType);
            }
            
            private static bool IsEnumObjectMember(Type container, EnumObject instance)
            {
                return instance != null
                    && IsEnumObjectMember(container, instance.UnderlyingType);
            }
            
            private static bool IsEnumObjectMember(Type container, Type type)
            {
                return type != null && type.IsAssignableFrom(container);
            }
        }
        #endregion

        #region EnumObjectMember

        /// <summary>
        /// Represents a single member that is yielded from searching members of a type.
        /// </summary>
        private abstract class EnumObjectMember : IComparable<EnumObjectMember>, IComparable
        {
            /// <summary>Represents the Name of this member.</summary>
            public readonly string Name;

            /// <summary>
            /// Represents the "DeclaredType" of this member, that is, the property type
            /// or the method return value (the instance that one of the methods must
            /// return).
            /// </summary>
            public readonly Type DeclaredType;
            
            /// <summary>
            /// Represents the Parameters of this member, if any are defined.  These are
            /// numbered from left to right in the order declared.
            /// </summary>
            public readonly ReadOnlyCollection<ParameterInfo> Parameters;
            
            private static readonly ReadOnlyCollection<ParameterInfo> emptyParameters =
                new ReadOnlyCollection<ParameterInfo>(new ParameterInfo[0]);
            
            private readonly string _toString;
            
            /// <summary>
            /// Gets an instance from the member (and the comparer).
            /// </summary>
            /// <param name="arguments">
            /// Arguments to pass to the member, if any are defined.
            /// </param>
            /// <returns>
            /// The <see cref="EnumObject"/> object that this member yields.
            /// </returns>
            public abstract EnumObject GetValue(string[] arguments);
            
            /// <summary>
            /// Initializes a new instance of the EnumObjectMember class.
            /// </summary>
            /// <param name="name">
            /// The <see cref="Name"/> of the member.
            /// </param>
            /// <param name="declaredType">
            /// The <see cref="DeclaredType"/> of the member.
            /// </param>
            /// <param name="parameters">
            /// The <see cref="Parameters"/> of the member.
            /// </param>
            protected EnumObjectMember(
                string name,
                Type declaredType,
                IList<ParameterInfo> parameters)
            {
                Name = name;
                DeclaredType = declaredType;
                _toString = DeclaredType.Name + " " + Name;
                
                // Methods always pass a parameter array, even an empty one, and so get "()". A
                // method "Color NewColor(int r)" renders as "Color NewColor(Int32 r)".
                if(parameters == null)
                {
                    Parameters = emptyParameters;
                }
                else
                {
                    Parameters = new ReadOnlyCollection<ParameterInfo>(parameters);
                    
                    string[] parameterStrings = new string[Parameters.Count];
                    for(int i = 0; i < parameterStrings.Length; i++)
                    {
                        ParameterInfo param = Parameters[i];
                        parameterStrings[i] = param.ParameterType.Name + " " + param.Name;
                    }
                    
                    _toString += "(" + string.Join(", ", parameterStrings) + ")";
                }
            }

            /// <summary>
            /// Returns a string that represents the type of the current member; including
            /// parameters, if any.
            /// </summary>
            /// <returns>
            /// The name of the member and its declared type, for informational purposes.
            /// </returns>
            public sealed override string ToString()
            {
                return _toString;
            }

            /// <summary>
            /// Compares the names of two members to order them.
            /// </summary>
            /// <param name="other">
            /// The comparison value.
            /// </param>
            /// <returns>
            /// An integer representing the comparison value.
            /// </returns>
            public int CompareTo(EnumObjectMember other)
            {
                // Null sorts first. Overloads with the same name compare equal, so their relative
                // order after sorting is not fixed.
                return other == null ? 1 : string.CompareOrdinal(Name, other.Name);
            }
            
            int IComparable.CompareTo(object obj)
            {
                return CompareTo(obj as EnumObjectMember);
            }
        }
        #endregion

        #region ParameterlessMember

        /// <summary>
        /// Represents either a property or a field found in the search.
        /// </summary>
        private sealed partial class ParameterlessMember : EnumObjectMember
        {
            private readonly Func<object> Invoker;

            /// <summary>
            /// Gets an instance from the member.
            /// </summary>
            /// <returns>
            /// The <see cref="EnumObject"/> object that this member yields.
            /// </returns>
            public EnumObject GetValue()
            {
                return GetValue(null);
            }
            
            /// <seealso cref="EnumObjectMember.GetValue(String[])"/>
            public override EnumObject GetValue(string[] arguments)
            {
                // Any argument, even a single empty one, makes this member yield null rather than
                // read the value.
                object result =
                    arguments == null || arguments.Length == 0
                        ? Invoker()
                        : null;
                
                return result as EnumObject;
            }
        }
        #endregion

        #region ParameterizedMember

        /// <summary>
        /// Represents a method that optionally accepts parameters and returns a usable
        /// EnumObject instance.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "This is a natural design practice for this problem define " +
                "and this can be refactored in the future.")]
        private sealed class ParameterizedMember : EnumObjectMember
        {
            private readonly MethodInfo _method;

            public ParameterizedMember(MethodInfo method)
                : base(method.Name, method.ReturnType, method.GetParameters())
            {
                _method = method;
            }
            
            /// <seealso cref="EnumObjectMember.GetValue(String[])"/>
            [SuppressMessage(
                "Microsoft.Maintainability",
                "CA1502:AvoidExcessiveComplexity",
                Justification = "This is a natural design practice for this problem " +
                    "define and this can be refactored in the future.")]
            public override EnumObject GetValue(string[] arguments)
            {
                if(arguments == null)
                {
                    arguments = new string[0];
                }
                
                // One argument beyond the parameter count is allowed, to admit the trailing empty
                // argument that a closing comma produces. The queue check below accepts exactly
                // that leftover.
                bool success = arguments.Length <= Parameters.Count + 1;
                object[] values = new object[Parameters.Count];
                Queue<string> namelessParameters = new Queue<string>();
                
                for(int i = 0; success && i < arguments.Length; i++)
                {
                    string value = arguments[i];
                    string name;
                    string realValue;
                    
                    // "name=value" arguments bind by parameter name, ignoring case, before any
                    // positional argument. An unknown name fails the whole call. A repeated name
                    // overwrites the earlier value.
                    if(ConversionUtility.Separate(value, "=", out name, out realValue))
                    {
                        ParameterInfo param = FindParameter(name, Parameters);
                        if(param == null)
                        {
                            success = false;
                        }
                        else
                        {
                            Type type = param.ParameterType;
                            int index = Parameters.IndexOf(param);
                            
                            success = TryGetValueAs(realValue, type, out values[index]);
                        }
                    }
                    else
                    {
                        namelessParameters.Enqueue(value);
                    }
                }
                
                // Bare arguments fill the still-empty slots left to right, so named and positional
                // arguments can be mixed in any order.
                for(int i = 0; success && namelessParameters.Count > 0 && i < values.Length; i++)
                {
                    if(values[i] == null)
                    {
                        string value = namelessParameters.Dequeue();
                        ParameterInfo param = Parameters[i];
                        Type type = param.ParameterType;
                        
                        success = TryGetValueAs(value, type, out values[i]);
                        // A bare argument equal to a bool parameter's name, ignoring case, sets
                        // that parameter to true. For a parameter "verbose", "NewFoo:verbose"
                        // passes true.
                        if(!success
                            && type == typeof(bool)
                            && string.Compare(param.Name, value, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            values[i] = true;
                            success = true;
                        }
                    }
                }
                
                // A single leftover empty string counts as clear. For two parameters and "1,2,",
                // the queue ends holding only "".
                bool queueClear =
                    namelessParameters.Count == 0
                    || (namelessParameters.Count == 1
                        && string.IsNullOrEmpty(namelessParameters.Peek()));
                
                // Every parameter must receive a value; defaults are never applied. A method with
                // no parameters is invoked with an empty array.
                bool properResult = success && queueClear && Array.IndexOf(values, null) < 0;
                object result = null;
                if(properResult)
                {
                    try
                    {
                        // Static methods only, hence the null target. An exception thrown inside
                        // the method just means no match. Other reflection failures are not caught
                        // here.
                        result = _method.Invoke(null, values);
                    }
                    catch(TargetInvocationException)
                    {
                        // ignore: This is a normal condition.
                    }
                }
                // A return value that is not an EnumObject gives null, and the candidate is
                // skipped.
                return result as EnumObject;
            }
            
            private static ParameterInfo FindParameter(
                string parameterName,
                IEnumerable<ParameterInfo> parameters)
            {
                foreach(ParameterInfo param in parameters)
                {
                    if(string.Compare(parameterName, param.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return param;
                    }
                }
                
                return null;
            }
            
            [SuppressMessage(
                "Microsoft.Design",
                "CA1031:DoNotCatchGeneralExceptionTypes",
                Justification = "This is the desired convention to treat it as a failure.")]
            private static bool TryGetValueAs(string value, Type type, out object result)
            {
                bool success = false;
                result = null;
                
                try
                {
                    // Only FormatException and InvalidCastException count as a failed conversion.
                    // Any other exception propagates to the caller of Parse.
                    result = ConversionUtility.ConvertToType(value, type);
                    success = true;
                }
                catch(FormatException)
                {
                    // ignore-- this is normal.
                }
                catch(InvalidCastException)
                {
                    // ignore-- this is normal.
                }
                
                return success;
            }
        }
        #endregion
    }
}
