/*
 * Runs the single-player setup screen. Start calls setupUI to find and wire every control, then
 * restores the last choices from PlayerPrefs and refreshes the slider labels. The player-count
 * buttons, the money and robot sliders, six on/off sliders and two combo boxes hold the settings,
 * and changing the money rewrites the capital combo labels. The pawn, board and dice buttons open
 * menus that setupUI builds and hides, and on desktop they need VIP. Start packs every setting
 * into a string dictionary for the game scene and saves the same choices back, while Resume passes
 * the stored game string instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UIWidgets;
using Oblalin.Client;

public class SoloScene : OblalinMonoBehaviour {

	Button plrs2Btn;
	Button plrs3Btn;
	Button plrs4Btn;
	Button plrs5Btn;
	Button plrs6Btn;
	Button backBtn;
	Button pawnBtn;
	Button boardBtn;
	Button diceBtn;
	Button startBtn;
	Button resumeBtn;
	Button removeADSButton;

	Slider moneySlider;
	Slider robotsSlider;
	/// <summary>
	/// Holds the chosen player count. Start overwrites it through select, and onStartClick reads it
	/// both as numPlayers and to create one robot entry for each seat but the human's.
	/// </summary>
	int selectedNumPlayers = 3;
	/// <summary>
	/// The whole-second time at which OblalinUpdate next calls UpdateEverySecond; it starts at 1,
	/// so the first call comes once Time.time reaches one second.
	/// </summary>
	int nextUpdate = 1;

	// Player Name
	InputField nameInput;

	/// <summary>
	/// These sliders work as on/off switches: onStartClick treats only a value of exactly 1 as on,
	/// so any other value is sent as "false" and saved as 0.
	/// </summary>
	Slider rentToggle;
	Slider preboughtToggle;
	Slider fastToggle;
	Slider speedDiceToggle;
	Slider auctionToggle;
	Slider strategyCardsToggle;

	ListViewIcons capitalCombo;
	ListViewIcons rentalCombo;

	Text title;

	GameObject pawnsMenu;
	GameObject boardsMenu;
	GameObject dicesMenu;
	GameObject soloCanvas;

	// Use this for initialization
	void Start () {
		// setupUI must run first, because select and the preference restores below use the fields
		// it assigns.
		setupUI();

		// A stored count outside 2 to 6 would make select find no button named for it.
		select(PlayerPrefs.GetInt("soloNumPlayers", 3));
		moneySlider.value = PlayerPrefs.GetInt ("soloMoney", 2000);
		robotsSlider.value = PlayerPrefs.GetInt ("soloRobotSetting", 1);

		try
		{
			// These calls refresh the value labels even when the restored value equals the
			// slider's current one. An index error from an out-of-range robot setting is caught
			// here and logged, so Start continues and the name and toggles are still restored.
			MoneySliderChange (moneySlider.value);
			RobotsSliderChange (robotsSlider.value);
		}
		catch (Exception exc)
		{
			Utils.trace ("[ERROR] Slider Exception " + exc.Message);
		}

		// This overrides the localized default name that setupUI wrote into the field.
		nameInput.text = PlayerPrefs.GetString ("soloPlayerName", Texts.inst.get ("Player"));
		rentToggle.value = PlayerPrefs.GetInt ("soloRentInJail", 0);
		preboughtToggle.value = PlayerPrefs.GetInt ("soloPreboughtLands", 0);
		fastToggle.value = PlayerPrefs.GetInt ("soloFastMode", 0);
		speedDiceToggle.value = PlayerPrefs.GetInt ("soloSpeedDice", 0);
		strategyCardsToggle.value = PlayerPrefs.GetInt ("soloStrategyCards", 0);
		auctionToggle.value = PlayerPrefs.GetInt ("soloAuctionMode", 0);
	}

	void setupUI()
	{
		// GameObject.Find only returns active objects, so hidden children are reached through
		// Utils.FindInactiveGameObject starting from this canvas.
		soloCanvas = GameObject.Find ("Solo Canvas");

		Utils.FindInactiveGameObject (soloCanvas, "PopupManager").SetActive (true);


		backBtn = GameObject.Find("BackButton").GetComponent<Button>();
		plrs2Btn = GameObject.Find ("2Players").GetComponent<Button>();
		plrs3Btn = GameObject.Find ("3Players").GetComponent<Button>();
		plrs4Btn = GameObject.Find ("4Players").GetComponent<Button>();
		plrs5Btn = GameObject.Find ("5Players").GetComponent<Button>();
		plrs6Btn = GameObject.Find ("6Players").GetComponent<Button>();
		pawnBtn = GameObject.Find ("PawnButton").GetComponent<Button>();
		boardBtn = GameObject.Find ("BoardButton").GetComponent<Button>();
		diceBtn = GameObject.Find ("DiceButton").GetComponent<Button>();
		startBtn = GameObject.Find("StartButton").GetComponent<Button>();
		resumeBtn = GameObject.Find ("ResumeButton").GetComponent<Button>();
		moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
		robotsSlider = GameObject.Find ("RobotsSlider").GetComponent<Slider>();
		nameInput = GameObject.Find ("NameInputField").GetComponent<InputField>();
		nameInput.text = Texts.inst.get ("Player");

		backBtn.onClick.AddListener (() => {
			onBackClick ();
		});

		removeADSButton = GameObject.Find ("RemoveADSButton").GetComponent<Button>();
		removeADSButton.onClick.AddListener (() => {
			onRemoveADSClick ();
		});
		// Each button label holds a lookup key in the scene, and its current text is replaced with
		// the localized string for that key.
		removeADSButton.GetComponentInChildren<Text> ().text = Texts.inst.get (removeADSButton.GetComponentInChildren<Text> ().text);
		updateNoADSButton ();

		addButtonEvent (plrs2Btn, 2);
		addButtonEvent (plrs3Btn, 3);
		addButtonEvent (plrs4Btn, 4);
		addButtonEvent (plrs5Btn, 5);
		addButtonEvent (plrs6Btn, 6);

		Text playersText = GameObject.Find ("PlayersText").GetComponent<Text>();
		Text titleText = GameObject.Find ("TitleText").GetComponent<Text>();
		Text nameText = GameObject.Find ("NameText").GetComponent<Text>();

		title = GameObject.Find ("TitleText").GetComponent<Text>();
		title.text = Texts.inst.get("New game").ToUpper();
		playersText.text = Texts.inst.get ("Players").ToUpper ();
		titleText.text = Texts.inst.get (titleText.text);
		nameText.text = Texts.inst.get("Player").ToUpper();

		startBtn.GetComponentInChildren<Text>().text = Texts.inst.get (startBtn.GetComponentInChildren<Text>().text);
		resumeBtn.GetComponentInChildren<Text>().text = Texts.inst.get (resumeBtn.GetComponentInChildren<Text>().text);

		startBtn.onClick.AddListener(() => {
			onStartClick();
		});

		resumeBtn.onClick.AddListener(delegate {
			onResumeClick();
		});

		pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get (pawnBtn.GetComponentInChildren<Text>().text);
		pawnBtn.onClick.AddListener(delegate{
			onPawnClick();
		});

		boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get (boardBtn.GetComponentInChildren<Text>().text);
		boardBtn.onClick.AddListener (() => {
			onBoardClick();
		});

		diceBtn.GetComponentInChildren<Text>().text = Texts.inst.get (diceBtn.GetComponentInChildren<Text>().text);
		diceBtn.onClick.AddListener (() => {
			onDiceClick();
		});

		rentToggle = GameObject.Find ("RentImprovedToggle").GetComponent<Slider>();
		preboughtToggle = GameObject.Find ("PreboughtImprovedToggle").GetComponent<Slider>();

		fastToggle = GameObject.Find ("FastToggle").GetComponent<Slider>();
		speedDiceToggle = GameObject.Find ("SpeedDiceToggle").GetComponent<Slider>();
		auctionToggle = GameObject.Find ("AuctionModeToggle").GetComponent<Slider>();
		strategyCardsToggle = GameObject.Find ("StrategyCardsToggle").GetComponent<Slider>();

		// The two combo boxes hold their ListViewIcons under an inactive child, so it is found
		// starting from each combo's background object.
		capitalCombo = Utils.FindInactiveGameObject(GameObject.Find ("CapitalsComboBox/ComboboxIconsBackground"),
			"ListViewIcons").GetComponent<ListViewIcons>();
		rentalCombo = Utils.FindInactiveGameObject(GameObject.Find ("WinRentalsComboBox/ComboboxIconsBackground"),
			"ListViewIcons").GetComponent<ListViewIcons>();

		// Index 0 of each slider's Text children is the caption, and index 1 is the value label
		// written by MoneySliderChange and RobotsSliderChange.
		moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");
		robotsSlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Robots");

		populateRentalsComboBox();


		GameObject pawnsImagePanel = Utils.FindInactiveGameObject(soloCanvas, "PawnsImagePanel");
		// The panel is emptied and a fresh menu prefab is parented into it with worldPositionStays
		// set to false, so the menu keeps its prefab layout. The menu is then hidden until
		// onPawnClick shows it.
		pawnsImagePanel.SetActive(true);
		foreach (Transform child in pawnsImagePanel.transform) {
			GameObject.Destroy(child.gameObject);
		}
		pawnsMenu = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/PawnsMenu"));

		pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
		pawnsMenu.transform.SetParent(pawnsImagePanel.transform, false);
		pawnsMenu.SetActive(false);

		GameObject boardImagePanel = Utils.FindInactiveGameObject(soloCanvas, "BoardsImagePanel");
		// The board panel follows the same pattern as the pawn panel, and onBoardClick shows the
		// menu and calls its show().
		boardImagePanel.SetActive(true);
		foreach (Transform child in boardImagePanel.transform) {
			GameObject.Destroy(child.gameObject);
		}
		boardsMenu = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/BoardMenu"));
		boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser =Config.ENABLE_IAP;
		boardsMenu.transform.SetParent(boardImagePanel.transform, false);
		boardsMenu.SetActive(false);

		// The dice menu already exists inside its panel, so the whole panel is hidden and later
		// shown as one unit.
		dicesMenu = Utils.FindInactiveGameObject(soloCanvas, "DicesImagePanel");
		dicesMenu.transform.Find ("DicesMenu").GetComponent<DicesMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
		dicesMenu.SetActive(false);

		// Resume is only enabled when the saved game string is longer than three characters.
		resumeBtn.interactable = PlayerPrefs.GetString("savedGame1", string.Empty).Length > 3;
	}

	/// <summary>
	/// Rounds num to the nearest multiple of places, e.g. round(2049, 100) is 2000 and
	/// round(2099, 100) is 2100.
	/// </summary>
	float round(int num, int places) {
		// The float division keeps the fraction for Mathf.Round, which sends exact halves to the
		// even neighbour: round(2050, 100) gives 20.5, which becomes 20 and then 2000, while
		// round(2150, 100) gives 2200.
		float quotient = (float)num / places;
		float rounded = Mathf.Round (quotient);
		return rounded * places;
	}

	void onPawnClick() {
		// On desktop, a player without VIP gets a localized popup and the menu stays hidden. On
		// other values of Config.OS the check is skipped.
		if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup (Texts.inst.get ("You are not VIP. Please activate VIP to use this function"));
			return;
		}
		pawnsMenu.SetActive(true);
	}

	void onBoardClick() {
		if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup (Texts.inst.get ("You are not VIP. Please activate VIP to use this function"));
			return;
		}
		boardsMenu.SetActive(true);
		boardsMenu.GetComponent<BoardsMenuMono> ().show ();
	}

	void onDiceClick() {
		if (Config.OS == "desktop" && !ModelLocator.getInstance().selfPlayerInfo.vip)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup (Texts.inst.get ("You are not VIP. Please activate VIP to use this function"));
			return;
		}
		dicesMenu.SetActive(true);
	}

	public void MoneySliderChange(float newValue)
	{
		// The label shows the rounded amount, so a slider at 2049 reads "$ 2000". Each change also
		// rebuilds the capital combo labels from the new value.
		Text moneySliderText = moneySlider.GetComponentsInChildren<Text>()[1];
		moneySliderText.text = "$ " + round((int)newValue, 100);

		populateCapitalsComboBox();
	}

	void populateRentalsComboBox()
	{
		GameObject rentalsComboBoxBackground = GameObject.Find ("WinRentalsComboBox/ComboboxIconsBackground");
		GameObject comboboxIcons = Utils.FindInactiveGameObject(rentalsComboBoxBackground, "ListViewIcons");

		ListViewIcons listViewIcons = comboboxIcons.GetComponent<ListViewIcons>();
		ObservableList<ListViewIconsItemDescription> dataSource = listViewIcons.DataSource;

		// Only the first rental entry is a text label to localize; the other entries keep their
		// scene-defined names.
		ListViewIconsItemDescription item = dataSource[0];

		item.Name = Texts.inst.get (item.Name).ToUpper ();
	}

	ListViewIcons populateCapitalsComboBox()
	{
		GameObject capitalComboBoxBackground = GameObject.Find ("CapitalsComboBox/ComboboxIconsBackground");
		GameObject comboboxIcons = Utils.FindInactiveGameObject(capitalComboBoxBackground, "ListViewIcons");

		ListViewIcons listViewIcons = comboboxIcons.GetComponent<ListViewIcons>();
		ObservableList<ListViewIconsItemDescription> dataSource = listViewIcons.DataSource;

		// Entry 0 is a localized caption, and each other entry is labelled with the rounded
		// starting money plus its Value. For example, with the slider at 2049 and an entry Value
		// of 500, the label is "2500".
		for (int i = 0; i < dataSource.Count; i++) {

			ListViewIconsItemDescription item = dataSource [i];
			int money =  (int)round((int)moneySlider.value, 100);
			int sum = money + item.Value;
			item.Name = i == 0 ? Texts.inst.get (item.Name).ToUpper () : sum + "";
		}

		// The selection goes back to entry 0 on every money change, so a capital target picked
		// earlier is cleared. onStartClick reads index 0 as capitalWin "0".
		listViewIcons.SelectedIndex = 0;

		GameObject capitalSelectedItem = Utils.FindInactiveGameObject(capitalComboBoxBackground, "ComboboxIcons");
		
		ComboboxIcons comboBoxIcons = capitalSelectedItem.GetComponent<ComboboxIcons>();
		comboBoxIcons.OnCustomDeselect(null);
		return listViewIcons;
	}

	public void RobotsSliderChange(float newValue)
	{
		Text robotSliderText = robotsSlider.GetComponentsInChildren<Text>()[1];
		string[] values = new string[]{ "Easy", "Medium", "Hard", "Random" };
		// Slider values 0 to 3 index these four keys, and value 3 is the one onStartClick treats
		// as a random level for each robot. Any other value goes past the array and throws.
		robotSliderText.text = Texts.inst.get(values[(int)newValue]);
	}

	private void addButtonEvent(Button btn, int callValue) {
		// The button must carry an EventTrigger component. A PointerClick entry is added to it,
		// and callValue is captured separately on each call, so each button selects its own count.
		EventTrigger trigger = btn.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback = new EventTrigger.TriggerEvent();
		UnityAction<BaseEventData> callback = delegate(BaseEventData e) {
			select (callValue);
		};
		entry.callback.AddListener(callback);
		trigger.triggers.Add(entry);
	}

    private void onBackClick()
    {
        Scenes.Load("InitScene");
    }

	private void onRemoveADSClick()
	{
        Billing.getInstance ().removeADS ();
	}
		
		void select( 
		int value) {
		// All five count buttons are dimmed first, and then the one named after value, such as
		// "4Players", is restored to full opacity. The field is set before that lookup.
		alpha (plrs2Btn, 0.3f);
		alpha (plrs3Btn, 0.3f);
		alpha (plrs4Btn, 0.3f);
		alpha (plrs5Btn, 0.3f);
		alpha (plrs6Btn, 0.3f);

		selectedNumPlayers = value;
		Button btn = GameObject.Find (value + "Players").GetComponent<Button>();
		alpha (btn, 1.0f);
	}

	void alpha(Button btn, float alpha) {
		// Color is a struct, so the changed copy has to be assigned back to the Image.
		Color c = btn.GetComponent<Image> ().color;
		btn.GetComponent<Image> ().color = new Color (c.r, c.g, c.b, alpha);
	}

	void onStartClick() {
		List<string> robotLevel = new List<string> ();

        // For example, four players with the robot slider at 1 gives robotLevels "1|1|1". At 3 or
        // above, each robot gets its own Utils.randRange(0, 2) result.
        for (int i = 0; i < selectedNumPlayers - 1; i++)
        {
			robotLevel.Add (robotsSlider.value >= 3 ? Utils.randRange(0, 2)+"" : robotsSlider.value+"");
		}

        Dictionary<string, string> scenesManagerParameters = new Dictionary<string, string>();
		float startMoney = round((int)moneySlider.value, 100);
		scenesManagerParameters.Add ("isSinglePlayer", "true");
		scenesManagerParameters.Add ("startMoney", startMoney + ""); 
		scenesManagerParameters.Add ("numPlayers", selectedNumPlayers + "");
		scenesManagerParameters.Add ("isRobots", "true");
		scenesManagerParameters.Add ("robotLevels", string.Join ("|", robotLevel.ToArray()));
		scenesManagerParameters.Add ("rentInJail", rentToggle.value == 1 ? "true" : "false" );
		scenesManagerParameters.Add ("parkingPays", "true");
		scenesManagerParameters.Add ("fastMode",  fastToggle.value == 1 ? "true" : "false");
		scenesManagerParameters.Add ("speedDice",  speedDiceToggle.value == 1 ? "true" : "false");
		scenesManagerParameters.Add ("preboughtLands",  preboughtToggle.value == 1 ? "true" : "false");
		scenesManagerParameters.Add ("auctionMode",  auctionToggle.value == 1 ? "true" : "false");
		scenesManagerParameters.Add ("strategyCards",  strategyCardsToggle.value == 1 ? "true" : "false");
		// A capital target is sent as the entry Value plus the rounded start money, the same sum
		// shown in the combo label. Entry 0 sends "0".
		scenesManagerParameters.Add ("capitalWin", capitalCombo.SelectedIndex > 0 ? (capitalCombo.SelectedItem.Value + startMoney).ToString() : "0");
		scenesManagerParameters.Add ("rentalWin", rentalCombo.SelectedItem.Value.ToString());
		// An empty name falls back to the localized default, and the same rule decides the saved
		// name below.
		scenesManagerParameters.Add ("playerName", nameInput.text.Length > 0 ? nameInput.text : Texts.inst.get ("Player") );

        Scenes.Load("MonopolyScene", scenesManagerParameters);

		// Save in Player Preferences
		PlayerPrefs.SetInt("soloNumPlayers", selectedNumPlayers);
		// The saved money is the rounded amount, so the next Start restores the slider to a
		// multiple of 100.
		PlayerPrefs.SetInt("soloMoney", (int)round((int)moneySlider.value, 100));
		PlayerPrefs.SetInt("soloRobotSetting", (int)robotsSlider.value);
		PlayerPrefs.SetString ("soloPlayerName", nameInput.text.Length > 0 ? nameInput.text : Texts.inst.get ("Player") );
		PlayerPrefs.SetInt ("soloRentInJail", rentToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt ("soloPreboughtLands", preboughtToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt ("soloFastMode", fastToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt ("soloSpeedDice", speedDiceToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt ("soloStrategyCards", strategyCardsToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt ("soloAuctionMode", auctionToggle.value == 1 ? 1 : 0);
	}

	private void onResumeClick() {
		string savedGame = PlayerPrefs.GetString ("savedGame1", string.Empty);
		// Any non-empty saved string is passed on as restoreGame, together with only the
		// single-player and robot flags.
		if (savedGame.Length > 0) {
			Dictionary<string, string> scenesManagerParameters = new Dictionary<string, string> ();
			scenesManagerParameters.Add ("isSinglePlayer", "true");
			scenesManagerParameters.Add ("restoreGame", savedGame);
			scenesManagerParameters.Add ("isRobots", "true");
			Scenes.Load ("MonopolyScene", scenesManagerParameters);
		}
	}

	protected override void OblalinUpdate() {
		base.OblalinUpdate ();
		// Escape behaves the same as the back button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			onBackClick ();
		}
		if (Time.time >= nextUpdate) {
			// This sets the next run to the next whole second after now. For example, at Time.time
			// 3.2 the next run is at 4, and after a frame stall to 7.9 there is a single call and
			// the next run is at 8, not one call for each missed second.
			nextUpdate = Mathf.FloorToInt(Time.time) + 1;
			UpdateEverySecond();
		}
	}

	void UpdateEverySecond() {
        updateNoADSButton();
	}

    private void updateNoADSButton() {
		// The button is checked before use because this also runs every second from OblalinUpdate.
		if (removeADSButton != null && removeADSButton.gameObject != null) {
			// The remove-ads button is shown only when IAP is enabled, the OS is android, Billing
			// reports restored, and ads are not yet disabled.
			removeADSButton.gameObject.SetActive(Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance().restored && !Billing.getInstance().adsDisabled);
		}
	}
}
