/*
 * Fills the KeyValueListView on the same object with six fixed code and name pairs when the scene
 * starts.
 */
namespace UIWidgetsSamples
{
	using System.Collections.Generic;
	using UIWidgets;
	using UnityEngine;

	/// <summary>
	/// Static ListView DataSource demo.
	/// </summary>
	[RequireComponent(typeof(KeyValueListView))]
	public class KeyValueListViewDataSource : MonoBehaviour
	{
		/// <summary>Start this instance.</summary>
		protected virtual void Start()
		{
			var dataSource = GetComponent<KeyValueListView>().DataSource;
			// BeginUpdate and EndUpdate wrap the adds so the six items go into the list as one
			// grouped update instead of six separate changes.
			dataSource.BeginUpdate();
			dataSource.Add(new KeyValuePair<string,string>("AT", "Austria"));
			dataSource.Add(new KeyValuePair<string,string>("CN", "China"));
			dataSource.Add(new KeyValuePair<string,string>("KR", "Korea"));
			dataSource.Add(new KeyValuePair<string,string>("JP", "Japan"));
			dataSource.Add(new KeyValuePair<string,string>("DE", "Germany"));
			dataSource.Add(new KeyValuePair<string,string>("FI", "Finland"));
			dataSource.EndUpdate();
		}
	}
}
