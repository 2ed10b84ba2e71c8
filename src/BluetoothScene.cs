/*
 * Runs the lobby screen for a local Bluetooth game. Start loads saved settings from PlayerPrefs,
 * then a popup asks whether to host or join. The answer decides which controls are shown and
 * creates a BluetoothManager on the shared model, passing it onDevicesList and onStartClick as
 * callbacks. OblalinUpdate polls that manager every frame, and each device list it delivers
 * rebuilds the players panel and replaces the dictionary that onStartClick counts. Starting checks
 * the player count and name, and when resuming it matches the saved game against the connected
 * devices. It then packs every setting as strings for the game scene, and the host saves its
 * settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIWidgets;
using Oblalin.Client;
using Oblalin.Server;
using Oblalin.server;
using System;
using Newtonsoft.Json;
using Elnovex;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;

public class BluetoothScene : OblalinMonoBehaviour
{

	Button backBtn;
	Button pawnBtn;
	Button boardBtn;
	Button startBtn;
	Button resumeBtn;
	Button joinBtn;
	Button removeADSButton;
	Slider moneySlider;
    Slider numRobotsSlider;
    /// <summary>
    /// Robot count from the host's slider. It is added to the connected devices when checking the
    /// player limit and when matching a saved game.
    /// </summary>
    int addNumRobots = 0;
	InputField nameInput;
	Text robotsText;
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
	GameObject uiCanvas;

	private ModelLocator _model = ModelLocator.getInstance();
    /// <summary>
    /// Passed to the manager's init in both host and join mode.
    /// </summary>
    String RANDOM_BLUETOOTH_UUID = "0a1a27e0-0e06-4f73-a43b-0b2a745985a8";
	/// <summary>
	/// Whole second at which the next once-per-second refresh runs. Starting at 1 means the first
	/// refresh happens once Time.time reaches one second.
	/// </summary>
	int nextUpdate = 1;
	bool isHost = false;
    bool hasSavedGame = false;
    /// <summary>
    /// Last dictionary delivered by onDevicesList, empty until then. Its int keys are compared with
    /// saved player ids in checkPlayers.
    /// </summary>
    Dictionary<int, BTDevice> devices = new Dictionary<int, BTDevice>();
    GameObject playersHolder;

    void Start()
    {
        // Must run first, because the lines below write into the sliders and input field that
        // setupUI finds.
        setupUI();
        moneySlider.value = PlayerPrefs.GetInt("btMoney", 2000);
        // When no name was saved, this empties the field and replaces the default set in setupUI,
        // so start and join stay rejected until a name is typed.
        nameInput.text = PlayerPrefs.GetString("btPlayerNameSaved", string.Empty);
        // These toggles are sliders holding 0 or 1, matching the 1/0 values written at the end of
        // onStartClick.
        rentToggle.value = PlayerPrefs.GetInt("btRentInJail", 0);
        preboughtToggle.value = PlayerPrefs.GetInt("btPreboughtLands", 0);
        fastToggle.value = PlayerPrefs.GetInt("btFastMode", 0);
        speedDiceToggle.value = PlayerPrefs.GetInt("btSpeedDice", 0);
        strategyCardsToggle.value = PlayerPrefs.GetInt("btStrategyCards", 0);
        auctionToggle.value = PlayerPrefs.GetInt("btAuctionMode", 0);

        // A saved game counts as present only when the stored string is longer than three
        // characters.
        hasSavedGame = PlayerPrefs.GetString("savedBTGame1", string.Empty).Length > 3;

        ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Do you want to host or join game?"), Texts.inst.get("HOST GAME"), Texts.inst.get("JOIN GAME"), delegate (int buttonIndex) {

            // Button index 0, the first button, means host. Everything in this callback runs only
            // after the choice, so no manager exists before it.
            isHost = buttonIndex == 0;
            joinBtn.gameObject.SetActive(!isHost);
            startBtn.gameObject.SetActive(isHost);
            resumeBtn.gameObject.SetActive(isHost);
            // The players list and robot controls are shown only to the host, the cloak toggle
            // only to a joiner, and a joiner cannot change the board or the money.
            GameObject.Find("/UI Canvas/PlayersPanel").SetActive(isHost);
            GameObject.Find("/UI Canvas/PlayersText").SetActive(isHost);
            Utils.FindInactiveGameObject(uiCanvas, "ToggleCloak").gameObject.SetActive(!isHost);
            GameObject.Find("/UI Canvas/BoardButton").GetComponent<Button>().interactable = isHost;
            GameObject.Find("/UI Canvas/MoneySlider").GetComponent<Slider>().interactable = isHost;

            // Any manager left from an earlier session is destroyed first, so only one manager is
            // polled in OblalinUpdate.
            if (_model.bluetoothManager != null)
            {
                _model.bluetoothManager.destroy();
            }

            // Resume is enabled only for a host that has a saved game.
            resumeBtn.interactable = hasSavedGame && isHost;
            
            GameObject.Find("/UI Canvas/RobotsSlider").SetActive(isHost);
            GameObject.Find("/UI Canvas/RobotsText").SetActive(isHost);

            _model.bluetoothManager = new Oblalin.server.BluetoothManager();
            // onStartClick fits the callback with its optional gameType argument, which the
            // buttons never supply.
            _model.bluetoothManager.init(isHost, RANDOM_BLUETOOTH_UUID, onDevicesList, onStartClick);
            
        });
    }

    /// <summary>
    /// Controls that may be inactive are found with Utils.FindInactiveGameObject, because
    /// GameObject.Find only returns active objects.
    /// </summary>
    private void setupUI(){

		uiCanvas = GameObject.Find("UI Canvas");

		{
			// Activated here so the host or join popup in Start can be displayed.
			Utils.FindInactiveGameObject(uiCanvas, "PopupManager").SetActive(true);
		}

		backBtn = GameObject.Find("BackButton").GetComponent<Button>();

		pawnBtn = GameObject.Find("PawnButton").GetComponent<Button>();
		boardBtn = GameObject.Find("BoardButton").GetComponent<Button>();

		startBtn = Utils.FindInactiveGameObject(uiCanvas, "StartButton").GetComponent<Button>();
		resumeBtn = Utils.FindInactiveGameObject(uiCanvas, "ResumeButton").GetComponent<Button>();
        joinBtn = Utils.FindInactiveGameObject(uiCanvas, "JoinButton").GetComponent<Button>();

		moneySlider = GameObject.Find ("MoneySlider").GetComponent<Slider> ();
		nameInput = GameObject.Find ("NameInputField").GetComponent<InputField> ();
		// Default name, which Start then overwrites with the saved name.
		nameInput.text = Texts.inst.get ("Player");

        numRobotsSlider = GameObject.Find("RobotsSlider").GetComponent<Slider>();
        robotsText = GameObject.Find("RobotsText").GetComponent<Text>();
        robotsText.text = Texts.inst.get("Robots").ToUpper() + ": 0";

        backBtn.onClick.AddListener (delegate {
			onBackClick();
		});

		removeADSButton = GameObject.Find("RemoveADSButton").GetComponent<Button>();
		removeADSButton.onClick.AddListener (delegate {
			onRemoveADSClick ();
		});

		// A button label's current text is used as the key for its translation. The same is done
		// for the title, start, resume, pawn and board labels.
		removeADSButton.GetComponentInChildren<Text>().text = Texts.inst.get(removeADSButton.GetComponentInChildren<Text>().text);

		updateNoADSButton ();

        playersHolder = GameObject.Find("/UI Canvas/PlayersPanel/ScrollHolderImagePlayers");

        // Clears placeholder rows. onDevicesList clears and refills this same holder on every
        // device update.
        foreach (Transform child in playersHolder.transform) {
            GameObject.Destroy(child.gameObject);
        }

        Text playersText = GameObject.Find("PlayersText").GetComponent<Text>();
        Text titleText = GameObject.Find("TitleText").GetComponent<Text>();
        Text nameText = GameObject.Find("NameText").GetComponent<Text>();

        title = GameObject.Find("TitleText").GetComponent<Text>();
        title.text = Texts.inst.get("New game").ToUpper();
        playersText.text = Texts.inst.get("Players").ToUpper() + ":";
		titleText.text = Texts.inst.get(titleText.text);
		nameText.text = Texts.inst.get("Player").ToUpper();

		startBtn.GetComponentInChildren<Text>().text = Texts.inst.get(startBtn.GetComponentInChildren<Text>().text);
		resumeBtn.GetComponentInChildren<Text>().text = Texts.inst.get(resumeBtn.GetComponentInChildren<Text>().text);

        startBtn.onClick.AddListener(delegate {
			onStartClick(false);
		});

        resumeBtn.onClick.AddListener(delegate {
            onStartClick(true);
        });

        joinBtn.onClick.AddListener(delegate {
            onJoinClick();
        });

        pawnBtn.GetComponentInChildren<Text>().text = Texts.inst.get(pawnBtn.GetComponentInChildren<Text>().text);
        pawnBtn.onClick.AddListener(delegate {
            onPawnClick();
        });

        boardBtn.GetComponentInChildren<Text>().text = Texts.inst.get(boardBtn.GetComponentInChildren<Text>().text);
        boardBtn.onClick.AddListener(delegate {
            onBoardClick();
        });

        rentToggle = GameObject.Find("RentImprovedToggle").GetComponent<Slider>();
        preboughtToggle = GameObject.Find("PreboughtImprovedToggle").GetComponent<Slider>();
        fastToggle = GameObject.Find("FastToggle").GetComponent<Slider>();
        speedDiceToggle = GameObject.Find("SpeedDiceToggle").GetComponent<Slider>();
        auctionToggle = GameObject.Find("AuctionModeToggle").GetComponent<Slider>();
        strategyCardsToggle = GameObject.Find("StrategyCardsToggle").GetComponent<Slider>();
        // Both combos are cached so onStartClick can read their selections.
        capitalCombo = Utils.FindInactiveGameObject(GameObject.Find("CapitalsComboBox/ComboboxIconsBackground"), "ListViewIcons").GetComponent<ListViewIcons>();
        rentalCombo = Utils.FindInactiveGameObject(GameObject.Find("WinRentalsComboBox/ComboboxIconsBackground"), "ListViewIcons").GetComponent<ListViewIcons>();
       
        populateRentalsComboBox();

        // The first Text child is the label. MoneySliderChange writes the value into the second.
        moneySlider.GetComponentsInChildren<Text>()[0].text = Texts.inst.get("Money");

        GameObject pawnsImagePanel = Utils.FindInactiveGameObject(uiCanvas, "PawnsImagePanel");

        pawnsImagePanel.SetActive(true);

        foreach (Transform child in pawnsImagePanel.transform) {
            GameObject.Destroy(child.gameObject);
        }

        // The menu is instantiated from Resources, and worldPositionStays false makes it take the
        // panel's layout. The panel is activated while the menu stays hidden until its button is
        // clicked.
        pawnsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/PawnsMenu"));
        pawnsMenu.GetComponent<PawnsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        pawnsMenu.transform.SetParent(pawnsImagePanel.transform, false);
        pawnsMenu.SetActive(false);

        GameObject boardsImagePanel = Utils.FindInactiveGameObject(uiCanvas, "BoardsImagePanel");

        boardsImagePanel.SetActive(true);

        foreach (Transform child in boardsImagePanel.transform) {
            GameObject.Destroy(child.gameObject);
        }

        boardsMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BoardMenu"));
        boardsMenu.GetComponent<BoardsMenuMono>().isAnonymousUser = Config.ENABLE_IAP;
        boardsMenu.transform.SetParent(boardsImagePanel.transform, false);
        boardsMenu.SetActive(false);

        // Hidden until the popup in Start reveals it for a joiner.
        joinBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rounds num to the nearest multiple of places with Mathf.Round, where halves go to the even
    /// integer. For example, 2049 gives 20.49, then 20, then 2000. 2150 gives 21.5, then 22, then
    /// 2200. 2050 gives 20.5, then 20, then 2000.
    /// </summary>
    private float round(int num, int places)
    {
        float quotient = num / (float)(places);
        float rounded = Mathf.Round (quotient);
        return rounded * (places);
    }

    void onPawnClick()
    {
        pawnsMenu.SetActive(true);
    }

    void onBoardClick()
    {
        boardsMenu.SetActive(true);
        boardsMenu.GetComponent<BoardsMenuMono>().show();
    }


    /// <summary>
    /// newValue is ignored and the slider is read directly. The capital combo is rebuilt so its
    /// amounts follow the new money.
    /// </summary>
    public void MoneySliderChange (float newValue)
	{
		Text valueText = moneySlider.GetComponentsInChildren<Text> () [1];
		valueText.text = "$ " + round ((int)moneySlider.value, 100);
        populateCapitalsComboBox();
    }

	/// <summary>
	/// Translates only the first entry's name. It is called once from setupUI, so a later call
	/// would look up text that is already translated.
	/// </summary>
	void populateRentalsComboBox()
	{
		GameObject comboBoxBg = GameObject.Find ("WinRentalsComboBox/ComboboxIconsBackground");
		GameObject listViewIcons = Utils.FindInactiveGameObject( comboBoxBg, "ListViewIcons" );
		ListViewIcons listView = listViewIcons.GetComponent<ListViewIcons> ();
		ObservableList<ListViewIconsItemDescription> dataSource = listView.DataSource;
        ListViewIconsItemDescription item = dataSource[0];
        item.Name = Texts.inst.get(item.Name).ToUpper();
    }

	/// <summary>
	/// Entry 0 becomes a translated label, and every other entry shows the rounded start money plus
	/// its Value. For example, money 1980 rounds to 2000, and Value 1000 shows as "3000".
	/// </summary>
	ListViewIcons populateCapitalsComboBox()
	{
		GameObject comboBoxBg = GameObject.Find ("CapitalsComboBox/ComboboxIconsBackground");
        GameObject listViewIcons = Utils.FindInactiveGameObject(comboBoxBg, "ListViewIcons");
        ListViewIcons listView = listViewIcons.GetComponent<ListViewIcons> ();
		ObservableList<ListViewIconsItemDescription> dataSource = listView.DataSource;

		for (int i = 0; i < dataSource.Count; i++)
		{
			ListViewIconsItemDescription item = dataSource[i];

			int startMoney = (int)round ((int)moneySlider.value, 100);
			int startMoneyPlus = startMoney + item.Value;
			item.Name = i == 0 ? Texts.inst.get(item.Name).ToUpper() : startMoneyPlus + "";
		}

		// Selection is reset to the first entry, and OnCustomDeselect refreshes the displayed
		// item, so changing the money clears any chosen capital target.
		listView.SelectedIndex = 0;
        GameObject selectedItem = Utils.FindInactiveGameObject(comboBoxBg, "ComboboxIcons");
        selectedItem.GetComponent<UIWidgets.ComboboxIcons>().OnCustomDeselect(null);

        return listView;
    }

    public void NumRobotsSliderChange(float newValue)
    {
        robotsText.text = Texts.inst.get("Robots").ToUpper() + ": " + (int)numRobotsSlider.value;
        // Read by onStartClick and checkPlayers. It stays 0 unless the slider changes.
        addNumRobots = (int)numRobotsSlider.value;
    }

    void onBackClick()
    {
        // Destroying the manager before loading InitScene stops the Bluetooth session. Escape in
        // OblalinUpdate takes this same path.
        if (_model.bluetoothManager != null)
        {
            _model.bluetoothManager.destroy();
        }

        Scenes.Load("InitScene", null);
	}

	void onRemoveADSClick()
	{
		Billing.getInstance ().removeADS ();
	}

    void onDevicesList(Dictionary<int, BTDevice> devices)
    {
        // Stored before the holder check, so the start count stays current even when there is no
        // panel to draw.
        this.devices = devices;
        if (playersHolder == null)
        {
            return;
        }
        foreach (Transform child in playersHolder.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        GameObject go = null;
        int count = 0;
        // One row per device, named "player_" plus the device key and labelled with the device
        // name.
        foreach(KeyValuePair<int, BTDevice> entry in devices)
        {
            go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/BluetoothDeviceItem"));
            go.name = "player_" + entry.Key;
            go.transform.Find("NicknameText").GetComponent<Text>().text = entry.Value.name;
            go.transform.SetParent(playersHolder.transform, false);
            count++;
        }
    }

    void onStartClick(bool isResume, string gameType = "")
    {
        // Connected devices plus robots. Robots alone never count, so with no devices the total is
        // forced to 0.
        int deviceCount = devices.Count + addNumRobots;
        if (devices.Count == 0)
        {
            deviceCount = 0;
        }

        // Only the host is checked. For example, 2 devices plus 1 robot gives 3 and passes, while
        // 3 devices plus 1 robot gives 4 and is rejected. The start button is re-enabled so the
        // host can retry.
        if (isHost && (deviceCount == 0 || deviceCount > 3))
        {
            ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Joined players must be 1, 2 or 3"));
            startBtn.interactable = true;
            return;
        }
        if (nameInput.text == string.Empty)
        {
            ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Select username"));
            startBtn.interactable = true;
            return;
        }

        // Buttons pass the empty default, so _model.gameType is only overwritten when a non-empty
        // type is supplied.
        if (gameType != string.Empty)
        {
            _model.gameType = gameType;
        }

        string savedGame = PlayerPrefs.GetString("savedBTGame1", string.Empty);

        if (isResume)
        {
            GameState gameState = null;
            try
            {
                // A parse exception is only logged, and gameState then stays null and is reported
                // as corrupt.
                gameState = (GameState)WrapSerializer.DeserializeObject(savedGame, typeof(GameState));
            }
            catch (Exception e)
            {
                Utils.trace("[ERROR][BT] Restore Parse exception " + e.Message);
            }

            if (gameState == null)
            {
                ElnovexSingleton<PopupManager>.instance.ShowPopup("Saved game is corrupt");
                return;
            }

            Dictionary<int, BTDevice> allDevices = _model.bluetoothManager.getAllDevices(false);
            // A resume is refused unless the connected devices and robots match the saved players.
            if (checkPlayers(allDevices, gameState.players) == false)
            {
                ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Error") + "\n" + Texts.inst.get("Players are not the same"));
                return;
            }
        }

		// Every value is a string. numPlayers is the devices plus the local player, and isRobots
		// is always "false" while the robot count travels in btAddRobots. capitalWin is "0" when
		// nothing or the first entry is selected. Otherwise it is the entry's Value plus the
		// rounded money, the same figure shown in the combo.
		Dictionary<string, string> dataToBackendMenu = 
			new Dictionary<string, string> () {
				{ "isSinglePlayer", "false" },
                { "isBluetoothGame", "true" },
                { "isBluetoothRestore", isResume ? "true" : "false" },
                { "iHost", isHost ? "true" : "false" },
				{ "startMoney", round((int) moneySlider.value, 100) + "" },
				{ "numPlayers", (devices.Count + 1) + "" },
				{ "isRobots", "false" },
				{ "rentInJail", rentToggle.value == 1 ? "true" : "false" },
                { "parkingPays", "true" },
                { "fastMode", fastToggle.value == 1 ? "true" : "false" },
                { "speedDice", speedDiceToggle.value == 1 ? "true" : "false" },
                { "preboughtLands", preboughtToggle.value == 1 ? "true" : "false" },
                { "auctionMode", auctionToggle.value == 1 ? "true" : "false" },
                { "strategyCards", strategyCardsToggle.value == 1 ? "true" : "false" },
                { "capitalWin", capitalCombo.SelectedIndex <= 0 ? "0" : (capitalCombo.SelectedItem.Value + round((int)moneySlider.value, 100)).ToString() },
				{ "rentalWin", rentalCombo.SelectedItem.Value.ToString() },
				{ "playerName", nameInput.text },
                { "btAddRobots", addNumRobots + "" },
            };

        // The saved game is attached only when resuming and the stored string is longer than five
        // characters.
        if (isResume && savedGame.Length > 5)
        {
            dataToBackendMenu.Add("restoreGame", savedGame);
        }

        Scenes.Load("MonopolyScene", dataToBackendMenu);

        // The name is saved for both roles, but the game settings only for the host, as the 1/0
        // values Start reads back.
        PlayerPrefs.SetString("btPlayerNameSaved", nameInput.text );
        if (isHost)
        {
            PlayerPrefs.SetInt("btMoney", (int)round((int)moneySlider.value, 100));
            PlayerPrefs.SetInt("btRentInJail", rentToggle.value == 1 ? 1 : 0);
            PlayerPrefs.SetInt("btPreboughtLands", (preboughtToggle.value == 1 ? 1 : 0));
            PlayerPrefs.SetInt("btFastMode", (fastToggle.value == 1 ? 1 : 0));
            PlayerPrefs.SetInt("btSpeedDice", (speedDiceToggle.value == 1 ? 1 : 0));
            PlayerPrefs.SetInt("btStrategyCards", (strategyCardsToggle.value == 1 ? 1 : 0));
            PlayerPrefs.SetInt("btAuctionMode", (auctionToggle.value == 1 ? 1 : 0));
        }

    }

    /// <summary>
    /// Returns true only when devices plus robots equal the saved player count, that count is 2 to
    /// 4, and every device key appears as a saved player id. For example, 2 devices and 1 robot
    /// against 3 saved players whose ids include both keys returns true. Saved players without a
    /// matching device are not checked one by one.
    /// </summary>
    private bool checkPlayers(Dictionary<int, BTDevice> devices, ServerPlayer[] players)
    {
        if (devices.Count + addNumRobots != players.Length)
        {
            return false;
        }

        if (players.Length < 2 || players.Length > 4)
        {
            return false;
        }
        foreach (KeyValuePair<int, BTDevice> entry in devices)
        {
            bool foundVerifiedDevice = false;
            foreach (ServerPlayer player in players)
            {
                if (entry.Key == player.id)
                {
                    foundVerifiedDevice = true;
                    break;
                }
            }
            if (foundVerifiedDevice == false)
            {
                return false;
            }
        }
        return true;
    }

    void onJoinClick()
    {

        // Does nothing for the host or before the popup has created a manager.
        if (_model.bluetoothManager != null && !isHost)
        {
            if (nameInput.text == string.Empty)
            {
                ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Select username"));
                joinBtn.interactable = true;
                return;
            }
            // Without a server object the joiner cannot connect, so the scene returns to InitScene
            // instead.
            if (_model.bluetoothManager.server == null)
            {
                Utils.trace("[ERROR][BT] Bluetooth is null");
                Scenes.Load("InitScene", null);
                return;
            }
            _model.bluetoothManager.joinGame(nameInput.text);
        }
    }

    protected override void OblalinUpdate() {

        base.OblalinUpdate ();

        // Escape behaves exactly like the back button.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            onBackClick ();
		}

		if (Time.time >= nextUpdate) {
			// The next run is set to the following whole second. For example, a frame at 5.3
			// seconds sets 6, so late frames still refresh at most once per second.
			nextUpdate = Mathf.FloorToInt (Time.time) + 1;
			UpdateEverySecond();
		}

        if ( _model.bluetoothManager != null)
        {
            // The manager is polled every frame once the popup has created it. Its callbacks, such
            // as onDevicesList, are reached through this update.
            _model.bluetoothManager.update();
        }
	}

	void UpdateEverySecond() {
		updateNoADSButton ();
	}

	void updateNoADSButton ()
	{
        if (removeADSButton != null && removeADSButton.gameObject != null)
        {
            // The button shows only when IAP is enabled, the OS is android, billing has been
            // restored and ads are not yet disabled. Because this runs every second, a purchase
            // hides the button within about a second.
            removeADSButton.gameObject.SetActive(
                Config.ENABLE_IAP &&
                Config.OS == "android" &&
                Billing.getInstance ().restored &&
                !Billing.getInstance ().adsDisabled
            );
        }
    }
}
