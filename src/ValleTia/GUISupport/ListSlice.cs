/*
 * Gives a live window onto part of another list. ListSlice.Create wraps a list, a start and a
 * count in a ListSlice<T>, and Check maps the window's indexes 0 to Count-1 onto the list's start
 * to start+Count-1. Inserting or removing through the window changes both the list and the
 * window's Count, while start stays fixed. HashSetExtensions adds a sequence to a set one item at
 * a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleTia.GUISupport
{
    public static class ListSlice
    {
        /// <summary>
        /// A live view of <paramref name="count"/> items of a list from <paramref name="start"/>.
        /// </summary>
        public static IList<T> Create<T>(IList<T> list, int start, int count)
        {
            return new ListSlice<T>(list, start, count);
        }
    }

    /// <summary>
    /// A run of another list: reads and writes go through to it, and inserting or removing
    /// through the view grows or shrinks the view.
    /// </summary>
    public class ListSlice<T> : IList<T>
    {
        private readonly IList<T> list;
        private readonly int start;

        public ListSlice(IList<T> list, int start, int count)
        {
            // Example: for a list of 10 items, start 3 with count 7 is accepted, but count 8
            // throws.
            if (start < 0 || count < 0 || start + count > list.Count)
                throw new ArgumentOutOfRangeException(nameof(count));
            this.list = list;
            this.start = start;
            Count = count;
        }

        /// <summary>
        /// Count changes only through this view's Insert and RemoveAt.
        /// </summary>
        public int Count { get; private set; }
        public bool IsReadOnly
        {
            get { return list.IsReadOnly; }
        }

        public T this[int index]
        {
            get { return list[Check(index, Count - 1)]; }
            set { list[Check(index, Count - 1)] = value; }
        }

        public int IndexOf(T item)
        {
            for (int i = 0; i < Count; i++)
                if (EqualityComparer<T>.Default.Equals(list[start + i], item))
                    return i;
            return -1;
        }

        public void Insert(int index, T item)
        {
            // Insert accepts index Count, one past the last item, so Add appends right after the
            // window. With start 3 and Count 4, Add inserts at list index 7 and Count becomes 5.
            list.Insert(Check(index, Count), item);
            Count++;
        }

        public void Add(T item)
        {
            Insert(Count, item);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(Check(index, Count - 1));
            Count--;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            // Removing from the end keeps each RemoveAt index valid as Count shrinks; items
            // outside the window are untouched.
            while (Count > 0)
                RemoveAt(Count - 1);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = list[start + i];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return list[start + i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int Check(int index, int max)
        {
            // Reads, writes and removals pass Count - 1 as max, while Insert passes Count; the
            // value returned is the index in the underlying list.
            if (index < 0 || index > max)
                throw new ArgumentOutOfRangeException(nameof(index));
            return start + index;
        }
    }

    public static class HashSetExtensions
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            // HashSet.Add ignores items already in the set, so duplicates are skipped.
            foreach (T item in items)
                set.Add(item);
        }
    }
}
