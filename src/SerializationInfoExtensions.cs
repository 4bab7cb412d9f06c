/*
 * Adds a generic getter that reads a named serialized value and casts it to the requested type.
 */
namespace System.Runtime.Serialization
{
    internal static class SerializationInfoExtensions
    {
        public static T GetSerializedValue<T>(this SerializationInfo info, string name)
        {
            var value = info.GetValue(name, typeof(T));
            return (T)value;
        }
    }
}
