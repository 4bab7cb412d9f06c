using System.Reflection;

namespace NationalInstruments
{
    public abstract partial class EnumObject
    {
        private sealed partial class ParameterlessMember
        {
            /// <summary>Initializes a member read from a public static property.</summary>
            public ParameterlessMember(PropertyInfo property)
                : base(property.Name, property.PropertyType, null)
            {
                Invoker = () => property.GetValue(null, null);
            }

            /// <summary>Initializes a member read from a public static field.</summary>
            public ParameterlessMember(FieldInfo field)
                : base(field.Name, field.FieldType, null)
            {
                Invoker = () => field.GetValue(null);
            }
        }
    }
}
