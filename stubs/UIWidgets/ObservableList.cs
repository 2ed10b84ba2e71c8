// Stands in for UIWidgets' ObservableList: a list that tells its views once per change or per BeginUpdate/EndUpdate group.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UIWidgets
{
	public class ObservableList<T> : IEnumerable<T>
	{
		readonly List<T> items;
		int updating;
		bool changed;

		public event Action OnChange;

		public ObservableList()
		{
			items = new List<T>();
		}

		// Items here raise no change events of their own, so observeItems has nothing to watch.
		public ObservableList(IEnumerable<T> source, bool observeItems)
		{
			items = new List<T>(source);
		}

		public int Count { get { return items.Count; } }

		public T this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; Changed(); }
		}

		public void Add(T item)
		{
			items.Add(item);
			Changed();
		}

		public void Clear()
		{
			items.Clear();
			Changed();
		}

		public T Find(Predicate<T> match)
		{
			return items.Find(match);
		}

		public void BeginUpdate()
		{
			updating++;
		}

		public void EndUpdate()
		{
			if (--updating == 0 && changed)
				Changed();
		}

		void Changed()
		{
			changed = updating > 0;
			if (!changed && OnChange != null)
				OnChange();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public static class ObservableListExtensions
	{
		public static ObservableList<T> ToObservableList<T>(this IEnumerable<T> source, bool observeItems)
		{
			return new ObservableList<T>(source, observeItems);
		}
	}
}
