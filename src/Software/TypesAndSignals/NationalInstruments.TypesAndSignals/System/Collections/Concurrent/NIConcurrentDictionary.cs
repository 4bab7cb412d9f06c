/*
 * A ConcurrentDictionary subclass that adds no members; its two constructors just forward to the
 * base default and comparer constructors.
 */
namespace System.Collections.Concurrent
{
    internal class NIConcurrentDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public NIConcurrentDictionary()
        {
        }

        public NIConcurrentDictionary(System.Collections.Generic.IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }
    }
}
