/*
 * Copies a ColorPicker's current color onto an Image, and the other methods push preset colors
 * into the picker.
 */
namespace UIWidgetsSamples
{
	using UIWidgets;
	using UnityEngine;
	using UnityEngine.UI;

	public class TestColorPicker : MonoBehaviour
	{
		[SerializeField]
		public ColorPicker ColorPicker;

		[SerializeField]
		public Image Image;
		
		public void UpdateColor()
		{
			// UpdateColor returns quietly until both references are assigned, so calling it early
			// does not throw.
			if (Image == null)
			{
				return;
			}
			
			if (ColorPicker == null)
			{
				return;
			}
			
			Image.color = ColorPicker.Color;
		}
		
		public void SetColor()
		{
			ColorPicker.Color = Color.cyan;
		}

		public void SetColor2()
		{
			ColorPicker.Color = new Color(106f / 255f, 213f / 255f, 35f / 255f);
		}

		public void SetColor3()
		{
			ColorPicker.Color = new Color(241f / 255f, 220f / 255f, 192f / 255f);
		}

		public void SetColorAlpha()
		{
			// Uses the same RGB as SetColor3 with alpha 128/255, roughly half opaque.
			ColorPicker.Color = new Color(241f / 255f, 220f / 255f, 192f / 255f, 128f / 255f);
		}
	}
}
