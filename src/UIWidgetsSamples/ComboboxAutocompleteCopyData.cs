namespace UIWidgetsSamples
{
	using UIWidgets;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Combobox data copier from autocomplete.
	/// </summary>
	[RequireComponent(typeof(Autocomplete))]
	[RequireComponent(typeof(Combobox))]
	public class ComboboxAutocompleteCopyData : MonoBehaviour
	{
		/// <summary>
		/// Raises the Update event.
		/// </summary>
		protected virtual void Update()
		{
			// Runs on the first Update only, since the component then destroys itself, so the data
			// is copied exactly once.
			GetComponent<Combobox>().ListView.DataSource = GetComponent<Autocomplete>().DataSource.ToObservableList(true);
			Object.Destroy(this);
		}
	}
}
