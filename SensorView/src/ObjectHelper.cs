using System.Collections.Generic;

namespace SensorView
{
    public static class ObjectHelper
    {
        public static bool EitherNull(object a, object b)
        {
            // ReferenceEquals bypasses any overloaded == operator on the arguments.
            return ReferenceEquals(a, null) || ReferenceEquals(b, null);
        }

        public static int CombinedHashCodes<T>(IEnumerable<T> objects)
        {
            // Starts from 0 and mixes in each element's hash as value * 397 ^ hash, so an empty
            // sequence gives 0 and a null element throws.
            return CollectionHelper.FoldLeft<T, int>((a, b) => a*397 ^ b.GetHashCode(), 0, objects);
        }
    }
}
