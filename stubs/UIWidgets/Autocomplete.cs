// Stands in for UIWidgets' autocompletes: text typed in the input field lists the matching values; a picked value fills the field.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
	public abstract class AutocompleteCustom<TValue, TListViewComponent, TListView> : MonoBehaviour
		where TListView : ListViewCustom<TListViewComponent, TValue>
		where TListViewComponent : ListViewItem
	{
		public List<TValue> DataSource = new List<TValue>();
		public bool CaseSensitive;
		public InputField InputField;
		public TListView DisplayListView;
		public TListView TargetListView;
		public UnityEvent<TValue> OnOptionSelectedItem = new UnityEvent<TValue>();

		// The text being completed.
		protected string Input = "";
		bool picking;

		protected virtual void Awake()
		{
			if (InputField == null)
				InputField = GetComponent<InputField>();
			if (DisplayListView == null)
				DisplayListView = transform.Find("DisplayListView").GetComponent<TListView>();
			DisplayListView.gameObject.SetActive(false);
			DisplayListView.OnSelectChanged += Pick;
			InputField.onValueChanged.AddListener(ShowOptions);
		}

		public abstract bool Startswith(TValue value);

		public abstract bool Contains(TValue value);

		protected abstract string GetStringValue(TValue value);

		protected bool Matches(string value, bool start)
		{
			var query = CaseSensitive ? Input : Input.ToLower();
			value = CaseSensitive ? value : value.ToLower();
			return start ? value.StartsWith(query) : value.Contains(query);
		}

		// Lists the values that start with the text, then those that only contain it.
		void ShowOptions(string text)
		{
			if (picking)
				return;
			Input = text;
			DisplayListView.SelectedIndex = -1;
			var options = DisplayListView.DataSource;
			options.BeginUpdate();
			options.Clear();
			if (text != "")
			{
				foreach (var value in DataSource.FindAll(v => Startswith(v)))
					options.Add(value);
				foreach (var value in DataSource.FindAll(v => !Startswith(v) && Contains(v)))
					options.Add(value);
			}
			options.EndUpdate();
			DisplayListView.gameObject.SetActive(options.Count > 0);
		}

		// The picked value goes into the field (and to the end of the target list, if there is one).
		void Pick()
		{
			if (DisplayListView.SelectedIndex < 0)
				return;
			var value = DisplayListView.SelectedItem;
			DisplayListView.gameObject.SetActive(false);
			picking = true;
			InputField.text = GetStringValue(value);
			picking = false;
			if (TargetListView != null)
				TargetListView.DataSource.Add(value);
			OnOptionSelectedItem.Invoke(value);
		}
	}

	public class Autocomplete : AutocompleteCustom<string, ListViewStringComponent, ListView>
	{
		public override bool Startswith(string value)
		{
			return Matches(value, true);
		}

		public override bool Contains(string value)
		{
			return Matches(value, false);
		}

		protected override string GetStringValue(string value)
		{
			return value;
		}
	}

	public class AutocompleteIcons : AutocompleteCustom<ListViewIconsItemDescription, ListViewIconsItemComponent, ListViewIcons>
	{
		public override bool Startswith(ListViewIconsItemDescription value)
		{
			return Matches(value.Name, true);
		}

		public override bool Contains(ListViewIconsItemDescription value)
		{
			return Matches(value.Name, false);
		}

		protected override string GetStringValue(ListViewIconsItemDescription value)
		{
			return value.Name;
		}
	}
}
