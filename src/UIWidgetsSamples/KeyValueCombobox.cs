namespace UIWidgetsSamples
{
	using System.Collections.Generic;
	using UIWidgets;
	using UnityEngine;

	/// <summary>
	/// Combobox.
	/// </summary>
	public class KeyValueCombobox : ComboboxCustom<KeyValueListView, KeyValueListViewItem, KeyValuePair<string, string>>
	{
		
	}
}
