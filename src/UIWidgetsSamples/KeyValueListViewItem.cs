namespace UIWidgetsSamples
{
	using System.Collections.Generic;
	using UIWidgets;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Key-value ListView item.
	/// </summary>
	public class KeyValueListViewItem : ListViewItem, IViewData<KeyValuePair<string, string>>
	{
		/// <summary>
		/// The Text component.
		/// </summary>
		[SerializeField]
		public Text Text;
		
		/// <summary>
		/// Gets the foreground graphics at this moment.
		/// </summary>
		public override Graphic[] GraphicsForeground { get { return new Graphic[] { Text, }; } }
		
		/// <summary>
		/// Sets the data.
		/// </summary>
		/// <param name="item">Item.</param>
		public void SetData(KeyValuePair<string, string> item)
		{
			// Only the value is displayed; the key stays in the data but is not shown.
			Text.text = item.Value;
		}
	}
}
