/*
 * Runs a roulette panel where the player marks up to four of five chambers, each extra chamber
 * raising the shown win amount and tinting the shoot button, then shoots or skips. Both choices
 * hide the buttons and report to onAction: shoot sends a six-character selection mask, and skip
 * sends all zeros. The outcome arrives through serverShoot, which redraws the chambers from a
 * mask, stores fire or luck in result and starts WaitSounds to animate and close the parent panel.
 * clear re-enables the controls for another round.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using UnityEngine.UI;

public class RussianRoulette : MonoBehaviour {
	/// <summary>
	/// Index 0 starts true and is never changed by clicks or clear, so counts start at 1. Indices 1
	/// to 5 match the Barrel1 to Barrel5 chambers.
	/// </summary>
	private bool[] selections = {true, false, false, false, false, false};
	private GameObject fireGO;
	private GameObject frame1GO;
	private GameObject frame2GO;
	private GameObject frameShoot;
	private GameObject skipButton;
	private GameObject shootButton;
	/// <summary>
	/// hideButtons sets this and only clear resets it. While it is true, chamber clicks are
	/// ignored.
	/// </summary>
	private bool shootingNow = false;
	private Text winText;
	private string result = string.Empty;

	public Action<bool, string> onAction;

	/// <summary>
	/// barrelClicked indexes both arrays by the number of chosen chambers, from 0 for none to 4 for
	/// four.
	/// </summary>
	int[] winAmounts = {100,200,400, 700, 1000};
	string[] shootColors = {"#FFDBDB","#EAACAC","#DD8181", "#DB5F5F", "#EE0000"};

	void Awake () {
		GameObject holder = GameObject.Find ("RussianRoulettePanel/Panel");
		transform.Find ("Barrel/Barrel1/HitArea").GetComponent<Button> ().onClick.AddListener (delegate {
			barrelClicked(1);
		});
		transform.Find ("Barrel/Barrel2/HitArea").GetComponent<Button> ().onClick.AddListener (delegate {
			barrelClicked(2);
		});
		transform.Find ("Barrel/Barrel3/HitArea").GetComponent<Button> ().onClick.AddListener (delegate {
			barrelClicked(3);
		});
		transform.Find ("Barrel/Barrel4/HitArea").GetComponent<Button> ().onClick.AddListener (delegate {
			barrelClicked(4);
		});
		transform.Find ("Barrel/Barrel5/HitArea").GetComponent<Button> ().onClick.AddListener (delegate {
			barrelClicked(5);
		});
		fireGO = Utils.FindInactiveGameObject (holder, "FireImage").gameObject;
		frame1GO = Utils.FindInactiveGameObject (holder, "Frame1").gameObject;
		frame2GO = Utils.FindInactiveGameObject (holder, "Frame2").gameObject;
		frameShoot = Utils.FindInactiveGameObject (holder, "FrameShoot").gameObject;

		shootButton = transform.Find ("ShootButton").gameObject;
		shootButton.GetComponent<Button> ().onClick.AddListener (delegate {
			shoot();
		});
		shootButton.GetComponentInChildren<Text>().text = Texts.inst.get("SHOOT");

		skipButton = transform.Find ("SkipButton").gameObject;
		skipButton.GetComponent<Button> ().onClick.AddListener (delegate {
			skip();
		});
		skipButton.GetComponentInChildren<Text> ().text = Texts.inst.get("NO THANKS");
		winText = Utils.FindInactiveGameObject (holder, "WinAmountText").GetComponent<Text> ();
		Utils.FindInactiveGameObject (holder, "ChooseRiskText").GetComponent<Text> ().text = Texts.inst.get ("CHOOSE RISK");
		transform.Find ("TitleText").GetComponent<Text> ().text = Texts.inst.get ("RUSSIAN ROULETTE");
		clear ();
	}

	public void setResult(string res) {
		result = res;
	}

	void barrelClicked(int chamber){
		if (shootingNow)
			return;
		
		Image iconImage = transform.Find ("Barrel/Barrel" + chamber).GetComponent<Image> ();
		int n = getNumEnabled ();
		// n includes the fixed index 0, so n >= 5 means four chambers are already chosen. A fifth
		// cannot be added, but a chosen one can still be removed.
		if (n >= 5 && !iconImage.enabled)
			return;

		iconImage.enabled = !iconImage.enabled;
		selections [chamber] = iconImage.enabled;
		if (iconImage.enabled)
			SoundUtils.instance.playSound (SoundUtils.SHOT_IN);
		n = getNumEnabled ();
		// Example: with two chambers chosen n = 3, so the text shows winAmounts[2] = 400 and the
		// button takes shootColors[2].
		winText.text = Texts.inst.get("Win Amount") + ": $" + winAmounts[(n-1)];
		Color color;
		ColorUtility.TryParseHtmlString ( shootColors[(n-1)], out color );
		shootButton.GetComponent<Image> ().color = color;
	}

	int getNumEnabled () {
		int n = 0;
		for (int i = 0; i < selections.Length; i++) {
			if (selections [i])
				n++;
		}
		return n;
	}

	string getEnabled () {
		// Character i is '1' when selections[i] is set, so character 0 is '1' while index 0 stays
		// set. For chambers 2 and 4 the mask is "101010".
		StringBuilder mask = new StringBuilder ("000000");
		for (int i = 0; i < selections.Length; i++) {
			mask[i] = selections[i] ? '1' : '0';
		}
		return mask.ToString();
	}

	public void clear() {
		shootingNow = false;
		fireGO.SetActive (false);
		frame2GO.SetActive (false);

		skipButton.SetActive (true);
		shootButton.SetActive (true);

		// The loop starts at 1 so the fixed selections[0] stays true.
		for (int i = 1; i < 6; i++) {
			selections [i] = false;
			transform.Find ("Barrel/Barrel" + i).GetComponent<Image> ().enabled = false;
		}
		winText.text = Texts.inst.get("Win Amount") + ": $" + winAmounts[0];
	}

	public void hideButtons (){
		skipButton.SetActive (false);
		shootButton.SetActive (false);
		shootingNow = true;
	}

	private void shoot() {
		hideButtons ();
		onAction (true, getEnabled());
	}

	public void serverShoot(bool isFire, string numBullets) {
		result = isFire ? "fire" : "luck";
		frame2GO.SetActive (true);
		frame2GO.GetComponent<Blink> ().StartBlink ();
		char[] chars = numBullets.ToCharArray ();
		int bulletsCountNumber = 0;
		// Character 0 is skipped, so the count covers chambers only and indexes winAmounts
		// directly: "011000" gives 2 bullets and 400.
		for (int i = 1; i < chars.Length; i++) {
			transform.Find ("Barrel/Barrel" + i).GetComponent<Image> ().enabled = chars [i] == '1';
			if (chars [i] == '1')
				bulletsCountNumber++;
		}
		int n = bulletsCountNumber;
		winText.text = Texts.inst.get("Win Amount") + ": $" + winAmounts[n];
		StartCoroutine (WaitSounds ());
	}

	private IEnumerator WaitSounds () {
		// After a 3 s pause, hiding both frames and showing frameShoot for 0.1 s gives a single
		// flash before the outcome.
		yield return new WaitForSeconds (3f);
		frame1GO.SetActive (false);
		frame2GO.SetActive (false);
		frameShoot.SetActive (true);
		yield return new WaitForSeconds (.1f);
		frame1GO.SetActive (true);
		frameShoot.SetActive (false);
		// If result is neither fire nor luck, no sound plays and the panel stays open.
		if (result == "fire") {
			SoundUtils.instance.playSound (SoundUtils.SHOOT_FIRE);
			fireGO.SetActive (true);
			yield return new WaitForSeconds (.2f);
			fireGO.SetActive (false);
			yield return new WaitForSeconds (1f);
			transform.parent.gameObject.SetActive (false);
		} else if (result == "luck") {
			SoundUtils.instance.playSound (SoundUtils.SHOOT_LUCK);
			yield return new WaitForSeconds (4f);
			transform.parent.gameObject.SetActive (false);
		}
	}

	private void skip() {
		hideButtons ();
		// Skipping closes the parent panel at once, without the animation that follows a shot.
		onAction (false, "000000");
		transform.parent.gameObject.SetActive (false);
	}
	
	void Update () {
		
	}
}
