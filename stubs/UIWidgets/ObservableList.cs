// Stands in for UIWidgets' ObservableList: a list that tells its views once per change or per BeginUpdate/EndUpdate group,
// a change of an item's properties included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace UIWidgets
{
	public class ObservableList<T> : IEnumerable<T>
	{
		readonly List<T> items;
		readonly bool observeItems = true;
		int updating;
		bool changed;

		public event Action OnChange;

		public ObservableList()
		{
			items = new List<T>();
		}

		public ObservableList(IEnumerable<T> source, bool observeItems)
		{
			items = new List<T>(source);
			this.observeItems = observeItems;
			items.ForEach(item => Observe(item, true));
		}

		public int Count { get { return items.Count; } }

		/// <summary>
		/// Read-only here, while UIWidgets' ObservableList also sets items through its indexer.
		/// </summary>
		public T this[int index] { get { return items[index]; } }

		public void Add(T item)
		{
			items.Add(item);
			Observe(item, true);
			Changed();
		}

		public void Clear()
		{
			items.ForEach(item => Observe(item, false));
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

		void Observe(T item, bool on)
		{
			var notifying = item as INotifyPropertyChanged;
			if (!observeItems || notifying == null)
				return;
			if (on)
				notifying.PropertyChanged += ItemChanged;
			else
				notifying.PropertyChanged -= ItemChanged;
		}

		void ItemChanged(object sender, PropertyChangedEventArgs e)
		{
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
