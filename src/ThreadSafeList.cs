using System.Collections.Generic;

/// <summary>
/// A list shared between the socket thread and the main thread; each call takes the lock.
/// </summary>
public class ThreadSafeList<T> {

	private readonly List<T> items = new List<T>();

	public int Count {
		get { lock (items) return items.Count; }
	}

	public T this[int index] {
		get { lock (items) return items[index]; }
	}

	public void Add(T item) {
		lock (items) items.Add(item);
	}

	public void RemoveAt(int index) {
		lock (items) items.RemoveAt(index);
	}
}
