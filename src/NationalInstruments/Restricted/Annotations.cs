/*
 * Declares marker attributes for analysis tools: a format-string parameter, a contract string,
 * nullability and no-enumeration. Each one is Conditional("DEBUG"), so the compiler keeps uses of
 * it only in builds that define DEBUG. EditorBrowsable(Never) keeps them out of editor completion
 * lists. None of them holds logic beyond storing its constructor arguments.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace NationalInstruments.Restricted
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Conditional("DEBUG")]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Stores the given parameter name unchanged; nothing here checks it against the marked
        /// method's parameters.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// AllowMultiple is true here, unlike the other attributes in this file, so one method can
    /// carry several contract strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    [Conditional("DEBUG")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        /// <summary>
        /// The one-argument form leaves ForceFullStates false.
        /// </summary>
        public ContractAnnotationAttribute(string contract)
            : this(contract, false)
        {
        }

        public ContractAnnotationAttribute(string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        public string Contract { get; private set; }

        public bool ForceFullStates { get; private set; }
    }

    /// <summary>
    /// Can be applied to methods, properties, fields, parameters and delegates, but only once on
    /// each.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Conditional("DEBUG")]
    public sealed class CanBeNullAttribute : Attribute
    {
        public CanBeNullAttribute()
        {
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    [Conditional("DEBUG")]
    public sealed class NotNullAttribute : Attribute
    {
        public NotNullAttribute()
        {
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NoEnumerationAttribute : Attribute
    {
        public NoEnumerationAttribute()
        {
        }
    }
}
