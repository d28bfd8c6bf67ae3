// Stand-in for the C5 collections library: IntervalHeap<T>, a double-ended priority queue kept as an interval heap
// (node i holds a low item at 2i and a high item at 2i+1; the lows form a min-heap, the highs a max-heap) ordered by
// the comparer it is given. Handles follow their item as it moves, so Find/Delete by handle take O(log n).
using System;
using System.Collections.Generic;

namespace C5
{
    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        sealed class Handle : IPriorityQueueHandle<T>
        {
            internal IntervalHeap<T> owner;
            internal int index = -1;
        }

        struct Entry
        {
            internal T item;
            internal Handle handle;
        }

        readonly IComparer<T> comparer;
        Entry[] heap;
        int size;

        public IntervalHeap() : this(16, Comparer<T>.Default) { }

        public IntervalHeap(IComparer<T> comparer) : this(16, comparer) { }

        public IntervalHeap(int capacity, IComparer<T> comparer)
        {
            // A null comparer falls back to Comparer<T>.Default here, where the C5 IntervalHeap
            // throws when it is given no comparer.
            this.comparer = comparer ?? Comparer<T>.Default;
            heap = new Entry[Math.Max(2, capacity)];
        }

        public int Count { get { return size; } }

        public bool IsEmpty { get { return size == 0; } }

        //---

        int Cmp(Entry a, Entry b) { return comparer.Compare(a.item, b.item); }

        void Set(int pos, Entry e)
        {
            heap[pos] = e;
            if (e.handle != null)
                e.handle.index = pos;
        }

        /// <summary>Position of the high item of node k (the only item when the last node holds one).</summary>
        int HighPos(int k) { return 2 * k + 1 < size ? 2 * k + 1 : 2 * k; }

        //--- adding

        public bool Add(T item)
        {
            Insert(new Entry { item = item });
            return true;
        }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            Handle h = handle as Handle;
            // A handle whose item is still in a queue is replaced by a new handle here, where C5
            // throws InvalidPriorityQueueHandleException for a handle that is still in use.
            if (h == null || h.index >= 0)
                h = new Handle();
            h.owner = this;
            handle = h;
            Insert(new Entry { item = item, handle = h });
            return true;
        }

        void Insert(Entry e)
        {
            if (size == heap.Length)
                Array.Resize(ref heap, heap.Length * 2);
            int pos = size++;
            int k = pos / 2;
            if (pos % 2 == 1)
            {
                // second item of node k: it is the high one unless it is below the low one
                if (Cmp(e, heap[2 * k]) < 0)
                {
                    Set(pos, heap[2 * k]);
                    BubbleUpLow(k, e);
                }
                else
                    BubbleUpHigh(k, pos, e);
                return;
            }
            if (k == 0)
            {
                Set(0, e);
                return;
            }
            int p = (k - 1) / 2;
            if (Cmp(e, heap[2 * p]) < 0)
                BubbleUpLow(k, e);
            else if (Cmp(e, heap[2 * p + 1]) > 0)
                BubbleUpHigh(k, pos, e);
            else
                Set(pos, e);
        }

        void BubbleUpLow(int k, Entry e)
        {
            while (k > 0)
            {
                int p = (k - 1) / 2;
                if (Cmp(e, heap[2 * p]) >= 0)
                    break;
                Set(2 * k, heap[2 * p]);
                k = p;
            }
            Set(2 * k, e);
        }

        /// <summary>Moves e up the high side starting at position pos of node k.</summary>
        void BubbleUpHigh(int k, int pos, Entry e)
        {
            while (k > 0)
            {
                int p = (k - 1) / 2;
                if (Cmp(e, heap[2 * p + 1]) <= 0)
                    break;
                Set(pos, heap[2 * p + 1]);
                k = p;
                pos = 2 * p + 1;
            }
            Set(pos, e);
        }

        //--- reading and removing

        public T FindMin()
        {
            // On an empty heap, FindMin, FindMax, DeleteMin and DeleteMax throw
            // InvalidOperationException here, where C5 throws its NoSuchItemException.
            if (size == 0)
                throw new InvalidOperationException("Heap is empty");
            return heap[0].item;
        }

        public T FindMax()
        {
            if (size == 0)
                throw new InvalidOperationException("Heap is empty");
            return heap[size == 1 ? 0 : 1].item;
        }

        public T DeleteMin()
        {
            if (size == 0)
                throw new InvalidOperationException("Heap is empty");
            return RemoveRootLow().item;
        }

        public T DeleteMax()
        {
            if (size == 0)
                throw new InvalidOperationException("Heap is empty");
            return RemoveRootHigh().item;
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            Handle h = handle as Handle;
            if (h == null || h.owner != this || h.index < 0)
            {
                item = default(T);
                return false;
            }
            item = heap[h.index].item;
            return true;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            Handle h = handle as Handle;
            // A handle that is unknown, belongs to another heap or whose item is gone throws
            // InvalidOperationException here, where C5 throws InvalidPriorityQueueHandleException.
            if (h == null || h.owner != this || h.index < 0)
                throw new InvalidOperationException("Invalid priority queue handle");
            int pos = h.index;
            int k = pos / 2;
            if (pos % 2 == 0)
            {
                // lift the item to the root's low position, moving the lows on its path down one node
                Entry e = heap[pos];
                while (k > 0)
                {
                    int p = (k - 1) / 2;
                    Set(2 * k, heap[2 * p]);
                    k = p;
                }
                Set(0, e);
                return RemoveRootLow().item;
            }
            else
            {
                Entry e = heap[pos];
                while (k > 0)
                {
                    int p = (k - 1) / 2;
                    Set(2 * k + 1, heap[2 * p + 1]);
                    k = p;
                }
                Set(1, e);
                return RemoveRootHigh().item;
            }
        }

        Entry RemoveRootLow()
        {
            Entry result = heap[0];
            Release(result);
            Entry x = heap[--size];
            heap[size] = default(Entry);
            if (size > 0)
                SiftDownLow(x);
            return result;
        }

        Entry RemoveRootHigh()
        {
            Entry result;
            if (size <= 2)
            {
                result = heap[size - 1];
                size--;
                heap[size] = default(Entry);
                Release(result);
                return result;
            }
            result = heap[1];
            Release(result);
            Entry x = heap[--size];
            heap[size] = default(Entry);
            SiftDownHigh(x);
            return result;
        }

        static void Release(Entry e)
        {
            if (e.handle != null)
                e.handle.index = -1;
        }

        /// <summary>Places x from the root's low position downwards.</summary>
        void SiftDownLow(Entry x)
        {
            int i = 0;
            while (true)
            {
                if (2 * i + 1 < size && Cmp(x, heap[2 * i + 1]) > 0)
                {
                    Entry t = heap[2 * i + 1];
                    Set(2 * i + 1, x);
                    x = t;
                }
                int l = 2 * i + 1, r = 2 * i + 2, c = -1;
                if (2 * l < size)
                    c = l;
                if (2 * r < size && Cmp(heap[2 * r], heap[2 * l]) < 0)
                    c = r;
                if (c < 0 || Cmp(heap[2 * c], x) >= 0)
                {
                    Set(2 * i, x);
                    return;
                }
                Set(2 * i, heap[2 * c]);
                i = c;
            }
        }

        /// <summary>Places x from the root's high position downwards.</summary>
        void SiftDownHigh(Entry x)
        {
            int i = 0;
            while (true)
            {
                if (2 * i + 1 >= size)
                {
                    // the last node holding one item
                    Set(2 * i, x);
                    return;
                }
                if (Cmp(x, heap[2 * i]) < 0)
                {
                    Entry t = heap[2 * i];
                    Set(2 * i, x);
                    x = t;
                }
                int l = 2 * i + 1, r = 2 * i + 2, c = -1;
                if (2 * l < size)
                    c = l;
                if (2 * r < size && Cmp(heap[HighPos(r)], heap[HighPos(l)]) > 0)
                    c = r;
                if (c < 0 || Cmp(heap[HighPos(c)], x) <= 0)
                {
                    Set(2 * i + 1, x);
                    return;
                }
                int from = HighPos(c);
                Set(2 * i + 1, heap[from]);
                if (from == 2 * c)
                {
                    // the child was a one-item node: its place takes x (already checked against this node's low)
                    Set(from, x);
                    return;
                }
                i = c;
            }
        }
    }
}
