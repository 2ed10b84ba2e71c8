// Stands in for UIWidgets' TabsIcons: one button per tab; a click shows that tab's object and hides the others.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
	[Serializable]
	public class TabIcons
	{
		public string Name;
		public GameObject TabObject;
	}

	public class TabsIcons : MonoBehaviour
	{
		public TabIcons[] TabObjects = new TabIcons[0];

		void Start()
		{
			for (int i = 0; i < TabObjects.Length; i++)
			{
				var button = transform.Find("TabButton" + i);
				button.GetComponent<Text>().text = TabObjects[i].Name;
				int index = i;
				button.GetComponent<Button>().onClick.AddListener(() => SelectTab(index));
			}
			if (TabObjects.Length > 0)
				SelectTab(0);
		}

		void SelectTab(int index)
		{
			for (int i = 0; i < TabObjects.Length; i++)
				TabObjects[i].TabObject.SetActive(i == index);
		}
	}
}
