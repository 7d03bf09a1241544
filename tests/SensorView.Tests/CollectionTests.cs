/*
 * Unit tests for the collection helpers: in-place removal and de-duplication, binary search,
 * dictionary and grouping builders, a writable list slice with a read-only view, a blocking queue
 * shared across threads, and a comparer that compares by a key. Each test builds small inputs and
 * checks both the return value and the mutated collection.
 */
using System;
using System.Collections.Generic;
using SensorView;
using SensorView.Collections;
using Xunit;

public class CollectionTests
{
    [Fact]
    public void RemovesMatchesAndDuplicatesInPlace()
    {
        var list = new List<int> { 1, 2, 3, 4, 5, 6 };
        // Three even values are removed, so the count is 3 and the survivors keep their original
        // order.
        Assert.Equal(3, CollectionHelper.RemoveAll(list, x => x % 2 == 0));
        Assert.Equal(new[] { 1, 3, 5 }, list);

        var words = new List<string> { "a", "B", "b", "A", "c" };
        // The first spelling of each key is kept: "b" repeats "B" and "A" repeats "a", so 2 are
        // removed and "a", "B", "c" remain.
        Assert.Equal(2, CollectionHelper.RemoveDuplicates(words, StringComparer.OrdinalIgnoreCase));
        Assert.Equal(new[] { "a", "B", "c" }, words);
    }

    [Fact]
    public void BinarySearchFindsOrMissesInSortedList()
    {
        var sorted = new[] { 1, 3, 5, 7, 9, 11 };
        Assert.Equal(4, CollectionHelper.BinarySearch(sorted, 9));
        Assert.Equal(0, CollectionHelper.BinarySearch(sorted, 1));
        // A miss gives -1, not a bitwise complement of an insertion point, both for an absent
        // value and for an empty array.
        Assert.Equal(-1, CollectionHelper.BinarySearch(sorted, 4));
        Assert.Equal(-1, CollectionHelper.BinarySearch(new int[0], 4));
    }

    [Fact]
    public void ToDictionaryKeepsTheLastValueOfADuplicateKeyAndStrictOneThrows()
    {
        var words = new[] { "apple", "avocado", "banana" };
        // Both "apple" and "avocado" map to 'a', so the later one overwrites the earlier one and
        // only two keys remain.
        var byLetter = CollectionHelper.ToDictionary(words, w => w[0]);
        Assert.Equal(2, byLetter.Count);
        Assert.Equal("avocado", byLetter['a']);
        Assert.Null(byLetter['z']);
        Assert.True(byLetter.ContainsKey('z'));
        // The strict variant refuses the same duplicate key instead of overwriting it.
        Assert.Throws<ArgumentException>(() => CollectionHelper.ToStrictDictionary(words, w => w[0]));
    }

    [Fact]
    public void AggregateGroupsIntoSeparateLists()
    {
        // Group lists keep input order, so "apple" comes before "avocado".
        var groups = CollectionHelper.Aggregate(new[] { "apple", "banana", "avocado" }, w => w[0]);
        Assert.Equal(new[] { "apple", "avocado" }, groups['a']);
        Assert.Equal(new[] { "banana" }, groups['b']);
    }

    [Fact]
    public void ListSliceWritesThroughAndReadOnlyRefuses()
    {
        var list = new List<int> { 0, 1, 2, 3, 4 };
        // The slice covers indexes 1 to 3 of the list, so its index 0 is the list's index 1.
        var slice = new ListSlice<int>(list, 1, 3, false);
        slice[0] = 10;
        // Add inserts right after the slice's end, at list index 4, which pushes the old 4 back
        // and makes the slice four long.
        slice.Add(99);
        Assert.Equal(new[] { 0, 10, 2, 3, 99, 4 }, list);
        Assert.Equal(new[] { 10, 2, 3, 99 }, slice.ToArray());
        // IndexOf counts from the slice start: 3 sits at list index 3 but slice index 2.
        Assert.Equal(2, slice.IndexOf(3));

        var readOnly = slice.AsReadOnly();
        Assert.Throws<NotSupportedException>(() => readOnly[0] = 1);
        Assert.Throws<NotSupportedException>(() => readOnly.Add(1));
        Assert.Throws<NotSupportedException>(() => readOnly.Remove(10));
        // None of the refused writes reached the underlying list.
        Assert.Equal(new[] { 0, 10, 2, 3, 99, 4 }, list);
    }

    [Fact]
    public void BlockingQueueHandsItemsToAWaitingConsumer()
    {
        var queue = new BlockingQueue<int>();
        var sum = 0;
        // The consumer starts before anything is queued, so both Dequeue calls must wait for the
        // enqueues below.
        var consumer = new System.Threading.Thread(() => sum = queue.Dequeue() + queue.Dequeue());
        consumer.Start();
        queue.Enqueue(2);
        queue.Enqueue(3);
        // The timeout stops the test from hanging if a Dequeue never returns.
        Assert.True(consumer.Join(5000));
        Assert.Equal(5, sum);
    }

    [Fact]
    public void KeyBasedComparerComparesByKey()
    {
        // Strings count as equal when their lengths match, so "ab" and "cd" are equal and share a
        // hash code.
        var comparer = new KeyBasedEqualityComparer<string, int>(s => s.Length);
        Assert.True(comparer.Equals("ab", "cd"));
        Assert.False(comparer.Equals("ab", "c"));
        Assert.Equal(comparer.GetHashCode("ab"), comparer.GetHashCode("xy"));
    }
}
