// Stand-in for the C5 collections library: a double-ended priority queue whose items can be reached again through the
// handle that Add gives out.
namespace C5
{
    public interface IPriorityQueueHandle<T>
    {
    }

    public interface IPriorityQueue<T>
    {
        int Count { get; }

        bool Add(T item);

        /// <summary>Adds the item; <paramref name="handle"/> receives a handle that finds or deletes it later.</summary>
        bool Add(ref IPriorityQueueHandle<T> handle, T item);

        T FindMin();

        T DeleteMin();

        T FindMax();

        T DeleteMax();

        /// <summary>False when the handle's item is no longer in the queue.</summary>
        bool Find(IPriorityQueueHandle<T> handle, out T item);

        /// <summary>Removes and returns the handle's item; a handle whose item is gone throws.</summary>
        T Delete(IPriorityQueueHandle<T> handle);
    }
}
