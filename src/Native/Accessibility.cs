namespace System.Reflection
{
    /// <summary>The accessibility of the members <see cref="ReflectionCompatibility"/> looks up; the values are <see cref="BindingFlags"/>'.</summary>
    [Flags]
    internal enum Accessibility
    {
        Public = BindingFlags.Public,
        NonPublic = BindingFlags.NonPublic,
    }

    /// <summary>The scope of the members <see cref="ReflectionCompatibility"/> looks up; the values are <see cref="BindingFlags"/>'.</summary>
    [Flags]
    internal enum Scope
    {
        Instance = BindingFlags.Instance,
        Static = BindingFlags.Static,
    }
}
