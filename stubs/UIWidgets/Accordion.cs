// Stands in for UIWidgets' Accordion: a click on an item's toggle object opens its content and closes the others.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UIWidgets
{
	[Serializable]
	public class AccordionItem
	{
		public GameObject ToggleObject;
		public GameObject ContentObject;
		public bool Open;
	}

	public class AccordionItemComponent : MonoBehaviour, IPointerClickHandler
	{
		public UnityEvent OnClick = new UnityEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick.Invoke();
		}
	}

	public class Accordion : MonoBehaviour
	{
		public ObservableList<AccordionItem> DataSource = new ObservableList<AccordionItem>();

		void Start()
		{
			foreach (var item in DataSource)
			{
				var it = item;
				it.ToggleObject.GetComponent<AccordionItemComponent>().OnClick.AddListener(() => Toggle(it));
				it.ContentObject.SetActive(it.Open);
			}
		}

		public void Open(AccordionItem item)
		{
			foreach (var other in DataSource)
				Show(other, other == item);
		}

		void Toggle(AccordionItem item)
		{
			if (item.Open)
				Show(item, false);
			else
				Open(item);
		}

		void Show(AccordionItem item, bool open)
		{
			item.Open = open;
			item.ContentObject.SetActive(open);
		}
	}
}
