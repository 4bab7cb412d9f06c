/*
 * Defines an empty, serializable marker attribute that applies only to methods, at most once each.
 */
namespace NationalInstruments
{
    using System;

    /// <summary>
    /// With Inherited=true, lookups that include inherited attributes also find the attribute on
    /// overrides of a marked method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited=true, AllowMultiple=false), Serializable]
    public sealed class AccessibleAfterDisposeAttribute : Attribute
    {
    }
}
