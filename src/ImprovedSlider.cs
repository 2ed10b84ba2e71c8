/*
 * Adds snap-on-release to a Slider and mirrors its value into an optional text label and icon
 * alpha. OnValueChanged marks that the slider was dragged. OnPointerUp chooses a target: after a
 * drag, the nearest multiple of snappingPercentage in normalized space. On a plain tap it jumps to
 * the maximum, or to the minimum if already at the maximum. Update then animates from the release
 * value to that target over snapTime real-time seconds, unaffected by time scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;

[RequireComponent(typeof(Slider))]
public class ImprovedSlider : MonoBehaviour, IPointerUpHandler
{
	public Slider slider;
	public Text currentValueLabel;
	public string currentValuePrefix;
	public string currentValueSuffix;
	public Image fadingIcon;

	public float snappingPercentage;
	public float snapTime;

	float targetValue;
	float startingValue;
	float timePressed;
	bool beenDragging;
	bool animating;

	//----------------------------------

	void Start()
	{
		animating = false;
		SetAlphaValues();
	}

	public void OnValueChanged()
	{
		beenDragging = true;
		SetAlphaValues();
	}

	public void OnPointerUp(PointerEventData data)
	{
		timePressed = Time.realtimeSinceStartup;
		startingValue = slider.value;

		if (beenDragging)
		{
			// Example: normalized 0.37 with snappingPercentage 0.25 gives a remainder of 0.12,
			// which is below 0.125, so it rounds down to 0.25. A range of 0 to 100 then maps this
			// to 25.
			targetValue = slider.normalizedValue % snappingPercentage;

			if (targetValue < snappingPercentage / 2)
			{
				targetValue = slider.normalizedValue - targetValue;
			}
			else
			{
				targetValue = slider.normalizedValue + (snappingPercentage - targetValue);
			}
			targetValue = slider.minValue + targetValue * (slider.maxValue - slider.minValue);
		}
		else
		{
			if (slider.value < slider.maxValue)
			{
				targetValue = slider.maxValue;
			}
			else
			{
				targetValue = slider.minValue;
			}
		}

		animating = true;
	}

	void Update()
	{
		if (animating)
		{
			if (timePressed + snapTime > Time.realtimeSinceStartup)
			{
				// The fraction grows from 0 toward 1 as the snapTime window elapses.
				slider.value = Lerp(startingValue, targetValue, (Time.realtimeSinceStartup - timePressed) / snapTime);
				SetAlphaValues();
			}
			else
			{
				animating = false;
				// Sets the exact target on the frame the time runs out, since the interpolated
				// frames rarely land on it.
				slider.value = targetValue;
			}

			// Cleared on each animating frame, so the next release counts as a tap unless a value
			// change sets it again.
			beenDragging = false;
		}
	}

	void SetAlphaValues()
	{
		if (currentValueLabel != null)
		{
			builder.Remove(0, builder.Length);
			builder.Append(currentValuePrefix);
			// The label shows the value rounded to a whole number, between the prefix and suffix.
			builder.Append(Mathf.RoundToInt(slider.value));
			builder.Append(currentValueSuffix);

			currentValueLabel.text = builder.ToString();
		}

		if (fadingIcon != null)
		{
			fadingIcon.color = ChangeAlpha(fadingIcon.color, Lerp(0, 1f, slider.normalizedValue));
		}
	}

	public static Color ChangeAlpha(Color input, float alpha)
	{
		input.a = alpha;
		return input;
	}

	public static float Lerp(float min, float max, float percentageBetween)
	{
		// Equivalent to min + (max - min) * t and not clamped. Lerp(1, 0, 0.25) gives 1 + 1 * 0.25
		// * -1 = 0.75.
		var direction = (min - max) > 0 ? -1 : 1;
		return min + Mathf.Abs(min - max) * percentageBetween * direction;
	}

	/// <summary>
	/// One static builder is shared by every instance and emptied before each use.
	/// </summary>
	static StringBuilder builder = new StringBuilder();
}
