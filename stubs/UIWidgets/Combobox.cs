// Stands in for UIWidgets' comboboxes: the selected item shown on the box, its list view dropping down on a click.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UIWidgets
{
	public class ComboboxCustom<TListView, TComponent, TItem> : MonoBehaviour, IPointerClickHandler
		where TListView : ListViewCustom<TComponent, TItem>
		where TComponent : ListViewItem
	{
		public TListView ListView;

		// Without a wired list view, its list is the object named like the list's class beside the box (or made under it).
		protected virtual void Awake()
		{
			if (ListView == null)
			{
				var name = typeof(TListView).Name;
				var holder = transform.parent != null ? transform.parent : transform;
				foreach (var t in holder.gameObject.GetComponentsInChildren<Transform>(true))
					if (t.name == name && ListView == null)
						ListView = t.GetComponent<TListView>();
				if (ListView == null)
					ListView = transform.Find(name).GetComponent<TListView>();
			}
			ListView.OnSelectChanged += OnCustomDeselect;
			ListView.OnUpdate += ShowCurrent;
			OnCustomDeselect(null);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			ListView.gameObject.SetActive(!ListView.gameObject.activeSelf);
		}

		// Closes the list and shows its selected item on the box, as its items and selection are now.
		public void OnCustomDeselect(BaseEventData eventData)
		{
			ListView.gameObject.SetActive(false);
			ListView.UpdateView();
		}

		void OnCustomDeselect()
		{
			OnCustomDeselect(null);
		}

		protected virtual void ShowCurrent()
		{
			var current = transform.Find("Current");
			current.gameObject.SetActive(ListView.SelectedIndex >= 0);
			if (ListView.SelectedIndex >= 0)
				((IViewData<TItem>)current.GetComponent<TComponent>()).SetData(ListView.SelectedItem);
		}
	}

	public class ComboboxIcons : ComboboxCustom<ListViewIcons, ListViewIconsItemComponent, ListViewIconsItemDescription>
	{
	}

	// The string combobox shows its item in its own input field; while Editable, a typed text becomes an item and is selected.
	public class Combobox : ComboboxCustom<ListView, ListViewStringComponent, string>
	{
		bool editable = true;

		public bool Editable
		{
			get { return editable; }
			set
			{
				editable = value;
				GetComponent<InputField>().interactable = value;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			GetComponent<InputField>().onEndEdit.AddListener(AddItem);
		}

		void AddItem(string text)
		{
			if (!editable || text == "")
				return;
			int index = new List<string>(ListView.DataSource).IndexOf(text);
			if (index < 0)
			{
				ListView.DataSource.Add(text);
				index = ListView.DataSource.Count - 1;
			}
			ListView.SelectedIndex = index;
		}

		protected override void ShowCurrent()
		{
			if (ListView.SelectedIndex >= 0)
				GetComponent<InputField>().text = ListView.SelectedItem;
		}
	}
}
