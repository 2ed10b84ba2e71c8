// Stands in for UIWidgets' list views: one row object per data item; a click on a row selects its item.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIWidgets
{
	public interface IViewData<T>
	{
		void SetData(T item);
	}

	public class ListViewItem : MonoBehaviour, IPointerClickHandler
	{
		internal Action OnClick;

		public virtual Graphic[] GraphicsForeground { get { return new Graphic[0]; } }

		public void OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
				OnClick();
		}
	}

	public class ListViewCustom<TComponent, TItem> : MonoBehaviour where TComponent : ListViewItem
	{
		public TComponent DefaultItem;
		ObservableList<TItem> dataSource;
		int selectedIndex = -1;
		readonly List<TComponent> rows = new List<TComponent>();

		public event Action OnSelectChanged;
		internal event Action OnUpdate;

		public ObservableList<TItem> DataSource
		{
			get
			{
				if (dataSource == null)
					DataSource = new ObservableList<TItem>();
				return dataSource;
			}
			set
			{
				if (dataSource != null)
					dataSource.OnChange -= UpdateView;
				dataSource = value;
				dataSource.OnChange += UpdateView;
				UpdateView();
			}
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				value = value < DataSource.Count ? value : -1;
				if (value == selectedIndex)
					return;
				selectedIndex = value;
				UpdateView();
				if (OnSelectChanged != null)
					OnSelectChanged();
			}
		}

		public TItem SelectedItem { get { return selectedIndex >= 0 ? DataSource[selectedIndex] : default(TItem); } }

		// Shows every item in its row (copies of DefaultItem made as needed, spare ones hidden) and marks the selected row.
		public void UpdateView()
		{
			if (selectedIndex >= DataSource.Count)
				selectedIndex = -1;
			if (DefaultItem == null && DataSource.Count > 0)
			{
				DefaultItem = transform.Find("DefaultItem").GetComponent<TComponent>();
				DefaultItem.gameObject.SetActive(false);
			}
			for (int i = rows.Count; i < DataSource.Count; i++)
			{
				var row = Instantiate(DefaultItem, transform);
				row.name = "Item" + i;
				int index = i;
				row.OnClick = () => SelectedIndex = index;
				rows.Add(row);
			}
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].gameObject.SetActive(i < DataSource.Count);
				if (i >= DataSource.Count)
					continue;
				((IViewData<TItem>)rows[i]).SetData(DataSource[i]);
				foreach (var graphic in rows[i].GraphicsForeground)
					graphic.color = i == selectedIndex ? Color.white : Color.black;
			}
			if (OnUpdate != null)
				OnUpdate();
		}
	}

	public class ListViewStringComponent : ListViewItem, IViewData<string>
	{
		public void SetData(string item)
		{
			GetComponent<Text>().text = item;
		}
	}

	public class ListView : ListViewCustom<ListViewStringComponent, string>
	{
	}

	[Serializable]
	public class ListViewIconsItemDescription : INotifyPropertyChanged
	{
		string name;
		public int Value;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Name"));
			}
		}
	}

	public class ListViewIconsItemComponent : ListViewItem, IViewData<ListViewIconsItemDescription>
	{
		public void SetData(ListViewIconsItemDescription item)
		{
			GetComponent<Text>().text = item.Name;
		}
	}

	public class ListViewIcons : ListViewCustom<ListViewIconsItemComponent, ListViewIconsItemDescription>
	{
	}
}
