/*
 * Provides static helpers that search, filter, convert, reorder and trim lists and enumerables,
 * many of them changing an IList<T> in place. Most overloads with fewer arguments fill in defaults
 * and pass on to the fullest overload, so each family's behaviour sits in one method. Index
 * searches share one path: ListRange turns a start and a count into a forward or backward run of
 * indices from Range, and a private scanner walks those indices. The in-place removals shift kept
 * elements toward the front by overwriting them, then cut the leftover tail with RemoveRange. The
 * class has no fields, so calls share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SensorView
{
	// This is basically a bunch of helper methods so you can map over collections in C#.
	public static class CollectionHelper
	{
		public static IEnumerable<int> Range(int stop)
		{
			return Range(0, stop);
		}
		
		public static IEnumerable<int> Range(int start, int stop)
		{
			return Range(start, stop, 1);
		}
		
		/// <summary>
		/// Because this is an iterator, nothing runs until the result is enumerated, so a zero step
		/// throws on the first MoveNext rather than at the call. Stop is exclusive in both
		/// directions: Range(1, 10, 3) yields 1, 4, 7, and Range(5, 2, -1) yields 5, 4, 3.
		/// </summary>
		public static IEnumerable<int> Range(int start, int stop, int step)
		{
			if (step > 0)
			{
				for (int i = start; i < stop; i += step)
				{
					yield return i;
				}
			}
			else if (step < 0)
			{
				for (int i = start; i > stop; i += step)
				{
					yield return i;
				}
			}
			else
			{
				throw new ArgumentException("Step must not be a non-zero value", "step");
			}
		}
		
		/// <summary>
		/// Gives the indices startIndex through startIndex + count - 1, either ascending or
		/// descending. For example, startIndex 2 and count 3 yield 2, 3, 4, or 4, 3, 2 from the
		/// tail; a count of zero or less yields nothing.
		/// </summary>
		private static IEnumerable<int> ListRange(int startIndex, int count, bool startFromTail)
		{
			if (startFromTail){
				return Range(startIndex + count - 1, startIndex - 1, -1);
			}
			else {
				return Range(startIndex, startIndex + count);
			}
		}
		
		// Removes all elements from a list that match the specified delegate, returning the number of elements removed.
		public static int RemoveAll<T>(IList<T> list, Predicate<T> match)
		{
			// The list is compacted in place and the predicate is called once per element. For [a,
			// X, b, X, c] with X matching, head stops at 1, b and c are written to 1 and 2, and
			// RemoveRange cuts the last two, returning 2.
			int originalCount = list.Count;
			// Search for the first element that matches the search criteria.
			int head = 0;
			for (; head < originalCount && !match(list[head]); head++) ;
			// Iterate through the rest of the list, shifting every element after the first match back
			// the length of the match and adding the element to the list.
			for (int tail = head + 1; tail < originalCount; tail++)
				if (!match(list[tail]))
					list[head++] = list[tail];
			// Having finished adding all the elements in the list, we can now drop the tail
			RemoveRange(list, head, list.Count - head);
			return originalCount - list.Count;
		}
		
		// Removes duplicate elements from a list, returning the number of elements removed.
		public static int RemoveDuplicates<T>(IList<T> list, IEqualityComparer<T> equalityComparer = null)
		{
			// The first occurrence of each value is kept and the order is preserved. Each element
			// is checked against the kept prefix [0, head), so the cost grows with the square of
			// the length.
			equalityComparer = equalityComparer ?? EqualityComparer<T>.Default;
			
			int originalCount = list.Count;
			int head = 1; // The first element always belongs
			for (int tail = 1; tail < list.Count; tail++)
				if (FindIndex(list, 0, head, item => equalityComparer.Equals(item, list[tail])) < 0 )
					list[head++] = list[tail];
			// Having finished adding all the elements in the list, we can now drop the tail
			RemoveRange(list, head, list.Count - head);
			return originalCount - list.Count;
		}
		
		// Removes a range of elements from a list.
		public static void RemoveRange<T>(IList<T> list, int index, int count)
		{
			// Elements after the removed range are first copied down over it. The now-redundant
			// tail is then removed from the end, so that each RemoveAt drops the last element and
			// does not shift the others.
			int headIndex = index;
			for (int tail = headIndex + count; tail < list.Count; tail++)
				list[headIndex++] = list[tail];
			for (int head = list.Count - 1; head >= headIndex; head--)
				list.RemoveAt(head);
		}
		
		// Filters and then indexes a collection
		public static T Pop<T>(IList<T> list, Predicate<T> match, T @default)
		{
			// Only the first match is removed. If nothing matches, the list is left unchanged and
			// the supplied default is returned.
			var index = FindIndex(list, match);
			return index >= 0 ? Pop(list, index) : @default;
		}
		
		public static T Pop<T>(IList<T> list, int index)
		{
			T ret = list[index];
			list.RemoveAt(index);
			return ret;
		}
		
		public static List<K> ConvertAll<T, K>(IEnumerable<T> collection, Converter<T, K> converter)
		{
			return ConvertAll(collection, converter, _ => true);
		}
		
		public static List<K> ConvertAll<T, K>(IEnumerable<T> collection, Converter<T, K> converter, Predicate<T> filter)
		{
			return ConvertAll(collection, new List<K>(), converter, filter);
		}
		
		/// <summary>
		/// The filter runs before the converter, so the converter is only called for kept items.
		/// The caller-supplied output is filled and returned, so any ICollection can collect the
		/// results.
		/// </summary>
		public static T3 ConvertAll<T1, T2, T3>(IEnumerable<T1> collection, T3 output, Converter<T1, T2> converter, Predicate<T1> filter)
			where T3 : ICollection<T2>
		{
			foreach(var item in collection)
			{
				if (filter(item))
				{
					output.Add(converter(item));
				}
			}
			return output;
		}
		
		
		public static int BinarySearch<T>(IList<T> list, T item)
		{
			return BinarySearch(list, item, Comparer<T>.Default);
		}
		
		public static int BinarySearch<T>(IList<T> list, T item, IComparer<T> comparer)
		{
			return BinarySearch(list, 0, list.Count, item, comparer);
		}
		
		public static int BinarySearch<T>(IList<T> list, int index, int count, T item, IComparer<T> comparer)
		{
			// The comparer is wrapped in a Comparison so that all overloads share the recursive
			// search.
			return BinarySearch(list, index, count, item, (x, y) => comparer.Compare(x, y));
		}
		
		public static int BinarySearch<T>(IList<T> list, int index, int count, T item, Comparison<T> comparison)
		{
			// The range must already be sorted by the same comparison. ixHigh is inclusive, so an
			// empty range (count 0) starts with high below low and returns -1.
			return BinarySearchRecursive(list, index, index + count - 1, item, comparison);
		}

		/// <summary>
		/// Returns the index of any equal element, not necessarily the first, or -1 when none is
		/// found. The search space halves each call, so the recursion depth stays near log2 of
		/// count.
		/// </summary>
		private static int BinarySearchRecursive<T>(IList<T> list, int ixLow, int ixHigh, T item, Comparison<T> comparison)
		{
			if (ixHigh < ixLow)
			{
				return -1;
			}
			// Taking half the distance from ixLow keeps the midpoint from overflowing the way
			// ixLow + ixHigh could.
			int ixMid = ixLow + ((ixHigh - ixLow) / 2);
			int comparisonResult = comparison(list[ixMid], item);
			if (comparisonResult >= 0){
				return comparisonResult > 0 ? BinarySearchRecursive(list, ixLow, ixMid - 1, item, comparison) : 
									          ixMid;
			}
			else {
				return BinarySearchRecursive(list, ixMid + 1, ixHigh, item, comparison);
			}
		}
		
		// Returns the objects that match the predicate
		public static List<T> FindAll<T>(IEnumerable<T> enumerable, Predicate<T> match)
		{
			return FindAll(enumerable, new List<T>(), match);
		}
		
		public static K FindAll<T, K>(IEnumerable<T> enumerable, K output, Predicate<T> match) where K: ICollection<T>
		{
			foreach (var item in enumerable) {
				if (match(item)) {
					output.Add(item);
				}
			}
			return output;
		}
		
		/// <summary>
		/// The untyped overload casts each element to T inside the foreach, so an element of
		/// another type throws InvalidCastException.
		/// </summary>
		public static List<T> FindAll<T>(IEnumerable enumerable, Predicate<T> match)
		{
			var matches = new List<T>();
			foreach (T item in enumerable) {
				if (match(item)) {
					matches.Add(item);
				}
			}
			return matches;
		}
		
		public static int FindIndex<T>(IList<T> list, Predicate<T> match)
		{
			return FindIndex(list, 0, match);
		}
		
		public static int FindIndex<T>(IList<T> list, int startIndex, Predicate<T> match)
		{
			return FindIndex(list, startIndex, list.Count - startIndex, match);
		}
		
		public static int FindIndex<T>(IList<T> list, int startIndex, int count, Predicate<T> match)
		{
			return FindIndex(list, ListRange(startIndex, count, startFromTail: false), match);
		}
		
		
		public static int FindLastIndex<T>(IList<T> list, Predicate<T> match)
		{
			return FindLastIndex(list, 0, match);
		}
		
		public static int FindLastIndex<T>(IList<T> list, int startIndex, Predicate<T> match)
		{
			return FindLastIndex(list, startIndex, list.Count - startIndex, match);
		}
		
		/// <summary>
		/// Here startIndex is the lowest index of the window, and the scan goes from its top down.
		/// For example, startIndex 2 and count 3 check 4, 3, 2 and return the first hit, which is
		/// the highest match.
		/// </summary>
		public static int FindLastIndex<T>(IList<T> list, int startIndex, int count, Predicate<T> match)
		{
			return FindIndex(list, ListRange(startIndex, count, startFromTail: true), match);
		}

		private static int FindIndex<T>(IList<T> list, IEnumerable<int> indicesToCheck, Predicate<T> match)
		{
			foreach (var i in indicesToCheck) {
				if (match(list[i])) {
					return i;
				}
			}
			return -1;
		}
		
		public static int IndexOf<T>(IList<T> list, T item)
		{
			return IndexOf(list, item, 0);
		}
		
		public static int IndexOf<T>(IList<T> list, T item, int index)
		{
			return IndexOf(list, item, index, list.Count - index);
		}
		
		public static int IndexOf<T>(IList<T> list, T item, int index, int count)
		{
			return IndexOf(list, item, ListRange(index, count, startFromTail: false));
		}
		
		public static int LastIndexOf<T>(IList<T> list, T item)
		{
			return LastIndexOf(list, item, 0);
		}
		
		public static int LastIndexOf<T>(IList<T> list, T item, int index)
		{
			return LastIndexOf(list, item, index, list.Count - index);
		}
		
		public static int LastIndexOf<T>(IList<T> list, T item, int index, int count)
		{
			return IndexOf(list, item, ListRange(index, count, startFromTail: true));
		}
		
		private static int IndexOf<T>(IList<T> list, T item, IEnumerable<int> indicesToCheck)
		{
			foreach (var i in indicesToCheck) {
				// The static Object.Equals handles null on either side, so null items can be
				// searched for and matched.
				if (Object.Equals(list[i], item)) {
					return i;
				}
			}
			return -1;
		}
		
		// Finds a pattern inside a list by brute force
		public static int IndexOf<T>(IList<T> list, IList<T> pattern)
		{
			return IndexOf(list, pattern, 0);
		}
		
		/// <summary>
		/// Tries every start position and compares the pattern element by element, stopping a
		/// candidate at the first mismatch or at the end of the list. An empty pattern matches at
		/// startIndex whenever startIndex is below list.Count; for list [1,2,3] and pattern [2,3]
		/// the result is 1.
		/// </summary>
		public static int IndexOf<T>(IList<T> list, IList<T> pattern, int startIndex)
		{
			for (int i = startIndex; i < list.Count; i++)
			{
				bool valid = true;
				for (int j = 0; j < pattern.Count; j++)
				{
					if (i + j >= list.Count || !Object.Equals(pattern[j], list[i + j]))
					{
						valid = false;
						break;
					}
				}
				if (valid)
				{
					return i;
				}
			}
			return -1;
		}
		
		public static T Find<T>(IEnumerable<T> enumerable, Predicate<T> match)
		{
			foreach (var item in enumerable) {
				if (match(item)) {
					return item;
				}
			}
			// A miss returns default(T), so callers cannot tell it apart from a matching item that
			// equals the default.
			return default(T);
		}
		
		public static T FindLast<T>(IList<T> list, Predicate<T> match)
		{
			var index = FindLastIndex(list, match);
			
			return index < 0 ? default(T) : list[index];	
		}

		public static bool Exists<T>(IEnumerable<T> enumerable, Predicate<T> match)
		{
			foreach (var item in enumerable) {
				if (match(item)) {
					return true;
				}
			}
			return false;
		}
		
		public static bool TrueForAll<T>(IEnumerable<T> enumerable, Predicate<T> match)
		{
			foreach (var item in enumerable) {
				if (!match(item)) {
					return false;
				}
			}
			return true;
		}
		
		// Performs an action on every item in the enumerable
		public static void ForEach<T>(IEnumerable<T> enumerable, Action<T> action)
		{
			foreach (var item in enumerable) {
				action(item);
			}
		}
		
		public static void ForEach<T>(ArraySegment<T> segment, Action<T> action)
		{
			ForEach(ToEnumerable(segment), action);
		}
		
		/// <summary>
		/// Reads the segment's backing array from Offset for Count elements, lazily, so later
		/// writes to the array are seen during enumeration.
		/// </summary>
		public static IEnumerable<T> ToEnumerable<T>(ArraySegment<T> segment)
		{
			for(var i = 0; i < segment.Count; i++)
				yield return segment.Array[segment.Offset + i];
		}

		public static T[] ToArray<T>(ArraySegment<T> segment)
		{
			return ToArray(new[]{segment});
		}
		
		public static T[] ToArray<T>(IList<ArraySegment<T>> segments)
		{
			// The total length is summed first so the result can be allocated once. Array.Copy
			// then places each segment after the previous ones, in list order.
			var length = FoldLeft((len, segment) => len + segment.Count, 0, segments);
			var ret = new T[length];
			var offset = 0;
			foreach(var segment in segments)
			{
				// Hoping Array.Copy is faster than copying element by element
				Array.Copy(segment.Array, segment.Offset, ret, offset, segment.Count);
				offset += segment.Count;
			}
			return ret;
		}
		
		public static void Copy<T>(IList<T> sourceList, int sourceIndex, IList<T> destinationList, int destinationIndex, int length)
		{
			for (int i = 0; i < length; i++) {
				destinationList[destinationIndex + i] = sourceList[sourceIndex + i];
			}
		}
		
		public static List<T> GetRange<T>(IList<T> sourceList, int index, int count)
		{
			// The list is pre-filled with count default elements so that Copy can assign by index.
			// Math.Max guards against a negative count, which then gives an empty list because
			// Copy does nothing.
			var ret = new List<T>(new T[Math.Max(0, count)]);
			Copy(sourceList, index, ret, 0, count);
			return ret;
		}
		
		
		public static void Fill<T>(IList<T> list, T value)
		{
			for (int i = 0; i < list.Count; i++) {
				list[i] = value;
			}
		}
		
		public static void Replace<T>(IList<T> list, T oldEntity, T newEntity)
		{
			// Uses the list's own IndexOf, so only the first equal entry is replaced. If no entry
			// is equal, newEntity is appended instead.
			var found = list.IndexOf(oldEntity);
			if (found >= 0){
				list[found] = newEntity;
			} else {
				list.Add(newEntity);
			}
		}
		
		public static void AddRange<T>(IList<T> list, IEnumerable<T> collection)
		{
			InsertRange(list, list.Count, collection);
		}
		
		/// <summary>
		/// Advancing index after each Insert keeps the inserted items in the same order as the
		/// collection.
		/// </summary>
		public static void InsertRange<T>(IList<T> list, int index, IEnumerable<T> collection)
		{
			foreach(var val in collection) {
				list.Insert(index++, val);
			}
		}
		
		// Finds the first index in the list where the predicate matches, and inserts the item before it.
		// If no element is found, the item is appended on the end of the list.
		public static int InsertBefore<T>(List<T> list, T item, Predicate<T> predicate)
		{
			// Find the index we should INSERT the new value
			int insertAt = list.FindIndex(predicate);
			
			// If it exists
			if (insertAt >= 0)
			{
				// Add the value
				list.Insert(insertAt, item);
				// Return its new position
				return insertAt;
			}
			// Otherwise add the item at the end of the list
			else
			{
				list.Add(item);
				return list.Count - 1;
			}
		}
		
		
		public static DefaultDictionary<K, T> ToDictionary<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter)
		{
			return ToDictionary(enumerable, converter, t => t);
		}
		
		public static DefaultDictionary<K, V> ToDictionary<T, K, V>(IEnumerable<T> enumerable, Converter<T, K> keyConverter, Converter<T, V> valueConverter)
		{
			return ToDictionary(enumerable, keyConverter, valueConverter, _ => true);
		}
		
		public static DefaultDictionary<K, V> ToDictionary<T, K, V>(IEnumerable<T> enumerable, Converter<T, K> keyConverter, Converter<T, V> valueConverter, Predicate<T> filter)
		{
			// Each item is added with Add, so how a repeated key is handled is up to
			// DefaultDictionary.
			var dict = new DefaultDictionary<K, V>();
			foreach (var item in enumerable)
			{
				if (filter(item))
				{
					dict.Add(keyConverter(item), valueConverter(item));
				}
			}
			return dict;
		}
		
		public static Dictionary<K, T> ToStrictDictionary<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter)
		{
			return ToStrictDictionary(enumerable, converter, t => t);
		}
		
		public static Dictionary<K, V> ToStrictDictionary<T, K, V>(IEnumerable<T> enumerable, Converter<T, K> keyConverter, Converter<T, V> valueConverter)
		{
			// Dictionary.Add throws ArgumentException on a repeated key, which is what makes this
			// version strict.
			var dict = new Dictionary<K, V>();
			foreach (var item in enumerable)
			{
				dict.Add(keyConverter(item), valueConverter(item));
			}
			return dict;
		}
		
		// Can coalesce into a IDictionary<K, List<T>> by default
		public static IDictionary<K, List<T>> Aggregate<T, K>(IEnumerable<T> enumerable, Converter<T, K> keyConverter)
		{
			return Aggregate(enumerable, keyConverter, x => x);
		}
		
		public static IDictionary<K, List<V>> Aggregate<T, K, V>(IEnumerable<T> enumerable, Converter<T, K> keyConverter, Converter<T, V> valueConverter)
		{
			return Aggregate<T, K, List<V>, V>(enumerable, keyConverter, valueConverter);
		}
		
		public static IDictionary<K, C> Aggregate<T, K, C, V>(IEnumerable<T> enumerable, Converter<T, K> keyConverter, Converter<T, V> valueConverter) where C: ICollection<V>, new()
		{
			// The factory gives each new key its own collection. For a reference type C,
			// default(C) is null, so a fresh new C() is built; a value-type C is used as its
			// default value.
			var dict =  new DefaultDictionary<K, C>(() => (object)default(C) != null ? default(C) : new C());
			foreach (var item in enumerable)
			{
				// Each item is added to the collection that the dictionary's indexer returns for
				// the converted key.
				dict[keyConverter(item)].Add(valueConverter(item));
			}
			return dict;
		}
		
		public static int CompareLists<T>(IList<T> list1, IList<T> list2)
		{
			// Compares element by element, like words in a dictionary, and a list that is a prefix
			// of the other comes first. For [1,2] against [1,2,3], i reaches 2 == list1.Count and
			// -1 is returned.
			for (int i = 0, length = Math.Max(list1.Count, list2.Count); i < length; i++)
			{
				if (i == list1.Count)
				{
					return -1;
				}
				if (i == list2.Count)
				{
					return 1;
				}
				int comparison = Comparer<T>.Default.Compare(list1[i], list2[i]);
				if (comparison != 0)
				{
					return comparison;
				}
			}
			return 0;
		}
		
		public static int CompareDictionaries<K, V>(IDictionary<K, V> dict1, IDictionary<K, V> dict2)
		{
			// Dictionaries of different sizes are ordered by count alone. With equal counts, a key
			// of dict1 that is missing from dict2 returns 1. Values are compared only when dict1's
			// value is IComparable<V>, so null values are never compared.
			int comparison = dict1.Count.CompareTo(dict2.Count);
			if (comparison != 0)
			{
				return comparison;
			}
			foreach (var key in dict1.Keys)
			{
				comparison = dict2.ContainsKey(key) ? 0 : 1;
				if (comparison != 0)
				{
					return comparison;
				}
				if (dict1[key] is IComparable<V>)
				{
					comparison = Comparer<V>.Default.Compare(dict1[key], dict2[key]);
					if (comparison != 0)
					{
						return comparison;
					}
				}
			}
			return comparison;
		}
		
		public static T Max<T>(params T[] items)
		{
			// An empty argument list throws on items[0]. On ties the earliest item is kept because
			// only a strictly greater value replaces max.
			T max = items[0];
			for (int i = 1; i < items.Length; i++)
			{
				if (Comparer<T>.Default.Compare(items[i], max) > 0)
				{
					max = items[i];
				}
			}
			return max;
		}
		
		public static T Min<T>(params T[] items)
		{
			// Like Max, this needs at least one item and keeps the earliest of equal minimums.
			T min = items[0];
			for (int i = 1; i < items.Length; i++)
			{
				if (Comparer<T>.Default.Compare(items[i], min) < 0)
				{
					min = items[i];
				}
			}
			return min;
		}
		
		public static IList<K> Flatten<T, K>(IEnumerable<T> list, Converter<T, IList<K>> converter)
		{
			var ret = new List<K>();
			foreach(var innerList in list)
				ret.AddRange(converter(innerList));
			return ret;
		}
		
		public static T[] FlattenList<T>(params IList<T>[] chunks)
		{
			if (chunks == null)
				throw new ArgumentNullException("chunks");
			
			// The sizes are summed first so the result array is allocated once, and each chunk is
			// then copied in after the chunks before it.
			var size = FoldLeft((s, b) => s + b.Count, 0, chunks);
			var ret = new T[size];
			int index = 0;
			foreach(var chunk in chunks)
			{
				chunk.CopyTo(ret, index);
				index += chunk.Count;
			}
			return ret;
		}
		
		public static T[] ToArray<T>(ICollection<T> collection)
		{
			return ToArray(collection, x => x);
		}
		
		public static K[] ToArray<T, K>(ICollection<T> collection, Converter<T, K> converter)
		{
			// The array is sized from Count before enumerating, so the collection must not change
			// while it is being converted.
			var ret = new K[collection.Count];
			var i = 0;
			foreach(T val in collection)
			{
				ret[i++] = converter(val);
			}
			return ret;
		}
		
		public static void ToArrays<K, V>(IDictionary<K, V> dict, out K[] keys, out V[] values)
		{
			 keys = new K[dict.Count];
			 values = new V[dict.Count];
			var i = 0;
			// keys[i] and values[i] come from the same pair, in the dictionary's enumeration
			// order.
			foreach(KeyValuePair<K, V> pair in dict)
			{
				keys[i] = pair.Key;
				values[i] = pair.Value;
				i++;
			}
		}
		
		
		[CLSCompliant(false)]
		public static HashSet<K> ToHashSet<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter)
		{
			return ToHashSet(enumerable, converter, _ => true);
		}
		
		[CLSCompliant(false)]
		public static HashSet<K> ToHashSet<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter, Predicate<T> condition)
		{
			// Converted values that are equal collapse into one entry, so the set can have fewer
			// elements than the items that passed the condition.
			var hashSet = new HashSet<K>();
			foreach (var val in enumerable) {
				if (condition(val))
					hashSet.Add(converter(val));
			}
			return hashSet;
		}
		
		// Folds left typed collections
		public static K FoldLeft<T, K>(FoldDelegate<K, T> fold, K seed, IEnumerable<T> collection)
		{
			K current = seed;
			foreach(var val in collection)
			{
				current = fold(current, val);
			}
			return current;
		}
		
		// Folds left untyped collections
		public static K FoldLeft<T, K>(FoldDelegate<K, T> fold, K seed, IEnumerable collection)
		{
			K current = seed;
			// The foreach casts each element to T, so an element of another type throws
			// InvalidCastException partway through the fold.
			foreach(T val in collection)
			{
				current = fold(current, val);
			}
			return current;
		}
		
		// Behaves like a where clause, but returns the number of items that satisfy the predicate
		public static int Count<T>(IEnumerable<T> collection, Predicate<T> predicate)
		{
			return FoldLeft((count, val) => count + (predicate(val) ? 1 : 0), 0, collection);
		}
		
		public static int Count<T>(IEnumerable collection, Predicate<T> predicate)
		{
			return FoldLeft<T, int>((count, val) => count + (predicate(val) ? 1 : 0), 0, collection);
		}

		public static void Sort<T, K>(List<T> collection, Converter<T, K> key, bool reverse = false)
		{
			if (reverse) {
				// Swapping a and b in the comparison gives descending order. List.Sort is not
				// stable, so items with equal keys may come out in any order.
				collection.Sort((a, b) => Comparer<K>.Default.Compare(key(b), key(a)));
			} else {
				collection.Sort((a, b) => Comparer<K>.Default.Compare(key(a), key(b)));
			}
		}

		public static IList<T> Sorted<T>(IEnumerable<T> items)
		{
			var newList = new List<T>(items);
			newList.Sort(); // Sorting a copy becasue we don't want to eagerly sort a user input enumerable.
			return newList;
		}

		public static IList<T> Sorted<T, K>(IEnumerable<T> items, Converter<T, K> key, bool reverse = false)
		{
			// The input is copied first, so the source enumerable is never reordered.
			var newList = new List<T>(items);
			Sort(newList, key, reverse);
			return newList;
		}

		/// <summary>
		/// The result is lazy: unmatched items stream out as they are read, and matched items are
		/// held until the source ends and then yielded in their original order.
		/// </summary>
		public static IEnumerable<T> SortToBack<T>(IEnumerable<T> items, Predicate<T> predicate)
		{
			//Sort matched elements to the back while preserving the order of the other items in the IEnumerable.
			var matched = new List<T>();
			foreach(T x in items)
			{
				if (predicate(x))
				{
					matched.Add(x);
				}
				else
				{
					yield return x;
				}
			}
			foreach(T x in matched)
			{
				yield return x;
			}
		}

		public static void Reverse<T>(IList<T> items)
		{
			//list.Reverse() allocates a new list so this implementation reverses the list in place.
			var halfCount = items.Count / 2;
			// Swaps each element in the first half with its mirror in the second half. With an odd
			// count, the middle element stays in place.
			for (int i = 0; i < halfCount; i++) {
				int oppositeIndex = items.Count - i - 1;
				var tmp = items[oppositeIndex];
				items[oppositeIndex] = items[i];
				items[i] = tmp;
			}
		}

		public static void Shuffle<T>(IList<T> list, Random random = null)
		{
			//http://en.wikipedia.org/wiki/Fisher-Yates_shuffle
			random = random ?? new Random();
			int n = list.Count;
			while (n > 1)
			{
				// k is drawn from [0, n), so the slot n - 1 may keep its own element. Every
				// arrangement is equally likely if the Random is uniform; for n = 3, a draw of k =
				// 0 swaps items 0 and 2 before n drops to 2.
				int k = random.Next(n);
				T temp = list[k];
				list[k] = list[n - 1];
				list[n - 1] = temp;
				--n;
			}
		}
		
	}
}
