// Stands in for UIWidgets' ColorPicker: holds the picked colour, in bytes per channel.
using UnityEngine;

namespace UIWidgets
{
	public class ColorPicker : MonoBehaviour
	{
		public Color32 Color = new Color32(255, 255, 255, 255);
	}
}
