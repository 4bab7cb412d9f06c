/*
 * Provides shared helpers: a debugger view that turns any enumerable into a typed array, extension
 * methods on sequences and lists, cached enum-validity checks, an evaluation/release license that
 * matches license strings with regular expressions and enforces an expiry date, and a fluent guard
 * that builds, logs and throws exceptions. The debugger view finds the element type from the
 * collection's IEnumerable<T> implementation and asks a generic-method maker for a matching array
 * builder. EnumUtility builds one verifier per enum type through a lazy map and reuses it on later
 * checks. Guard gets its exceptions from the delegates in GuardExceptions, choosing argument or
 * invalid-operation exceptions by IsParam.
 */
namespace NationalInstruments.Restricted {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class EnumerableDebugView {
        /// <summary>
        /// The expression lambda only identifies ToTypedArray as the generic method to construct
        /// for each element type; its null argument is never evaluated. Cache also receives
        /// ToObjectArray paired with typeof(object).
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly NationalInstruments.DataInfrastructure.Descriptors.IGenericMaker<System.Func<System.Collections.IEnumerable, System.Array>> s_arrayMaker =
            NationalInstruments.DataInfrastructure.Descriptors.GenericMemberUtility.CreateMethodMaker<System.Collections.IEnumerable, System.Array>(
                new System.Linq.Expressions.Expression<System.Func<System.Array>>[] { () => ToTypedArray<object>(null) })
            .Cache(
                new System.Func<System.Collections.IEnumerable, System.Array>(ToObjectArray),
                new System.Tuple<System.Type, System.Type>[] { System.Tuple.Create(typeof(object), (System.Type)null) });
        private readonly System.Collections.IEnumerable _collection;
        private readonly System.Type _elementType;
        /// <summary>
        /// The element type is the first type argument reported for IEnumerable&lt;&gt; on the
        /// collection's runtime type; for example, a List&lt;int&gt; gives int. A collection that
        /// implements only the non-generic IEnumerable gives no assignments and falls back to
        /// object. A null collection throws at GetType.
        /// </summary>
        public EnumerableDebugView(System.Collections.IEnumerable collection) {
            System.Collections.ObjectModel.ReadOnlyCollection<NationalInstruments.DataInfrastructure.Descriptors.TypeArgumentAssignments> assignments =
                NationalInstruments.DataInfrastructure.Descriptors.GenericMemberUtility.GetAssignedTypeArguments(typeof(System.Collections.Generic.IEnumerable<>), collection.GetType());
            _collection = collection;
            _elementType = assignments.Count == 0 ? typeof(object) : assignments[0].Assignments[0];
        }
        /// <summary>
        /// RootHidden makes the debugger show the array's elements in place of an Items node. The
        /// array is rebuilt, and the collection re-enumerated, on every read.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        public System.Array Items {
            get { return GetItems(_collection, _elementType); }
        }
        /// <summary>
        /// The maker returns a delegate for elementType, and that delegate receives the non-generic
        /// collection. For the typed path the collection must really implement IEnumerable of that
        /// element type.
        /// </summary>
        internal static System.Array GetItems(System.Collections.IEnumerable collection, System.Type elementType) {
            System.Func<System.Collections.IEnumerable, System.Array> toArray = s_arrayMaker.Make(elementType);
            return toArray(collection);
        }
        private static TElement[] ToTypedArray<TElement>(System.Collections.Generic.IEnumerable<TElement> collection) {
            return System.Linq.Enumerable.ToArray(collection);
        }
        /// <summary>
        /// Cast&lt;object&gt; boxes value-type elements, so this path works for any IEnumerable.
        /// </summary>
        private static object[] ToObjectArray(System.Collections.IEnumerable collection) {
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(collection));
        }
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class EnumerableExtensions {
        /// <summary>
        /// Every call for the same T returns the same shared zero-length array, so callers must not
        /// rely on getting a distinct instance.
        /// </summary>
        public static T[] EmptyArray<T>() { return EmptyArrayProvider<T>.Array; }
        /// <summary>
        /// Any stops after the first element, so only one item is pulled from the sequence. A null
        /// collection throws rather than counting as empty.
        /// </summary>
        public static bool IsEmpty<T>(this System.Collections.Generic.IEnumerable<T> collection) { return !System.Linq.Enumerable.Any(collection); }
        public static bool IsEmpty(this System.Collections.IEnumerable collection) { return IsEmpty<object>(System.Linq.Enumerable.Cast<object>(collection)); }
        public static System.Collections.Generic.IEnumerable<T> WhereNotNull<T>(this System.Collections.Generic.IEnumerable<T> collection)
            where T : class { return System.Linq.Enumerable.Where(collection, element => element != null); }
        /// <summary>
        /// A null collection is a no-op here, unlike IsEmpty. Items are acted on in enumeration
        /// order.
        /// </summary>
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> collection, System.Action<T> action) {
            if (collection != null) {
                foreach (T item in collection) {
                    action(item);
                }
            }
        }
        /// <summary>
        /// Cast&lt;T&gt; throws InvalidCastException when it reaches an element that is not a T,
        /// after earlier elements have already been passed to the action.
        /// </summary>
        public static void ForEach<T>(this System.Collections.IEnumerable collection, System.Action<T> action) {
            if (collection != null) {
                ForEach<T>(System.Linq.Enumerable.Cast<T>(collection), action);
            }
        }
        public static void ForEach(this System.Collections.IEnumerable collection, System.Action<object> action) { ForEach<object>(collection, action); }
        /// <summary>
        /// Returns the zero-based position of the first item that satisfies the condition, or -1
        /// when none does. Example: for {5, 7, 9} and x &gt; 6, 5 fails at index 0 and 7 matches,
        /// so 1 is returned.
        /// </summary>
        public static int IndexOf<T>(this System.Collections.Generic.IEnumerable<T> collection, System.Func<T, bool> condition) {
            int index = 0;
            foreach (T item in collection) {
                if (condition(item)) {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// The default equality comparer lets a null value match null elements and uses
        /// IEquatable&lt;T&gt; where T provides it.
        /// </summary>
        public static int IndexOf<T>(this System.Collections.Generic.IEnumerable<T> collection, T value) {
            return IndexOf<T>(collection, item => System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, value));
        }
        public static int IndexOf(this System.Collections.IEnumerable collection, System.Func<object, bool> condition) { return IndexOf<object>(System.Linq.Enumerable.Cast<object>(collection), condition); }
        /// <summary>
        /// Elements and value are compared as objects through the default comparer, so a boxed 3
        /// matches a boxed 3 by value.
        /// </summary>
        public static int IndexOf(this System.Collections.IEnumerable collection, object value) { return IndexOf<object>(System.Linq.Enumerable.Cast<object>(collection), value); }
        public static bool TryGetItem<T>(this System.Collections.Generic.IList<T> list, int index, out T value) {
            // Casting to uint turns any negative index into a huge number, so one comparison
            // rejects both index < 0 and index >= Count; for example -1 becomes 4294967295.
            bool inRange = (uint)index < list.Count;
            value = inRange ? list[index] : default(T);
            return inRange;
        }
        /// <summary>
        /// A non-null item replaces the entry at index when index is below Count and is appended
        /// otherwise; a null item removes the entry at index. Example: on a two-item list, index 5
        /// with a new item appends it at position 2, not 5.
        /// </summary>
        public static void UpdateItem<T>(this System.Collections.Generic.IList<T> list, int index, T newItem)
            where T : class {
            bool hasNewItem = newItem != null;
            bool inRange = index < list.Count;
            if (hasNewItem && inRange) {
                list[index] = newItem;
            } else if (hasNewItem) {
                list.Add(newItem);
            } else if (inRange) {
                list.RemoveAt(index);
            }
        }
        /// <summary>
        /// Moves the ref cursor forward at least once, skipping entries whose value is below
        /// minimumIndex, and returns the value it lands on or -1 past the end. Start with index =
        /// -1 to read from the first entry. Example: indices {1, 4, 6}, index -1, minimum 3:
        /// position 0 holds 1 and is skipped, position 1 holds 4, so 4 is returned and index
        /// becomes 1.
        /// </summary>
        public static int GetNextIndexValue(this System.Collections.Generic.IList<int> indices, ref int index, int minimumIndex = -1) {
            do {
                index++;
            } while (index < indices.Count && indices[index] < minimumIndex);
            // Once the cursor reaches Count, this and every later call returns -1.
            if (index >= indices.Count) {
                return -1;
            }
            return indices[index];
        }
        /// <summary>
        /// A null collection is a no-op. Items are disposed in enumeration order, and an exception
        /// from one Dispose ends the loop before the remaining items.
        /// </summary>
        public static void DisposeAll<T>(this System.Collections.Generic.IEnumerable<T> collection)
            where T : System.IDisposable {
            if (collection != null) {
                foreach (T item in collection) {
                    item.Dispose();
                }
            }
        }
        /// <summary>
        /// Reuses ForEach, so a null items sequence adds nothing.
        /// </summary>
        public static void AddRange<T>(this System.Collections.Generic.ICollection<T> collection, System.Collections.Generic.IEnumerable<T> items) { ForEach<T>(items, collection.Add); }
        /// <summary>
        /// A count equal to the list's Count clears the list at once. Otherwise entries are removed
        /// from the highest index downward so the indices still to be removed do not shift.
        /// Example: index 1, count 2 on five items removes position 2, then position 1.
        /// </summary>
        public static void RemoveRange(this System.Collections.IList list, int index, int count) {
            if (count == list.Count) {
                list.Clear();
                return;
            }
            for (int i = index + count; i > index; i--) {
                list.RemoveAt(i - 1);
            }
        }
        /// <summary>
        /// Lazy: the condition is tested before each yield, including on the initial value, and
        /// iterate runs only when the next element is requested. Example: initial 1, doubling,
        /// condition x &lt; 10 yields 1, 2, 4, 8. A condition that never fails gives an endless
        /// sequence.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> Generate<T>(T initial, System.Func<T, T> iterate, System.Func<T, bool> condition) {
            for (T current = initial; condition(current); current = iterate(current)) {
                yield return current;
            }
        }
        /// <summary>
        /// Follows a chain of references until iterate returns null; a null initial yields nothing.
        /// ReferenceEquals keeps any overloaded == on T out of the test.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> GenerateUntilNull<T>(this T initial, System.Func<T, T> iterate) where T : class { return Generate(initial, iterate, item => !object.ReferenceEquals(item, null)); }
        /// <summary>
        /// Yields exactly one element, even when the item is null.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> MakeEnumerable<T>(this T item) {
            yield return item;
        }
        /// <summary>
        /// A null collection becomes an empty sequence. The iterator also hides the source's
        /// concrete type, so callers cannot cast it back and modify it. The null check runs on the
        /// first MoveNext, not at the call.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> WrapEnumerable<T>(this System.Collections.Generic.IEnumerable<T> collection) {
            if (collection != null) {
                foreach (T item in collection) {
                    yield return item;
                }
            }
        }
        public static System.Collections.ObjectModel.ReadOnlyCollection<T> ToReadOnlyCollection<T>(this System.Collections.Generic.IList<T> list) {
            // An existing ReadOnlyCollection is returned as the same instance. Otherwise the new
            // wrapper is a live view that shows later changes to list. A null list makes the
            // ReadOnlyCollection constructor throw.
            return list as System.Collections.ObjectModel.ReadOnlyCollection<T> ?? new System.Collections.ObjectModel.ReadOnlyCollection<T>(list);
        }

        /// <summary>
        /// Each closed generic type gets its own static array, created once when the class is first
        /// used for that T.
        /// </summary>
        private static class EmptyArrayProvider<T> {
            public static readonly T[] Array = new T[0];
        }
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class EnumUtility {
        /// <summary>
        /// Enum.IsDefined accepts only values equal to a named member, so a combination of flags
        /// such as A | B that has no name of its own returns false here.
        /// </summary>
        public static bool IsExplicitlyDefined(this System.Enum value) { return System.Enum.IsDefined(value.GetType(), value); }
        /// <summary>
        /// Unlike IsExplicitlyDefined, a [Flags] enum accepts any combination of its defined bits.
        /// The verifier for the runtime enum type comes from s_verifiers, which is built with
        /// EnumVerifier.Create.
        /// </summary>
        public static bool IsDefined(this System.Enum value) {
            System.Type enumType = value.GetType();
            return s_verifiers[enumType].IsEnumDefined(value);
        }
        public static TEnum[] GetValues<TEnum>()
            where TEnum : struct { return (TEnum[])GetEnumValues(typeof(TEnum)); }
        public static TEnum Parse<TEnum>(string value, bool ignoreCase = false) { return (TEnum)System.Enum.Parse(typeof(TEnum), value, ignoreCase); }
        private static bool IsFlagsEnum(System.Type enumType) {
            // Only a FlagsAttribute declared on the enum type itself counts, since inherited
            // attributes are not requested.
            return System.Linq.Enumerable.Any(CommonExtensions.GetCustomAttributes<System.FlagsAttribute>(System.Reflection.ReflectionCompatibility.GetTypeInfo(enumType), false));
        }
        private static System.Array GetEnumValues(System.Type enumType) { return System.Enum.GetValues(enumType); }
        private static readonly LazyMap<System.Type, EnumUtility.EnumVerifier> s_verifiers = new LazyMap<System.Type, EnumUtility.EnumVerifier>(EnumUtility.EnumVerifier.Create);

        /// <summary>
        /// Three encodings, told apart by _values: one of the two sentinel arrays means flags mode
        /// with _data as the bit mask; any other non-null array is the sorted list of distinct
        /// values; null means a contiguous range packed into _data.
        /// </summary>
        private struct EnumVerifier {
            private readonly long _data;
            /// <summary>
            /// The sentinel arrays are distinct instances (lengths 0 and 1), so reference identity
            /// tells them apart; they are never searched.
            /// </summary>
            private readonly long[] _values;
            private EnumVerifier(long flagsMask, bool zeroDefined) {
                _data = flagsMask;
                _values = zeroDefined ? s_flagsWithZero : s_flagsWithoutZero;
            }
            private EnumVerifier(int minimum, int count) {
                // The count goes in the high 32 bits, and the minimum is masked to the low 32 bits
                // so a negative minimum's sign extension does not overwrite the count. Example:
                // minimum -2, count 5 stores 5 in the high word and 0xFFFFFFFE in the low word.
                _data = (long)count << 32 | (minimum & 4294967295L);
                _values = null;
            }
            private EnumVerifier(long[] sortedValues) {
                _data = 0L;
                _values = sortedValues;
            }
            private static System.Nullable<bool> GetFlagsZeroDefined(long[] values) {
                if (object.ReferenceEquals(values, s_flagsWithZero)) {
                    return true;
                }
                if (object.ReferenceEquals(values, s_flagsWithoutZero)) {
                    return false;
                }
                return null;
            }
            /// <summary>
            /// Flags enums OR all member values into one mask and note whether zero is a member.
            /// Other enums collect distinct values, so aliases count once, and track their minimum
            /// and maximum to test for a gap-free range.
            /// </summary>
            public static EnumUtility.EnumVerifier Create(System.Type enumType) {
                bool isFlags = EnumUtility.IsFlagsEnum(enumType);
                long flagsMask = 0L;
                bool zeroDefined = false;
                long minimum = long.MaxValue;
                long maximum = long.MinValue;
                System.Collections.Generic.HashSet<long> distinctValues = isFlags ? null : new System.Collections.Generic.HashSet<long>();
                foreach (object enumValue in EnumUtility.GetEnumValues(enumType)) {
                    long number = System.Convert.ToInt64(enumValue, System.Globalization.CultureInfo.InvariantCulture);
                    if (isFlags) {
                        flagsMask |= number;
                        zeroDefined |= number == 0L;
                    } else if (distinctValues.Add(number)) {
                        minimum = System.Math.Min(minimum, number);
                        maximum = System.Math.Max(maximum, number);
                    }
                }
                if (isFlags) {
                    return new EnumUtility.EnumVerifier(flagsMask, zeroDefined);
                }
                // The cast back to int detects a minimum outside int range. A range is used only
                // when the distinct count equals the span. Example: {2, 3, 4} gives start 2, count
                // 3; {1, 5} gives count 5 against 2 distinct values and falls through to the
                // sorted array. An enum with no members keeps minimum at long.MaxValue, fails the
                // test, and gets an empty array that accepts nothing.
                int rangeStart = (int)minimum;
                int rangeCount = 1 + (int)(maximum - minimum);
                if (rangeStart == minimum && rangeCount == distinctValues.Count) {
                    return new EnumUtility.EnumVerifier(rangeStart, rangeCount);
                }
                long[] sortedValues = System.Linq.Enumerable.ToArray(distinctValues);
                System.Array.Sort(sortedValues);
                return new EnumUtility.EnumVerifier(sortedValues);
            }
            /// <summary>
            /// Flags mode: the number may use only mask bits, and zero passes only when a member
            /// equals zero. Example: members 1, 2, 4 give mask 7; 5 &amp; 7 is 5, so it passes,
            /// while 8 &amp; 7 is 0, not 8, so it fails.
            /// </summary>
            public bool IsEnumDefined(System.Enum value) {
                long number = System.Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
                System.Nullable<bool> flagsZeroDefined = GetFlagsZeroDefined(_values);
                if (flagsZeroDefined.HasValue) {
                    return (number & _data) == number && (number != 0L || flagsZeroDefined.Value);
                }
                if (_values != null) {
                    return System.Array.BinarySearch(_values, number) >= 0;
                }
                // The (int) cast restores a negative minimum from the low word. Example: start 2,
                // count 3 accepts 4 (4 - 2 = 2 < 3) and rejects 5.
                long rangeStart = (int)_data;
                long rangeCount = (int)(_data >> 32);
                return number >= rangeStart && number - rangeStart < rangeCount;
            }
            private static readonly long[] s_flagsWithZero = new long[0];
            private static readonly long[] s_flagsWithoutZero = new long[1];
        }
    }
    /// <summary>
    /// Decides between release and evaluation licenses by matching license text against regular
    /// expressions; only the first element of each ring array is used.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class EvalReleaseLicense : LicenseBase {
        private const string DefaultLicenseFileName = "Analysis.lic";
        private const string EnterpriseLicenseFileName = "EnterpriseAnalysis.lic";
        private const string ProfessionalLicenseFileName = "ProfessionalAnalysis.lic";
        private const string StandardLicenseFileName = "StandardAnalysis.lic";
        /// <summary>
        /// Added to the embedded date only for file-based licenses, whose date is treated as the
        /// start of the evaluation.
        /// </summary>
        private const int EvalPeriodDays = 30;
        /// <summary>
        /// True only from the feature/version constructor; then the embedded date is taken as the
        /// expiration itself.
        /// </summary>
        private bool _isLicenseManagerLicense;
        private System.Text.RegularExpressions.Regex _releasePattern;
        private System.Text.RegularExpressions.Regex _evalPattern;
        private System.Text.RegularExpressions.Regex _evalMarkerPattern;
        private string _evalMarker = "Eval";
        /// <summary>
        /// An empty ring array throws IndexOutOfRangeException. The ring strings are compiled as
        /// regular expressions, so their special characters are interpreted.
        /// </summary>
        public EvalReleaseLicense(string[] releaseLicenseRing, string[] evalLicenseRing, string fileName, string fullVersion) : base(fileName, fullVersion) {
            string releaseRing = releaseLicenseRing[0];
            string evalRing = evalLicenseRing[0];
            _releasePattern = new System.Text.RegularExpressions.Regex(releaseRing);
            _evalPattern = new System.Text.RegularExpressions.Regex(evalRing);
            _evalMarkerPattern = new System.Text.RegularExpressions.Regex(_evalMarker);
            _isLicenseManagerLicense = false;
        }
        public EvalReleaseLicense(string[] releaseLicenseRing, string[] evalLicenseRing, string featureName, int majorVersion, int minorVersion, int maintVersion, bool debugAllowed) : base(featureName, majorVersion, minorVersion, maintVersion, debugAllowed) {
            string releaseRing = releaseLicenseRing[0];
            string evalRing = evalLicenseRing[0];
            _releasePattern = new System.Text.RegularExpressions.Regex(releaseRing);
            _evalPattern = new System.Text.RegularExpressions.Regex(evalRing);
            _evalMarkerPattern = new System.Text.RegularExpressions.Regex(_evalMarker);
            _isLicenseManagerLicense = true;
        }
        public override string LicenseType {
            get { return "Eval/Release"; }
        }
        private void SetFileNameForEdition(string edition) {
            // Substring matches are tested in the order Enterprise, Professional, Standard; the
            // first match wins, and with no match FileName stays unchanged.
            if (System.Text.RegularExpressions.Regex.IsMatch(edition, "Enterprise")) {
                FileName = EnterpriseLicenseFileName;
            } else if (System.Text.RegularExpressions.Regex.IsMatch(edition, "Professional")) {
                FileName = ProfessionalLicenseFileName;
            } else if (System.Text.RegularExpressions.Regex.IsMatch(edition, "Standard")) {
                FileName = StandardLicenseFileName;
            }
        }
        internal override bool CheckForCorrectFileLicense(NationalInstruments.Internal.FileLicense fileLicense) {
            // A file license is accepted when its component matches either pattern and its version
            // is at least the assembly's major.minor version.
            if ((_evalPattern.IsMatch(fileLicense.Component) || _releasePattern.IsMatch(fileLicense.Component)) && MajorMinorAssemblyVersion <= fileLicense.Version) {
                return true;
            }
            return false;
        }
        internal override bool CheckForCorrectLMLicense(NationalInstruments.Internal.LMLicense lmLicense) {
            // Release needs a Success status with a type that matches the release pattern;
            // evaluation accepts either demo status with a type that matches the eval pattern.
            // Acceptance is checked first, so a Beta type that matches the release pattern is
            // accepted before the throw below.
            if ((lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.Success && _releasePattern.IsMatch(lmLicense.FeatureInfo.LicenseType.ToString()))
                || ((lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.FullDemoSuccess || lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.DemoSuccess) && _evalPattern.IsMatch(lmLicense.FeatureInfo.LicenseType.ToString()))) {
                return true;
            }
            if (lmLicense.FeatureInfo.LicenseStatus == NiLmResultDLL.Status.Success && lmLicense.FeatureInfo.LicenseType == NationalInstruments.Restricted.LicenseType.Beta) {
                throw NationalInstruments.Internal.ExceptionBuilder.ReleaseLicenseTypeMismatch();
            }
            return false;
        }
        /// <summary>
        /// Only license strings that contain the eval marker get the expiry check; all others pass
        /// without one.
        /// </summary>
        protected override void ComponentRunTimeCheck(System.Type type, object instance, string licenseString) {
            if (_evalMarkerPattern.IsMatch(licenseString)) {
                ShowEvalBehavior(type, instance, licenseString);
            }
        }
        protected virtual void ShowEvalBehavior(System.Type type, object instance, string licenseString) {
            // The greedy group takes everything between the first '[' and the last ']' as the
            // date, parsed with the invariant culture.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(licenseString, "\\[(.*)\\]");
            try {
                if (!match.Success) {
                    throw NationalInstruments.Internal.ExceptionBuilder.EvalExpiredException(type, instance);
                }
                System.DateTime now = System.DateTime.Now;
                System.DateTime expiration = System.DateTime.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                if (!_isLicenseManagerLicense) {
                    expiration = expiration.AddDays(EvalPeriodDays);
                }
                // Only calendar dates are compared, so the expiration day itself is still valid.
                // Example: a file license dated day D passes through D + 30 and fails on D + 31.
                if (now.Date > expiration.Date) {
                    throw NationalInstruments.Internal.ExceptionBuilder.EvalExpiredException(type, instance);
                }
            } catch (System.Exception) {
                throw NationalInstruments.Internal.ExceptionBuilder.EvalExpiredException(type, instance);
            }
        }
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Guard<T> {
        public readonly bool IsParam;
        public readonly T Value;
        public readonly string Name;
        public Guard(bool isParam, T value, string name) {
            IsParam = isParam;
            Value = value;
            Name = name;
        }
        /// <summary>
        /// On failure the message is formatted with the invariant culture, the exception is built
        /// from the value, name and message, logged through Log.Error, and then thrown.
        /// </summary>
        public Guard<T> Satisfies(bool condition, System.Func<object, string, string, System.Exception> exceptionCreator, string format, params object[] args) {
            if (!condition) {
                string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
                System.Exception exception = exceptionCreator(Value, Name, message);
                NationalInstruments.Internal.Log.Error(exception);
                throw exception;
            }
            return this;
        }
        /// <summary>
        /// With no creator given, IsParam picks ArgumentException for parameters and
        /// InvalidOperationException for other values.
        /// </summary>
        public Guard<T> Satisfies(bool condition, string format, params object[] args) {
            if (condition) {
                return this;
            }
            System.Func<object, string, string, System.Exception> exceptionCreator = GetDefaultExceptionCreator(IsParam);
            return Satisfies(false, exceptionCreator, format, args);
        }
        /// <summary>
        /// A null Value fails the is test and throws. The message names the static type T, not the
        /// runtime type, and the cast runs only after the type test passed.
        /// </summary>
        public Guard<TTarget> Is<TTarget>() {
            if (!(Value is TTarget)) {
                Satisfies(false, "Expected {0} instance to derive from {1}.", typeof(T), typeof(TTarget));
            }
            return new Guard<TTarget>(IsParam, (TTarget)(object)Value, Name);
        }
        private static System.Func<object, string, string, System.Exception> GetDefaultExceptionCreator(bool isParam) {
            return isParam ? GuardExceptions.DefaultParamExceptionCreator : GuardExceptions.DefaultValueExceptionCreator;
        }
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class GuardExceptions {
        public const string BlankMessage = " ";
        /// <summary>
        /// Each creator takes value, name and message, but not all of them use all three: the
        /// null-argument and disposed creators use only the name.
        /// </summary>
        public static readonly System.Func<object, string, string, System.Exception> CreateInvalidOperationException =
            (value, name, message) => new System.InvalidOperationException(message);
        public static readonly System.Func<object, string, string, System.Exception> CreateArgumentException =
            (value, name, message) => new System.ArgumentException(message, name);
        public static readonly System.Func<object, string, string, System.Exception> CreateArgumentNullException =
            (value, name, message) => new System.ArgumentNullException(name);
        public static readonly System.Func<object, string, string, System.Exception> CreateArgumentOutOfRangeException =
            (value, name, message) => new System.ArgumentOutOfRangeException(name, value, message);
        /// <summary>
        /// The enum value itself is needed, both as an int and for its type.
        /// </summary>
        public static readonly System.Func<object, string, string, System.Exception> CreateInvalidEnumArgumentException =
            (value, name, message) => new System.ComponentModel.InvalidEnumArgumentException(name, System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture), value.GetType());
        public static readonly System.Func<object, string, string, System.Exception> CreateFormatException =
            (value, name, message) => new System.FormatException(message);
        public static readonly System.Func<object, string, string, System.Exception> CreateObjectDisposedException =
            (value, name, message) => new System.ObjectDisposedException(name);
        public static readonly System.Func<object, string, string, System.Exception> DefaultParamExceptionCreator = CreateArgumentException;
        public static readonly System.Func<object, string, string, System.Exception> DefaultValueExceptionCreator = CreateInvalidOperationException;
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class ImplicitRefreshItem {
        public abstract void Refresh();
        protected ImplicitRefreshItem() { }
    }
    /// <summary>
    /// Because the attribute class is Conditional("DEBUG"), uses of it are emitted into metadata
    /// only when the code that applies it is compiled with DEBUG defined.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, Inherited=true)]
    [System.Diagnostics.Conditional("DEBUG")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class PureAttribute : System.Attribute {
        public PureAttribute() { }
    }
}
