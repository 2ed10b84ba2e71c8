// Stands in for UIWidgets' Switch: an on/off control, flipped by a click, that reports each change of state.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UIWidgets
{
	public class Switch : MonoBehaviour, IPointerClickHandler
	{
		bool isOn;
		public UnityEvent<bool> OnValueChanged = new UnityEvent<bool>();

		public bool IsOn
		{
			get { return isOn; }
			set
			{
				if (isOn == value)
					return;
				isOn = value;
				OnValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			IsOn = !IsOn;
		}
	}
}
