namespace UIWidgetsSamples
{
	using UIWidgets;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Combobox disable default input.
	/// </summary>
	[RequireComponent(typeof(Combobox))]
	public class ComboboxDisableDefaultInput : MonoBehaviour
	{
		/// <summary>Start this instance.</summary>
		protected virtual void Start()
		{
			// Order kept: Editable is cleared first, and only then is the InputField made
			// interactable again.
			GetComponent<Combobox>().Editable = false;
			GetComponent<InputField>().interactable = true;
		}
	}
}
