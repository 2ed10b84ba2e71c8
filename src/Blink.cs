/*
 * Blinks the attached Image by toggling its visibility on a repeating timer and plays an optional
 * clip on each toggle. When duration is nonzero, Update stops the timer once that much time has
 * passed and leaves the image hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blink : MonoBehaviour {
	public float interval = 0.5f;
	public float duration;
	float timeStarted;
	bool blinking;
	public float startDelay = 0.2f;
	public AudioClip clip;
	public bool currentState = true;
	public bool defaultState = true;

	void Start () {
		GetComponent<Image>().enabled = defaultState;
	}

	public void reset() {
	}
	
	public void StartBlink () {
		if(GetComponent<Image>() != null){
			InvokeRepeating ("ToggleState", startDelay, interval);
			timeStarted = Time.time;
			blinking = true;
		}
	}

	public void ToggleState() {
		GetComponent<Image>().enabled = !GetComponent<Image>().enabled;
		if(clip){
			AudioSource.PlayClipAtPoint(clip, new Vector3(0,0,0));
		}
	}

	void Update() {
		float elapsed = Time.time - timeStarted;
		// Elapsed time counts from StartBlink, so startDelay is part of duration. With delay 0.2,
		// interval 0.5 and duration 2, toggles fall at 0.2, 0.7, 1.2 and 1.7. A duration of 0
		// never stops here.
		if (blinking && duration != 0 && elapsed >= duration) {
			GetComponent<Image>().enabled = false;
			CancelInvoke();
			blinking = false;
		}
	}
}
