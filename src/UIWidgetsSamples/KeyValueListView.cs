namespace UIWidgetsSamples
{
	using System.Collections.Generic;
	using UIWidgets;
	using UnityEngine;

	/// <summary>
	/// Key-value ListView.
	/// </summary>
	public class KeyValueListView : ListViewCustom<KeyValueListViewItem, KeyValuePair<string, string>>
	{
		
	}
}
