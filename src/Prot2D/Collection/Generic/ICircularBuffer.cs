/*
 * Contract for a ring buffer that has queue operations, a settable capacity and list-style indexed
 * access.
 */
namespace Prot2D.Collection.Generic
{
	public interface ICircularBuffer<T>
	{
		int Count { get; }

		int Capacity { get; set; }

		T Enqueue(T item);

		T Dequeue();

		void Clear();

		T this[int index] { get; set; }

		int IndexOf(T item);

		void Insert(int index, T item);

		void RemoveAt(int index);
	}
}
