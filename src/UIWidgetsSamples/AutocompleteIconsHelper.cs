namespace UIWidgetsSamples
{
	using UIWidgets;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Autocomplete icons helper.
	/// </summary>
	public class AutocompleteIconsHelper : MonoBehaviour
	{
		/// <summary>
		/// Gets or sets the autocomplete component.
		/// </summary>
		/// <value>The autocomplete.</value>
		[SerializeField]
		public AutocompleteIcons Autocomplete;

		/// <summary>
		/// Gets or sets the input.
		/// </summary>
		/// <value>The input.</value>
		[SerializeField]
		public InputField Input;

		/// <summary>
		/// Serialized backing field, so the item can be assigned in the inspector.
		/// </summary>
		[SerializeField]
		ListViewIconsItemDescription item;

		/// <summary>
		/// Gets or sets the item.
		/// </summary>
		/// <value>The item.</value>
		public ListViewIconsItemDescription Item
		{
			get
			{
				return item;
			}

			set
			{
				Input.text = value.Name;
				item = value;
			}
		}

		/// <summary>Start this instance.</summary>
		protected virtual void Start()
		{
			// Editing the text by hand drops the chosen item; picking an option sets it again.
			Input.onEndEdit.AddListener(ResetItem);
			Autocomplete.OnOptionSelectedItem.AddListener(SetItem);
		}

		/// <summary>
		/// Handle the object destroy.
		/// </summary>
		protected virtual void OnDestroy()
		{
			// Mirrors Start so the input and autocomplete stop calling into a destroyed helper.
			Input.onEndEdit.RemoveListener(ResetItem);
			Autocomplete.OnOptionSelectedItem.RemoveListener(SetItem);
		}

		/// <summary>
		/// Reset the item.
		/// </summary>
		/// <param name="str">String.</param>
		protected virtual void ResetItem(string str)
		{
			item = null;
		}

		/// <summary>
		/// Set the item.
		/// </summary>
		/// <param name="it">Item.</param>
		protected virtual void SetItem(ListViewIconsItemDescription it)
		{
			// The target list must hold the picked entry at index 0 when this runs, because the
			// list is emptied right after.
			item = Autocomplete.TargetListView.DataSource[0];
			Autocomplete.TargetListView.DataSource.Clear();
		}
	}
}
