/*
 * Wheel-of-fortune dial. Holding the spin button measures a percentage that is sent through
 * spinRequest. The caller then passes the outcome to spin, which tweens the wheel to the chosen
 * sector over finalTime seconds. Each tween step in setRotation deflects the pointer arrow and
 * plays a tick. When the tween finishes, a center or edge win image blinks, and three seconds
 * later the wheel's container is hidden. reset readies the wheel for the next spin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class WheelOfFortuneRotor : MonoBehaviour {
	public Button spinButton;
	/// <summary>
	/// Receives the hold percentage, which is at least 1. It must be assigned before the button is
	/// released.
	/// </summary>
	public Action<int> spinRequest;

	float timePressed;
	bool pressed;

	int numWholeSpins = 2;
	GameObject arrow;
	float degree;
	/// <summary>
	/// Length of the spin tween, in seconds.
	/// </summary>
	float finalTime = 8.0f;
	float startedTime;
	bool isEdge;
	GameObject centerWinGO;
	GameObject edgeWinGO;

	// Use this for initialization
	void Start () {

		// Pressing starts the hold timer, and the click that ends the press stops it.
		Utils.addEventListener (spinButton, onSpinPress, EventTriggerType.PointerDown);
		Utils.addEventListener (spinButton, onSpinRelease, EventTriggerType.PointerClick);
		arrow = GameObject.Find ("WheelOfFortune/ArrowImage");
		centerWinGO = Utils.FindInactiveGameObject(GameObject.Find("WheelOfFortune"),"CenterWinImage");
		edgeWinGO = Utils.FindInactiveGameObject(GameObject.Find("WheelOfFortune"),"EdgeWinImage");
		if (centerWinGO != null)
			centerWinGO.SetActive (false);
		if (edgeWinGO != null)
			edgeWinGO.SetActive (false);

		spinButton.GetComponentInChildren<Text> ().text = Texts.inst.get ("SPIN");
	}


	void onSpinPress(Button b){
		pressed = true;
		timePressed = Time.time;
		spinButton.GetComponent<AudioSource> ().Play();
	}

	/// <summary>
	/// Measures time from timePressed, which Update moves forward each time the hold sound
	/// restarts. The measured hold is therefore only the time since the latest restart.
	/// </summary>
	void onSpinRelease(Button b){
		pressed = false;
		float time = Time.time - timePressed;
		spinButton.GetComponent<AudioSource> ().Stop();
		float maxTime = 3.43f;
		
		// A 1 second hold gives 1/3.43*100 = 29.15, which rounds down to 29. A 0.01 second hold
		// gives 0, which the next line raises to 1.
		int holdPercent = (int) Mathf.Floor ((time / maxTime) * 100);
		holdPercent = Mathf.Max( 1,holdPercent);
		// The button is hidden after release, so one press sends one request.
		spinButton.gameObject.SetActive (false);
		spinRequest (holdPercent);
	}

	/// <summary>
	/// Shows the spin button only to the player who spins. It also gives the wheel a random
	/// starting angle and plays the wheel's sound.
	/// </summary>
	public void reset(bool isMe){
		spinButton.gameObject.SetActive (isMe);
		if (centerWinGO!=null)
			centerWinGO.SetActive (false);
		if (edgeWinGO!=null)
			edgeWinGO.SetActive (false);


		RectTransform rt = GetComponent<RectTransform>();
		rt.eulerAngles = new Vector3 (0, 0, Utils.randRange(0,360));
		GetComponent<AudioSource> ().Play();
	}

	public void spin(int perc, int resultIndex){
		startedTime = Time.time;
		if (centerWinGO!=null)
			centerWinGO.SetActive (false);
		if (edgeWinGO!=null)
			edgeWinGO.SetActive (false);

		fastSpinPlayed = false;
		RectTransform rt = GetComponent<RectTransform> ();
		// The tween starts from 0, so the wheel snaps to 0 first.
		rt.eulerAngles = new Vector3 (0, 0, 0);
		// The wheel has 16 sectors of 22.5°. Mirroring the index makes the final angle land on
		// resultIndex*22.5 modulo 360. For example, index 3 becomes 13, and -720 - 13*22.5 =
		// -1012.5, which equals 67.5 = 3*22.5 modulo 360. Index 0 stays at 0.
		resultIndex = (resultIndex == 0) ? 0 : (16 - resultIndex);
		
		// Percent picks the number of full turns: 10 gives 2, 30 gives 3, 60 gives 4, and 75 or
		// more gives 5.
		if (perc < 25) {
			numWholeSpins = 2;
		} else if (perc < 50) {
			numWholeSpins = 3;
		} else if (perc < 75) {
			numWholeSpins = 4;
		} else {
			numWholeSpins = 5;
		}
		

		float edgeAngle = 22.5f;
		degree = -360 * numWholeSpins - resultIndex * edgeAngle;
		// In half of the spins, the stop is moved 18° further. For example, 2 turns at index 0 end
		// at -738 instead of -720. OnRitateComplete then shows the edge image instead of the
		// center one.
		isEdge = Utils.randRange (0, 1) == 1;
		if (isEdge)
			degree += -18f;
		// easeOutCubic slows the wheel toward its stop. setRotation runs on every step, and
		// OnRitateComplete is called by name at the end.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0.0f, "to", degree, "oncomplete", "OnRitateComplete", "delay",0f, "time", finalTime, "easetype", "easeOutCubic", "onupdate", "setRotation"));
	}

	public void setRotation(float newValue){
		RectTransform rt = GetComponent<RectTransform>();
		rt.eulerAngles = new Vector3 (0, 0, newValue);

		float edgeAngle = 22.5f;
		double offsetAngle = 0.5;

		// With negative angles, C# % keeps the sign, so modVal stays in (-22.5, 0] within each
		// sector.
		float modVal = newValue % edgeAngle;
		float shareVal = newValue / edgeAngle;

		double modValOffset = Mathf.Floor (shareVal) * offsetAngle;

		float modValWithOffset = (float) (modVal - modValOffset);

		float lowerPointerRange = -7;
		float upperPointerRange = -21;
		int arrowDist = 37;
		float arrowRot = 0;
		// Past -7.2 into a sector, the arrow deflects in proportion to depth. For example, a
		// modVal of -14 gives 7/14 = 50%, and 50*37/100 = 18.5°. A modVal of -21 gives the full
		// 37°.
		if (modVal < (lowerPointerRange - 0.2)) {
			float posOffset = upperPointerRange + Mathf.Abs (lowerPointerRange);
			float posDiff = modVal + Mathf.Abs (lowerPointerRange);

			float percentRot = Mathf.Floor(((Mathf.Abs(posDiff) / Mathf.Abs(posOffset)) * 100));
			arrowRot = percentRot * arrowDist / 100;

			partTracked = false;
		} 
		else {
			// The tick plays once each time the angle moves back into the first part of a sector,
			// because partTracked latches until the deflecting part resets it.
			if (!partTracked) {
				partTracked = true;
				SoundUtils.instance.playSound (SoundUtils.TRAC_WHEEL, 0, -1);
			}
		}
		RectTransform rtArrow = arrow.GetComponent<RectTransform>();
		rtArrow.eulerAngles = new Vector3 (0, 0, arrowRot);

		float timeSpent = Time.time - startedTime;

	}

	bool partTracked;
	bool fastSpinPlayed;
	/// <summary>
	/// Shows and blinks the image that matches isEdge, plays the result sound, and starts the
	/// delayed close.
	/// </summary>
	public void OnRitateComplete(){
		centerWinGO.SetActive (false);
		edgeWinGO.SetActive (false);
		if (isEdge) {
			if (edgeWinGO != null) {
				edgeWinGO.SetActive (true);
				edgeWinGO.GetComponent<Blink> ().StartBlink ();
			}
		} else {
			if (centerWinGO != null) {
				centerWinGO.SetActive (true);
				centerWinGO.GetComponent<Blink> ().StartBlink ();
			}
		}
		StartCoroutine (finalize());
		SoundUtils.instance.playSound (SoundUtils.WHEEL_RESULT, 0, -1);
	}

	IEnumerator finalize(){
		yield return new WaitForSeconds (3.0f);
		// Hides the object two levels up, the wheel's container, three seconds after the result
		// appears.
		gameObject.transform.parent.parent.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		// While the button is held, the hold sound is restarted whenever it ends, and each restart
		// moves timePressed to now.
		if (!spinButton.GetComponent<AudioSource> ().isPlaying && pressed) {
			spinButton.GetComponent<AudioSource> ().Play();

			timePressed = Time.time;
		}
	}
}
