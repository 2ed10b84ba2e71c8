/*
 * Turns a Slider into a two-state switch. On release it snaps to the nearer end after a drag, or
 * flips to the opposite end after a tap. It fires minValueMessage or maxValueMessage at release
 * time, before the snapTime animation plays out. The left label and the selected track fade in as
 * the normalized value rises, while the right label fades out. Start can replace either label with
 * a string looked up through Texts, uppercased when uppercaseLabels is set. OnSelect and
 * OnDeselect toggle a FocusImage child, on console platforms only.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Slider))]
public class ImprovedToggle : MonoBehaviour, IPointerUpHandler
{
	public Slider slider;
	public Text leftLabel;
	public Text rightLabel;
	public Image rightIcon;
	public Image leftIcon;
	public Image selectedTrack;
	public float snapTime;
	/// <summary>
	/// An empty key leaves that label's scene text untouched.
	/// </summary>
	public string leftTextTranslate = string.Empty;
	public string rightTextTranslate = string.Empty;

	float targetValue;
	float startingValue;
	float timePressed;

	public UnityEvent minValueMessage;
	public UnityEvent maxValueMessage;

	bool beenDragging;
	bool animating;

	public bool uppercaseLabels = false;
	//----------------------------------  

	void Start()
	{
		animating = false;
		SetAlphaValues();
		if(leftTextTranslate != string.Empty)
		{
			string txt = Texts.inst.get (leftTextTranslate);
			if (uppercaseLabels) {
				txt = txt.ToUpper ();
			}
			leftLabel.text = txt;
		}
		if(rightTextTranslate != string.Empty)
		{
			string txt = Texts.inst.get (rightTextTranslate);
			if (uppercaseLabels) {
				txt = txt.ToUpper ();
			}
			rightLabel.text = txt;
		}
	}

	public void OnValueChanged()
	{
		beenDragging = true;
		SetAlphaValues ();
	}

	public void OnPointerUp(PointerEventData data)
	{
		timePressed = Time.realtimeSinceStartup;
		startingValue = slider.value;

		if (beenDragging)
		{
			// A drag that ends exactly halfway counts as the maximum side.
			if (slider.normalizedValue >= .5f)
			{
				targetValue = slider.maxValue;
				SendMessage(false);
			}
			else
			{
				targetValue = slider.minValue;
				SendMessage(true);
			}
		}
		else
		{
			// A tap anywhere below the maximum, including the middle, goes to the maximum, and
			// only a tap at the maximum goes to the minimum.
			if (slider.value < slider.maxValue)
			{
				targetValue = slider.maxValue;
				SendMessage(false);
			}
			else
			{
				targetValue = slider.minValue;
				SendMessage(true);
			}
		}

		animating = true;
	}
	
	#region INavigation implementation
	
	public void OnSelect(BaseEventData eventData)
	{
		GameObject focusButton = Utils.FindInactiveGameObject(this.gameObject, "FocusImage");
		if(focusButton != null)
		{
			// On any other OS value the FocusImage is never shown or hidden here.
			if(Config.OS == "ps4" || Config.OS == "xbox" || Config.OS == "switch")
			{
				focusButton.SetActive(true);
			}
		}
	}
	
	public void OnDeselect(BaseEventData eventData)
	{
		GameObject focusButton = Utils.FindInactiveGameObject(this.gameObject, "FocusImage");
		if(focusButton != null)
		{
			if(Config.OS == "ps4" || Config.OS == "xbox" || Config.OS == "switch")
			{
				focusButton.SetActive(false);
			}
		}
	}
	
	#endregion
	
	void Update()
	{
		if (animating)
		{
			if (timePressed + snapTime > Time.realtimeSinceStartup)
			{
				slider.value = ImprovedSlider.Lerp(startingValue, targetValue, (Time.realtimeSinceStartup - timePressed) / snapTime);
				SetAlphaValues();
			}
			else
			{
				animating = false;
				// Writes an exact end value, because the last interpolated frame usually stops
				// short of it.
				if (targetValue == slider.maxValue)
				{
					slider.value = slider.maxValue;
				}
				else
				{
					slider.value = slider.minValue;
				}
			}
			beenDragging = false;
		}
	}

	void SetAlphaValues()
	{
		if (leftLabel != null)
		{
			leftLabel.color = ImprovedSlider.ChangeAlpha(leftLabel.color, ImprovedSlider.Lerp(0, 1f, slider.normalizedValue));
		}

		if (rightLabel != null)
		{
			rightLabel.color = ImprovedSlider.ChangeAlpha(rightLabel.color, ImprovedSlider.Lerp(1f, 0, slider.normalizedValue));
		}

		if (selectedTrack)
		{
			selectedTrack.color = ImprovedSlider.ChangeAlpha(selectedTrack.color, ImprovedSlider.Lerp(0, 1f, slider.normalizedValue));
		}
	}

	/// <summary>
	/// leftSide true means the minimum end. Each event is invoked only if its field is not null.
	/// </summary>
	void SendMessage(bool leftSide)
	{
		if (leftSide)
		{
			if (minValueMessage != null)
			{
				minValueMessage.Invoke();
			}
		}
		else
		{
			if (maxValueMessage != null)
			{
				maxValueMessage.Invoke();
			}
		}
	}
}
