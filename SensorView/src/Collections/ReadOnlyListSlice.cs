using System.Collections.Generic;

namespace SensorView.Collections
{
    /// <summary>
    /// ListSlice whose constructors always pass isReadOnly true, so its own mutating members throw
    /// NotSupportedException (Remove only when the item is present), though the underlying list can
    /// still change beneath it.
    /// </summary>
    public class ReadOnlyListSlice<T> : ListSlice<T>
    {
        public ReadOnlyListSlice(IList<T> underlyingList, int offset, int length)
            : base(underlyingList, offset, length, true)
        {
        }

        public ReadOnlyListSlice(IList<T> underlyingList, int offset)
            : base(underlyingList, offset, true)
        {
        }

        public ReadOnlyListSlice(IList<T> underlyingList)
            : base(underlyingList, true)
        {
        }
    }
}
