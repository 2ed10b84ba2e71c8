/*
 * Drives a setup screen for a local pass-and-play game, where players pick the player count, robot
 * count, starting money, rule switches, win targets and names before starting or resuming. Start
 * runs setupUI first to look up the scene's controls, wire their listeners, translate labels and
 * build the pawn and board menus, then restores the last choices from PlayerPrefs. The
 * selectedNumPlayers and addNumRobots fields are shared by select, NumRobotsSliderChange and
 * onStartClick. Starting a game packs the choices into a string dictionary for the "MonopolyScene"
 * load and writes them back to PlayerPrefs, while resuming passes the saved game string instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Elnovex;
using UIWidgets;
using System;
using System.Collections.Generic;
using Oblalin.Server;
using Oblalin.Client;
using Newtonsoft.Json;

public class PassToPlayScene : OblalinMonoBehaviour
{


	/// <summary>
	/// Player-count buttons for 2 to 6 players; select finds them again by the names "2Players" to
	/// "6Players", so those scene names must stay in step.
	/// </summary>
	private Button plrs2Btn;
	private Button plrs3Btn;
	private Button plrs4Btn;
	private Button plrs5Btn;
	private Button plrs6Btn;
	private Button backBtn;
	private Button pawnBtn;
	private Button boardBtn;
	private Button startBtn;
	private Button resumeBtn;
	private Button removeADSButton;

	private Slider moneySlider;
	private Slider numRobotsSlider;
	/// <summary>
	/// Name input objects for seats 1 to 6; seats 3 to 6 are shown or hidden by select, and
	/// onStartClick reads a seat's text only while that seat is active.
	/// </summary>
	private GameObject player1;
	private GameObject player2;
	private GameObject player3;
	private GameObject player4;
	private GameObject player5;
	private GameObject player6;

	// rent toggle
	private Slider rentToggle;
	private Slider preboughtToggle;
	private Slider speedDiceToggle;
	private Slider auctionToggle;
	private Slider strategyCardsToggle;


	/// <summary>
	/// Win-condition lists; item 0 of the capitals list means no capital target, and onStartClick
	/// sends "0" for it.
	/// </summary>
	private ListViewIcons capitalCombo;
	private ListViewIcons rentalCombo;

	/// <summary>
	/// Number of robot seats, always read from the robots slider; select sets that slider's maximum
	/// to the player count minus 2.
	/// </summary>
	private int addNumRobots = 0;

	/// <summary>
	/// Starts at 2 so the pawn menu made in setupUI allows two picks until Start calls select with
	/// the saved count.
	/// </summary>
	private int selectedNumPlayers = 2;

	/// <summary>
	/// Whole second of game time at which OblalinUpdate next runs its once-a-second work.
	/// </summary>
	private int nextUpdate = 1;

	private GameObject pawnsMenu;
	private GameObject boardsMenu;

	private GameObject soloCanvas;
	private Text title;
	
	/// <summary>
	/// Order matters: select must run after setupUI has found the buttons and made the pawn menu,
	/// and before the names and robots are restored, because it sets which seats are visible and
	/// resets the robots slider to 0 with a new maximum.
	/// </summary>
	void Start ()
	{
		setupUI ();

		select( PlayerPrefs.GetInt("ptpNumPlayers", 2) );


		// The money label and the capitals list both depend on this value, so the change handler
		// is called directly to refresh them.
		moneySlider.value = PlayerPrefs.GetInt("ptpMoney", 2000);
		MoneySliderChange(moneySlider.value);

		player1.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName1",  Texts.inst.get("Player") + " 1");
		player2.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName2",  Texts.inst.get("Player") + " 2");
		// Seats beyond the restored player count keep the default names set in setupUI.
		if( selectedNumPlayers > 2 ){
			player3.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName3",  Texts.inst.get("Player") + " 3");
		}
		if( selectedNumPlayers > 3 ){
			player4.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName4",  Texts.inst.get("Player") + " 4");
		}
		if( selectedNumPlayers > 4 ){
			player5.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName5",  Texts.inst.get("Player") + " 5");
		}
		if( selectedNumPlayers > 5 ){
			player6.GetComponent<InputField>().text = PlayerPrefs.GetString("ptpPlrName6",  Texts.inst.get("Player") + " 6");
		}


		// Robots are restored after the names because NumRobotsSliderChange writes robot labels
		// into the last seats over any restored names there.
		addNumRobots = PlayerPrefs.GetInt("ptpNumRobots", 0);
		numRobotsSlider.value = addNumRobots;
		NumRobotsSliderChange(numRobotsSlider.value);


		rentToggle.value = PlayerPrefs.GetInt("ptpRentInJail", 0);
		preboughtToggle.value = PlayerPrefs.GetInt("ptpPreboughtLands", 0);
		speedDiceToggle.value = PlayerPrefs.GetInt("ptpSpeedDice", 0);
		strategyCardsToggle.value = PlayerPrefs.GetInt("ptpStrategyCards", 0);
		auctionToggle.value = PlayerPrefs.GetInt("ptpAuctionMode", 0);
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Must run before any other method here uses a field, since every control reference is looked
	/// up and cached in this method.
	/// </summary>
	private void setupUI()
	{
		this.soloCanvas = GameObject.Find ("Solo Canvas");
		Utils.FindInactiveGameObject (this.soloCanvas, "PopupManager").SetActive(true);


		
		backBtn = GameObject.Find("BackButton").GetComponent<Button>();
		plrs2Btn = GameObject.Find("2Players").GetComponent<Button>();
		plrs3Btn = GameObject.Find("3Players").GetComponent<Button>();
		plrs4Btn = GameObject.Find("4Players").GetComponent<Button>();
		plrs5Btn = GameObject.Find("5Players").GetComponent<Button>();
		plrs6Btn = GameObject.Find("6Players").GetComponent<Button>();
		pawnBtn = GameObject.Find("PawnButton").GetComponent<Button>();
		boardBtn = GameObject.Find("BoardButton").GetComponent<Button>();
		startBtn = GameObject.Find("StartButton").GetComponent<Button>();
		resumeBtn = GameObject.Find("ResumeButton").GetComponent<Button>();
		moneySlider = GameObject.Find("MoneySlider").GetComponent<Slider>();
		numRobotsSlider = GameObject.Find("RobotsNumSlider").GetComponent<Slider>();

		player1 = GameObject.Find("/Solo Canvas/InputsHolder/Name1InputField");
		player2 = GameObject.Find("/Solo Canvas/InputsHolder/Name2InputField");
		player3 = GameObject.Find("/Solo Canvas/InputsHolder/Name3InputField");
		player4 = GameObject.Find("/Solo Canvas/InputsHolder/Name4InputField");
		player5 = GameObject.Find("/Solo Canvas/InputsHolder/Name5InputField");
		player6 = GameObject.Find("/Solo Canvas/InputsHolder/Name6InputField");



		player1.GetComponent<InputField>().text = Texts.inst.get("Player") + " 1";
		player2.GetComponent<InputField>().text = Texts.inst.get("Player") + " 2";
		player3.GetComponent<InputField>().text = Texts.inst.get("Player") + " 3";
		player4.GetComponent<InputField>().text = Texts.inst.get("Player") + " 4";
		player5.GetComponent<InputField>().text = Texts.inst.get("Player") + " 5";
		player6.GetComponent<InputField>().text = Texts.inst.get("Player") + " 6";
		
		
		
		backBtn.onClick.AddListener(() =>
		{
			onBackClick();
		});
		
		addButtonEvent(plrs2Btn, 2);
		addButtonEvent(plrs3Btn, 3);
		addButtonEvent(plrs4Btn, 4);
		addButtonEvent(plrs5Btn, 5);
		addButtonEvent(plrs6Btn, 6);
		

		Text playersText = GameObject.Find("PlayersText").GetComponent<Text>();
		Text settingsText = GameObject.Find("SettingsText").GetComponent<Text>();
		Text titleText = GameObject.Find("TitleText").GetComponent<Text>();

		this.title = GameObject.Find("TitleText").GetComponent<Text>();
		this.title.text = Texts.inst.get("New game").ToUpper ();
		playersText.text = Texts.inst.get ("Players").ToUpper();
		// These labels use their text from the scene as the translation key, so the scene text has
		// to match a key known to Texts.
		settingsText.text = Texts.inst.get (settingsText.text);
		titleText.text = Texts.inst.get (titleText.text);
		startBtn.GetComponentInChildren<Text> ().text = Texts.inst.get (startBtn.GetComponentInChildren<Text> ().text);
		resumeBtn.GetComponentInChildren<Text> ().text = Texts.inst.get (resumeBtn.GetComponentInChildren<Text> ().text);

		startBtn.onClick.AddListener(() =>
		                             {
			onStartClick();
		});
		resumeBtn.onClick.AddListener(() =>
		                             {
			onResumeClick();
		});

		pawnBtn.GetComponentInChildren<Text> ().text = Texts.inst.get (pawnBtn.GetComponentInChildren<Text> ().text);
		pawnBtn.onClick.AddListener(() =>
		{
			onPawnClick();
		});
		boardBtn.GetComponentInChildren<Text> ().text = Texts.inst.get (boardBtn.GetComponentInChildren<Text> ().text);
		boardBtn.onClick.AddListener(() =>
		                           {
			onBoardClick();
		});



		rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
		preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
		speedDiceToggle = GameObject.Find("SpeedDiceImprovedToggle").GetComponent<Slider>();


		moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get ("Money");
		numRobotsSlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get ("Robots");
		// Translates the first rental win item in place; the rental list's own reference is cached
		// a few lines below.
		populateRentalsComboBox ();


		auctionToggle = GameObject.Find("AuctionModeToggle").GetComponent<Slider>();
		strategyCardsToggle = GameObject.Find("StrategyCardsToggle").GetComponent<Slider>();

		capitalCombo = Utils.FindInactiveGameObject(GameObject.Find ("CapitalsComboBox/ComboboxIconsBackground"), "ListViewIcons").GetComponent<ListViewIcons>();
		rentalCombo = Utils.FindInactiveGameObject(GameObject.Find ("WinRentalsComboBox/ComboboxIconsBackground"), "ListViewIcons").GetComponent<ListViewIcons>();



		removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
		removeADSButton.onClick.AddListener(() =>
		{
			onRemoveADSClick();
		});
		removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);
		updateNoADSButton ();



		
		
		// The panel is cleared before a fresh menu is made from the prefab, so it holds exactly
		// one pawn menu.
		GameObject pawnsImagePanel = Utils.FindInactiveGameObject(this.soloCanvas, "PawnsImagePanel");
		pawnsImagePanel.SetActive(true);
		foreach (Transform child in pawnsImagePanel.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		this.pawnsMenu = (GameObject)GameObject.Instantiate (Resources.Load("Prefabs/PawnsMenu"));
		this.pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
		// Reads the field's initial value of 2 here; select updates this allowance whenever the
		// player count changes.
		this.pawnsMenu.GetComponent<PawnsMenuMono>().numSelectionsAllowed = selectedNumPlayers;
		this.pawnsMenu.transform.SetParent (pawnsImagePanel.transform, false);
		this.pawnsMenu.SetActive(false);
		
		
		
		
		
		
		
		
		
		GameObject boardsImagePanel = Utils.FindInactiveGameObject (this.soloCanvas, "BoardsImagePanel");
		boardsImagePanel.SetActive (true);
		foreach (Transform child in boardsImagePanel.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		this.boardsMenu = (GameObject)GameObject.Instantiate (Resources.Load("Prefabs/BoardMenu"));
		this.boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
		this.boardsMenu.transform.SetParent (boardsImagePanel.transform, false);
		this.boardsMenu.SetActive(false);
		


		// Resume is enabled only when the saved game string is longer than 3 characters, while
		// onResumeClick itself accepts any non-empty string.
		resumeBtn.interactable = PlayerPrefs.GetString("savedPassGame1", string.Empty).Length > 3;
		
	}


	/// <summary>
	/// Rounds num to the nearest multiple of places; for example round(2060, 100) gives 20.6,
	/// rounded to 21, returned as 2100, and round(2049, 100) gives 2000.
	/// </summary>
	float round(int num, int places){
		float quotient = (float)num / places;
		float rounded = Mathf.Round(quotient);
		return rounded*places;
	}




	/// <summary>
	/// On desktop, only a player whose selfPlayerInfo.vip is set gets the pawn menu; everyone else
	/// gets a popup and the menu stays hidden.
	/// </summary>
	private void onPawnClick()
	{
		if (Config.OS == "desktop" && !ModelLocator.getInstance ().selfPlayerInfo.vip) {
			Elnovex.PopupManager.instance.ShowPopup (Texts.inst.get ("You are not VIP. Please activate VIP to use this function"));
			return;
		}

		this.pawnsMenu.SetActive (true);
    }
	private void onBoardClick()
	{
		if (Config.OS == "desktop" && !ModelLocator.getInstance ().selfPlayerInfo.vip) {
			Elnovex.PopupManager.instance.ShowPopup (Texts.inst.get ("You are not VIP. Please activate VIP to use this function"));
			return;
		}
		
		this.boardsMenu.SetActive(true);
		this.boardsMenu.GetComponent<BoardsMenuMono>().show ();
	}


	

	/// <summary>
	/// Shows the money rounded to hundreds and rebuilds the capitals list, because its targets are
	/// offsets added to the starting money.
	/// </summary>
	public void MoneySliderChange(float newValue)
	{
		Text moneyText = this.moneySlider.GetComponentsInChildren<Text>()[1];
		moneyText.text = "$ " + this.round((int)newValue, 100);
		populateCapitalsComboBox ();
	}
	
	
	/// <summary>
	/// Only item 0 is translated and upper-cased; the other items and their values stay as set in
	/// the scene.
	/// </summary>
	private void populateRentalsComboBox(){
		GameObject comboBackground = GameObject.Find ("WinRentalsComboBox/ComboboxIconsBackground");
		GameObject listView = Utils.FindInactiveGameObject (comboBackground, "ListViewIcons");
		ListViewIcons rentalsListView = listView.GetComponent<ListViewIcons>();
		
		ObservableList<ListViewIconsItemDescription> rentalsList = rentalsListView.DataSource;

		ListViewIconsItemDescription item = rentalsList[0];
		item.Name = Texts.inst.get (item.Name).ToUpper ();
	}

	/// <summary>
	/// Item 0 keeps a translated label, and every other item shows starting money plus its offset;
	/// with 1500 money and an offset of 1000 the label becomes "2500".
	/// </summary>
	private ListViewIcons populateCapitalsComboBox(){
		GameObject comboBackground = GameObject.Find ("CapitalsComboBox/ComboboxIconsBackground");
		GameObject listView = Utils.FindInactiveGameObject (comboBackground, "ListViewIcons");
		ListViewIcons capitalsListView = listView.GetComponent<ListViewIcons>();
		
		ObservableList<ListViewIconsItemDescription> capitalsList = capitalsListView.DataSource;
		
		for (var i = 0; i < capitalsList.Count; i++){
			ListViewIconsItemDescription capital = capitalsList[i];
			int startMoney = (int)this.round((int)moneySlider.value, 100);
			int target = startMoney + capital.Value;
			capital.Name = i == 0 ? Texts.inst.get(capital.Name).ToUpper () : target + "";
		}

		// Each money change puts the selection back on item 0, the no-target entry, before calling
		// the combobox's OnCustomDeselect with null.
		capitalsListView.SelectedIndex = 0;
		GameObject combobox = Utils.FindInactiveGameObject (comboBackground, "ComboboxIcons");
		ComboboxIcons comboboxIcons = combobox.GetComponent<ComboboxIcons> ();
		comboboxIcons.OnCustomDeselect (null);
		return capitalsListView;
	}

	public void NumRobotsSliderChange(float newValue)
	{
		Text robotsNum = this.numRobotsSlider.GetComponentsInChildren<Text>()[1];
		robotsNum.text = "" + (int)this.numRobotsSlider.value;


		// Read from the slider itself rather than from newValue, so Start's direct call and slider
		// events agree.
		addNumRobots = (int)this.numRobotsSlider.value;
		// Robots take the last seats.
		if (addNumRobots == 1 && selectedNumPlayers == 4) {
			player4.GetComponent<InputField>().text = Texts.inst.get ("Robot") + " 1";
		}
		if (addNumRobots == 1 && selectedNumPlayers == 3) {
			player3.GetComponent<InputField>().text = Texts.inst.get ("Robot") + " 1";
		}
		if (addNumRobots == 2 && selectedNumPlayers == 4) {
			player3.GetComponent<InputField>().text = Texts.inst.get ("Robot") + " 1";
			player4.GetComponent<InputField>().text = Texts.inst.get ("Robot") + " 2";
		}
		// Seats that held robot labels and no longer do get default player names back; names
		// typed or saved there stay.
		bool robot3 = player3.GetComponent<InputField>().text.StartsWith (Texts.inst.get ("Robot"));
		bool robot4 = player4.GetComponent<InputField>().text.StartsWith (Texts.inst.get ("Robot"));
		if (selectedNumPlayers == 3 && addNumRobots == 0 && robot3) {
			player3.GetComponent<InputField>().text = Texts.inst.get ("Player") + " 3";
		}
		if (selectedNumPlayers == 4 && addNumRobots == 0) {
			if (robot3) player3.GetComponent<InputField>().text = Texts.inst.get ("Player") + " 3";
			if (robot4) player4.GetComponent<InputField>().text = Texts.inst.get ("Player") + " 4";
		}
		if (selectedNumPlayers == 4 && addNumRobots == 1 && robot3) {
			player3.GetComponent<InputField>().text = Texts.inst.get ("Player") + " 3";
		}
		// Five- and six-player games use this loop instead of the fixed cases above, numbering
		// robots from the first robot seat.
		GameObject[] seats = { player3, player4, player5, player6 };
		for (int seat = 3; selectedNumPlayers > 4 && seat <= selectedNumPlayers; seat++) {
			// With 6 players and 2 robots, seats 5 and 6 get robot numbers 1 and 2, while seats 3
			// and 4 give 0 or less and only lose a robot label if they hold one.
			int robot = seat - (selectedNumPlayers - addNumRobots);
			InputField field = seats[seat - 3].GetComponent<InputField>();
			if (robot > 0)
				field.text = Texts.inst.get ("Robot") + " " + robot;
			else if (field.text.StartsWith (Texts.inst.get ("Robot")))
				field.text = Texts.inst.get ("Player") + " " + seat;
		}
	}
	
	
	
	
	/// <summary>
	/// A seat's name falls back to its default "Player N" text when its field is empty or the seat
	/// is hidden, so six names are always sent.
	/// </summary>
	private void onStartClick()
	{
		string plr1Name = Texts.inst.get ("Player") + " 1";
		string plr2Name = Texts.inst.get ("Player") + " 2";
		string plr3Name = Texts.inst.get ("Player") + " 3";
		string plr4Name = Texts.inst.get ("Player") + " 4";
		string plr5Name = Texts.inst.get ("Player") + " 5";
		string plr6Name = Texts.inst.get ("Player") + " 6";
		if (player1.GetComponent<InputField>().text.Length > 0) {
			plr1Name = player1.GetComponent<InputField>().text;
		}
		if (player2.GetComponent<InputField>().text.Length > 0) {
			plr2Name = player2.GetComponent<InputField>().text;
		}
		if (player3.activeSelf && player3.GetComponent<InputField>().text.Length > 0) {
			plr3Name = player3.GetComponent<InputField>().text;
		}
		if (player4.activeSelf && player4.GetComponent<InputField>().text.Length > 0) {
			plr4Name = player4.GetComponent<InputField>().text;
		}
		if (player5.activeSelf && player5.GetComponent<InputField>().text.Length > 0) {
			plr5Name = player5.GetComponent<InputField>().text;
		}
		if (player6.activeSelf && player6.GetComponent<InputField>().text.Length > 0) {
			plr6Name = player6.GetComponent<InputField>().text;
		}
		string[] playerNames = new string[] { plr1Name,
			plr2Name,
			plr3Name,
			plr4Name,
			plr5Name,
			plr6Name
		};


		var props = new Dictionary<string, string>();
		float money = this.round((int)moneySlider.value, 100);
		props.Add("isSinglePlayer", "true");
		props.Add("startMoney", "" + money);
		props.Add("numPlayers", "" + selectedNumPlayers);
		props.Add("isRobots", "false");
		props.Add("ptpAddRobots", "" + addNumRobots);
		// Names go through a static field on SinglePlayerServer rather than through the string
		// properties.
		SinglePlayerServer.playerNames = playerNames;
		props.Add("rentInJail", rentToggle.value == 1 ? "true" : "false");
		props.Add("parkingPays", "true");
		props.Add ("speedDice", speedDiceToggle.value == 1 ? "true" : "false");
		props.Add("preboughtLands", preboughtToggle.value == 1 ? "true" : "false");
		props.Add("auctionMode",auctionToggle.value == 1 ? "true" : "false");
		props.Add("strategyCards",strategyCardsToggle.value == 1 ? "true" : "false");
		// With 2000 money and a selected capital item of value 3000 this sends "5000"; index 0, or
		// no selection, sends "0".
		props.Add ("capitalWin", capitalCombo.SelectedIndex <= 0 ? "0" : (capitalCombo.SelectedItem.Value + money).ToString ());
		props.Add ("rentalWin", rentalCombo.SelectedItem.Value.ToString ());




		// The PlayerPrefs writes come after this load call, so changing the order changes when the
		// choices are stored relative to the scene load.
		Scenes.Load("MonopolyScene", props);

		PlayerPrefs.SetInt("ptpNumPlayers", selectedNumPlayers);
		// Money is stored already rounded to hundreds, matching the value sent to the game.
		PlayerPrefs.SetInt("ptpMoney", (int)this.round((int)moneySlider.value, 100));
		PlayerPrefs.SetString("ptpPlrName1",  playerNames[0]);
		PlayerPrefs.SetString("ptpPlrName2",  playerNames[1]);
		PlayerPrefs.SetString("ptpPlrName3",  playerNames[2]);
		PlayerPrefs.SetString("ptpPlrName4",  playerNames[3]);
		PlayerPrefs.SetString("ptpPlrName5",  playerNames[4]);
		PlayerPrefs.SetString("ptpPlrName6",  playerNames[5]);
		PlayerPrefs.SetInt("ptpNumRobots", addNumRobots);

		PlayerPrefs.SetInt("ptpRentInJail", rentToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt("ptpPreboughtLands", preboughtToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt("ptpSpeedDice", speedDiceToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt("ptpStrategyCards", strategyCardsToggle.value == 1 ? 1 : 0);
		PlayerPrefs.SetInt("ptpAuctionMode",auctionToggle.value == 1 ? 1 : 0);
	}
	
	/// <summary>
	/// The saved string goes to the game scene unchanged under "restoreGame"; no other settings
	/// from this screen are sent with it.
	/// </summary>
	private void onResumeClick()
	{
		string json = PlayerPrefs.GetString("savedPassGame1", string.Empty);
		if (json.Length > 0)
		{
			var props = new Dictionary<string, string>
			{
				{"isSinglePlayer", "true"},
				{"restoreGame", json}
			};
			
			Scenes.Load("MonopolyScene", props);
		}
	}

	private void onRemoveADSClick()
	{
		Billing.getInstance ().removeADS ();
	}



	/// <summary>
	/// Uses a PointerDown entry on the button's EventTrigger component instead of onClick, so each
	/// count button needs that component; callValue is captured separately for each button.
	/// </summary>
	private void addButtonEvent(Button btn, int callValue)
	{
		EventTrigger trigger = btn.GetComponent<EventTrigger>();
		
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback = new EventTrigger.TriggerEvent();
		UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
			select(callValue);
		});
		entry.callback.AddListener(callback);
		
		trigger.triggers.Add(entry);
	}

	private void onBackClick()
	{
		Scenes.Load("InitScene");
	}

	/// <summary>
	/// Dims all five count buttons to alpha 0.3 and brings the chosen one to full alpha, so exactly
	/// one looks selected.
	/// </summary>
	private void select(int value)
	{
		alpha(plrs2Btn, 0.3f);alpha(plrs3Btn, 0.3f);alpha(plrs4Btn, 0.3f);alpha(plrs5Btn, 0.3f);alpha(plrs6Btn, 0.3f);
		selectedNumPlayers = value;

		pawnsMenu.GetComponent<PawnsMenuMono> ().numSelectionsAllowed = selectedNumPlayers;

		Button btn = GameObject.Find(""+value+"Players").GetComponent<Button>();
		alpha(btn, 1);
		player3.SetActive(value >= 3);
		player4.SetActive(value >= 4);
		player5.SetActive(value >= 5);
		player6.SetActive(value >= 6);

		// The robot maximum is the player count minus 2, so 2 players allow none, and the slider
		// and its fill are disabled, while 6 players allow up to 4.
		numRobotsSlider.value = 0;
		numRobotsSlider.maxValue = Math.Max (0, (selectedNumPlayers - 2));

		numRobotsSlider.interactable = numRobotsSlider.maxValue > 0;
		numRobotsSlider.transform.Find ("Fill Area").gameObject.SetActive (numRobotsSlider.maxValue > 0);
	}
	
	/// <summary>
	/// Keeps the button image's RGB and replaces only its alpha.
	/// </summary>
	private void alpha(Button btn, float alpha) 
	{
		Color color = btn.GetComponent<Image>().color;
		btn.GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
	}


	/// <summary>
	/// Escape acts like the back button and returns to "InitScene".
	/// </summary>
	protected override void OblalinUpdate()
	{
		base.OblalinUpdate();

		if (Input.GetKeyDown(KeyCode.Escape)) {
			this.onBackClick ();
		}


		// nextUpdate is a whole second, so at Time.time 3.4 it becomes 4 and the check passes at
		// most once per second of game time.
		if (Time.time >= nextUpdate) {
			nextUpdate = Mathf.FloorToInt (Time.time) + 1;
			UpdateEverySecond ();
		}
	}

	private void UpdateEverySecond() 
	{
		updateNoADSButton ();
	}

	/// <summary>
	/// The button is shown only on Android with in-app purchases enabled, after Billing reports
	/// restored, and while ads are not yet disabled; it is rechecked every second because those
	/// flags can change while the screen is open.
	/// </summary>
	private void updateNoADSButton() 
	{
		if (removeADSButton != null && removeADSButton.gameObject != null) {
			removeADSButton.gameObject.SetActive (Config.ENABLE_IAP && Config.OS == "android" && Billing.getInstance().restored && !Billing.getInstance().adsDisabled);
		}
	}
}
