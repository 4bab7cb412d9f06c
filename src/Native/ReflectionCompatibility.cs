/*
 * Extension methods that turn an Accessibility and Scope pair into BindingFlags through
 * GetBindingFlags and pass them to the desktop Type reflection calls. GetTypeInfo and AsType are
 * identity shims, so code written for the TypeInfo-style API compiles here unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace System.Reflection
{
    /// <summary>
    /// Extension methods for provides a shim for .NET APIs that only exist on a subset of .NET platforms
    /// </summary>
    internal static class ReflectionCompatibility
    {
        #region All Platforms
        
        public static IEnumerable<FieldInfo> GetFields(this Type type, Accessibility accessibility, Scope scope)
        {
            var flags = GetBindingFlags(accessibility, scope);
            return type.GetFields(flags);
        }

        public static IEnumerable<PropertyInfo> GetProperties(this Type type, Accessibility accessibility, Scope scope)
        {
            var flags = GetBindingFlags(accessibility, scope);
            return type.GetProperties(flags);
        }

        public static IEnumerable<MethodInfo> GetMethods(this Type type, Accessibility accessibility, Scope scope)
        {
            var flags = GetBindingFlags(accessibility, scope);
            return type.GetMethods(flags);
        }

        public static MethodInfo GetMethod(this Type type, string name, Type[] types, Accessibility accessibility, Scope scope)
        {
            // A null types array is replaced with an empty one, so passing null selects the
            // parameterless overload instead of making Type.GetMethod throw on a null array.
            types = types ?? EmptyTypes;
            var flags = GetBindingFlags(accessibility, scope);
            return type.GetMethod(name, flags, null, types, null);
        }

        public static IEnumerable<ConstructorInfo> GetConstructors(this Type type, Accessibility accessibility)
        {
            // Constructors are always instance members, so the scope is fixed to Scope.Instance.
            var flags = GetBindingFlags(accessibility, Scope.Instance);
            return type.GetConstructors(flags);
        }

        public static ConstructorInfo GetConstructor(this Type type, System.Type[] types, Accessibility accessibility)
        {
            // As in GetMethod, null selects the parameterless constructor.
            types = types ?? EmptyTypes;
            var flags = GetBindingFlags(accessibility, Scope.Instance);
            return type.GetConstructor(flags, null, types, null);
        }

        #endregion All Platforms

        #region Desktop platform

        /// <summary>
        /// On the desktop platform a Type already exposes these reflection members, so both shims
        /// return their argument unchanged.
        /// </summary>
        public static System.Type GetTypeInfo(System.Type type)
        {
            return type;
        }

        public static System.Type AsType(this System.Type type)
        {
            return type;
        }
        #endregion

        public static readonly System.Type[] EmptyTypes = System.Type.EmptyTypes;

        private static BindingFlags GetBindingFlags(Accessibility accessibility, Scope scope)
        {
            // Both enum values are cast straight to BindingFlags bits and ORed with
            // FlattenHierarchy, which adds public and protected static members declared on base
            // types when static scope is requested.
            return (BindingFlags)((int)accessibility | (int)scope | (int)BindingFlags.FlattenHierarchy);
        }
    }
}
