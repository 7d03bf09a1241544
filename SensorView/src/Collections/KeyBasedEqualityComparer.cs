/*
 * Equality comparer that judges items only by a key computed through the supplied converter, which
 * runs on every comparison and hash.
 */
using System;
using System.Collections.Generic;

namespace SensorView.Collections
{
    public class KeyBasedEqualityComparer<T, TKey> : IEqualityComparer<T>
    {
        readonly Converter<T, TKey> _converter;
        
        public KeyBasedEqualityComparer(Converter<T, TKey> converter)
        {
            _converter = converter;
        }

        public bool Equals(T x, T y)
        {
            // Static object.Equals on the keys treats two null keys as equal, whereas GetHashCode
            // calls the key's own GetHashCode and so throws for a null key.
            return Equals(_converter(x), _converter(y));
        }

        public int GetHashCode(T obj)
        {
            return _converter(obj).GetHashCode();
        }
    }
}
