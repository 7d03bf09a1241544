/*
 * A writable or read-only IList view over a contiguous range of another list, addressed through
 * Offset and Count without copying elements. Every read and write maps slice index i to the
 * underlying index i + Offset. Inserts and removals pass through to the underlying list and adjust
 * Count, while Offset stays fixed. Changes made to the underlying list directly are not tracked,
 * so they shift which elements the window covers. The List<T>-style members pass the slice itself
 * to CollectionHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SensorView.Collections
{
    public class ListSlice<T> : IList<T>
    {
        /// <summary>
        /// The public setter retargets the slice to another list while keeping Offset and Count.
        /// </summary>
        public IList<T> List { get; set; }
        /// <summary>
        /// Offset and length are not validated against the underlying list, so a range past its end
        /// fails only when an element is accessed.
        /// </summary>
        public ListSlice(IList<T> underlyingList, int offset, int length, bool isReadOnly)
        {
            List = underlyingList;
            Offset = offset;
            Count = length;
            IsReadOnly = isReadOnly;
        }
        
        /// <summary>
        /// Covers offset to the list's current end; a list of 10 with offset 3 gives Count 7,
        /// covering indices 3 to 9, and later growth of the list is not included.
        /// </summary>
        public ListSlice(IList<T> underlyingList, int offset, bool isReadOnly)
            : this(underlyingList, offset, underlyingList.Count - offset, isReadOnly)
        {
        }

        public ListSlice(IList<T> underlyingList, bool isReadOnly)
            : this(underlyingList, 0, underlyingList.Count, isReadOnly)
        {
        }

        /// <summary>
        /// Shorthand for a writable slice from offset to the end.
        /// </summary>
        public ListSlice(IList<T> underlyingList, int offset)
            : this(underlyingList, offset, false)
        {
        }

        int Offset { get; set; }
        public int Count { get; private set; }
        public bool IsReadOnly { get; private set; }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            return Enumerate().GetEnumerator();
        }

        private IEnumerable<T> Enumerate()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return List[i + Offset];
            }
        }

        public void Clear()
        {
            // Throws even for a writable slice; single elements can still be removed through
            // Remove or RemoveAt.
            throw new NotSupportedException();
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Returns the slice-relative index of the first match under the default equality comparer,
        /// or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            for (var i = 0; i < Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(List[i + Offset], item))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// index is slice-relative; inserting shifts every later element of the underlying list,
        /// including those beyond the slice.
        /// </summary>
        public void Insert(int index, T item)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot modify read-only list");
            }

            List.Insert(index + Offset, item);
            Count++;
        }

        public bool Remove(T item)
        {
            // The read-only check happens in RemoveAt, so a read-only slice throws only when the
            // item is found and otherwise returns false.
            var index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot modify read-only list");
            }

            List.RemoveAt(index + Offset);
            Count--;
        }

        public void Add(T item)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot modify read-only list");
            }

            // Inserts right after the slice's last element rather than at the underlying list's
            // end, so for a slice covering indices 3 to 5 the item lands at index 6.
            List.Insert(Offset + Count, item);
            Count++;
        }

        /// <summary>
        /// Indexes are not checked against Count, so any index that stays inside the underlying
        /// list reads or writes outside the slice.
        /// </summary>
        public T this[int index]
        {
            get { return List[index + Offset]; }
            set
            {
                if (IsReadOnly)
                {
                    throw new NotSupportedException("Cannot modify read-only list");
                }

                List[index + Offset] = value;
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // The target array's own bounds are the only limit on arrayIndex + Count.
            for (var si = 0; si < Count; si++)
            {
                array[arrayIndex + si] = List[Offset + si];
            }
        }

        public T[] ToArray()
        {
            var array = new T[Count];

            for (var si = 0; si < Count; si++)
            {
                array[si] = List[si + Offset];
            }

            return array;
        }

        public void AddRange(IEnumerable<T> collection)
        {
            CollectionHelper.AddRange(this, collection);
        }

        public ReadOnlyListSlice<T> AsReadOnly()
        {
            // The new read-only view shares the same underlying list, so writes through this slice
            // stay visible in it.
            return new ReadOnlyListSlice<T>(List, Offset, Count);
        }
        
        public int BinarySearch(T item)
        {
            return CollectionHelper.BinarySearch(this, item);
        }

        public int BinarySearch(T item, IComparer<T> comparer)
        {
            return CollectionHelper.BinarySearch(this, item, comparer);
        }

        public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
        {
            return CollectionHelper.BinarySearch(this, index, count, item, comparer);
        }
        
        public List<K> ConvertAll<K>(Converter<T, K> converter)
        {
            return CollectionHelper.ConvertAll(this, converter);
        }

        public bool Exists(Predicate<T> match)
        {
            return CollectionHelper.Exists(this, match);
        }

        public T Find(Predicate<T> match)
        {
            return CollectionHelper.Find(this, match);
        }

        public List<T> FindAll(Predicate<T> match)
        {
            return CollectionHelper.FindAll(this, match);
        }
        
        public int FindIndex(Predicate<T> match)
        {
            return CollectionHelper.FindIndex(this, match);
        }

        public int FindIndex(int startIndex, Predicate<T> match)
        {
            return CollectionHelper.FindIndex(this, startIndex, match);
        }

        public int FindIndex(int startIndex, int count, Predicate<T> match)
        {
            return CollectionHelper.FindIndex(this, startIndex, count, match);
        }

        public T FindLast(Predicate<T> match)
        {
            return CollectionHelper.FindLast(this, match);
        }

        public int FindLastIndex(Predicate<T> match)
        {
            return CollectionHelper.FindLastIndex(this, match);
        }

        public int FindLastIndex(int startIndex, Predicate<T> match)
        {
            return CollectionHelper.FindLastIndex(this, startIndex, match);
        }

        public int FindLastIndex(int startIndex, int count, Predicate<T> match)
        {
            return CollectionHelper.FindLastIndex(this, startIndex, count, match);
        }

        public void ForEach(Action<T> action)
        {
            CollectionHelper.ForEach(this, action);
        }
        
        public List<T> GetRange(int index, int count)
        {
            return CollectionHelper.GetRange(this, index, count);
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CollectionHelper.InsertRange(this, index, collection);
        }

        public int LastIndexOf(T item)
        {
            return CollectionHelper.LastIndexOf(this, item);
        }

        public int LastIndexOf(T item, int index)
        {
            return CollectionHelper.LastIndexOf(this, item, index);
        }

        public int LastIndexOf(T item, int index, int count)
        {
            return CollectionHelper.LastIndexOf(this, item, index, count);
        }

        public int RemoveAll(Predicate<T> match)
        {
            return CollectionHelper.RemoveAll(this, match);
        }

        public void RemoveRange(int index, int count)
        {
            CollectionHelper.RemoveRange(this, index, count);
        }
        
        public void Reverse()
        {
            CollectionHelper.Reverse(this);
        }

        public bool TrueForAll(Predicate<T> match)
        {
            return CollectionHelper.TrueForAll(this, match);
        }
    }
}
