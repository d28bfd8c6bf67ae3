// Stand-in for the C5 collections library: SortedArray<T>, a sorted set kept in an array. Items are kept in the order
// of the comparer it is given; an item that compares equal to one already held is not added (Add answers false).
using System;
using System.Collections.Generic;

namespace C5
{
    public class SortedArray<T>
    {
        readonly IComparer<T> comparer;
        readonly List<T> items;

        public SortedArray() : this(8, Comparer<T>.Default) { }

        public SortedArray(IComparer<T> comparer) : this(8, comparer) { }

        public SortedArray(int capacity, IComparer<T> comparer)
        {
            this.comparer = comparer ?? Comparer<T>.Default;
            items = new List<T>(Math.Max(0, capacity));
        }

        public int Count { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } }

        public bool Add(T item)
        {
            int lo = 0, hi = items.Count - 1;
            while (lo <= hi)
            {
                int mid = lo + (hi - lo) / 2;
                int c = comparer.Compare(items[mid], item);
                if (c == 0)
                    return false;
                if (c < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            items.Insert(lo, item);
            return true;
        }

        public T RemoveAt(int index)
        {
            T item = items[index];
            items.RemoveAt(index);
            return item;
        }
    }
}
