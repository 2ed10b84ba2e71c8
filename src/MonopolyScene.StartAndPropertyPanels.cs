using System;
using System.Collections.Generic;
using Elnovex;
using UnityEngine;
using FireSocket.Packets;
using UnityEngine.UI;
using Oblalin.Model;
using Oblalin.Server;
using Oblalin.Client;
using Oblalin.server;
using UnityEngine.EventSystems;
using System.Collections;
using Facebook.Unity;
using FireSocket;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
#if UNITY_IOS && !UNITY_EDITOR
using UnityEngine.iOS;
#endif


/// <summary>
/// Monopoly scene manager. Manages scene and handles user interactions.
/// Also handles server to client command received by _commandHandler (CommandHandler)
/// </summary>
public partial class MonopolyScene: OblalinMonoBehaviour {

        public void setupSpeedDice()
        {
            if (isSpeedDice) {
                diceTransform1.transform.position -= new Vector3(5.5f, 0, 0);
                diceTransform2.transform.position += new Vector3(5.5f, 0, 0);
            }
        }
	/////////////////////////////////
	// LOCAL
	/////////////////////////////////

	void Start() {
		_commandHandler.view = this;
		_model.view = this;
		EasyTimer.CurrentViewIndex++;

		Application.runInBackground = true;
		_model.seatedOut = false;
		if(Scenes.getParam("isSinglePlayer") == "true")
			_model.mode = (Scenes.getParam("isRobots") == "true")?ModelLocator.SINGLE_PLAYER:ModelLocator.PASS_TO_PLAYER;
		else if(Scenes.getParam("isBluetoothGame") == "true")
			_model.mode = ModelLocator.BLUETOOTH;
		else
			_model.mode = ModelLocator.MULTIPLAYER;

		if(Scenes.getParam("tutorialMode") == "true")
		{
			tutorialMode = true;
		}

	
		if(_commandsQueue.Count > 0)
		{
			Utils.trace("[WARNING]MonopolyScene: GAME QUEUE NOT EMPTY. has " + _commandsQueue.Count + " elements. 0 is " + _commandsQueue[0].name);
			_commandsQueue = new ThreadSafeList<GamePacket>();
		}

		if(_model.mode == ModelLocator.SINGLE_PLAYER || _model.mode == ModelLocator.PASS_TO_PLAYER) {
			if(Scenes.getParam("restoreGame").Length> 5)
			{
                try
                {
                    String savedGameText = Scenes.getParam("restoreGame");
                    Oblalin.Server.GameState state = (Oblalin.Server.GameState)WrapSerializer.DeserializeObject(savedGameText, typeof(Oblalin.Server.GameState)) ;
                    _model.gameType = state.mapName; 
                }	
				catch (Exception )
				{
				}
			} 
		} 

		setupUI();
		Utils.trace("[INFO] SetupUI finished");
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		SoundUtils.instance.mute(false);
		stopIntroMusic();

		if(Utils.isDesktop())
        {
			if(Config.OS == "mac") {
				Screen.SetResolution(1024, 576, isDesktopFullScreen);
			} else {
				if(Config.OS != "steam")
					Screen.SetResolution(1280, 720, false);
			}

			GameObject globalLight = GameObject.Find("Global Directional Light");
			GameObject dicesLight = GameObject.Find("Dices Directional light");
            globalLight.GetComponent<Light>().intensity = 1.3f;
            dicesLight.GetComponent<Light>().intensity = 0.6f;

            dicesLight.transform.localEulerAngles = new Vector3(327.8f, dicesLight.transform.localEulerAngles.y, dicesLight.transform.localEulerAngles.z);
        }

		if (Config.OS == "apple") {
		}

		RollGenerator.resetTutorial();

		// CHOOSE THE GAME HANDLER
		if(_model.mode == ModelLocator.SINGLE_PLAYER || _model.mode == ModelLocator.PASS_TO_PLAYER) {

			// GET THE CONFIG OPTIONS FROM PARAMS
			bool isRobots 		= Scenes.getParam("isRobots") == "true";
			int ptpAddRobots 	= Utils.parseInt(Scenes.getParam("ptpAddRobots"));
			bool restore 		= Scenes.getParam("restoreGame") != string.Empty && Scenes.getParam("restoreGame").Length > 5;
			string playerName 	= Scenes.getParam("playerName");
			bool rentInJail 	= Scenes.getParam("rentInJail") != string.Empty && Scenes.getParam("rentInJail") == "true";
			bool parkingPays 	= Scenes.getParam("parkingPays") != string.Empty && Scenes.getParam("parkingPays") == "true";
			bool preboughtLands = Scenes.getParam("preboughtLands") != string.Empty && Scenes.getParam("preboughtLands") == "true";
			bool speedDice 		= Scenes.getParam("speedDice") != string.Empty && Scenes.getParam("speedDice") == "true";
			bool fastMode 		= Scenes.getParam("fastMode") != string.Empty && Scenes.getParam("fastMode") == "true";
			bool auctionMode 	= Scenes.getParam("auctionMode") != string.Empty && Scenes.getParam("auctionMode") == "true";
			bool useStratCards 	= Scenes.getParam("strategyCards") != string.Empty && Scenes.getParam("strategyCards") == "true";
			int capitalWin 		= Utils.parseInt(Scenes.getParam("capitalWin")) <= 0 ? 0 : Utils.parseInt(Scenes.getParam("capitalWin"));
			int rentalWin 		= Utils.parseInt(Scenes.getParam("rentalWin")) <= 0 ? 0 : Utils.parseInt(Scenes.getParam("rentalWin"));
			int[] robotLevels	= Scenes.getParam("robotLevels") != string.Empty ? 
				Utils.toIntArray(Scenes.getParam("robotLevels").Split(new char[] { '|' })) : null;
			int numPlayers 		= Utils.parseInt(Scenes.getParam("numPlayers"));
			int startMoney 		= Utils.parseInt(Scenes.getParam("startMoney"));
			GameState savedGame = null;

			if (restore) {
				try {
					String savedGameText = Scenes.getParam("restoreGame");
					savedGame = (GameState)WrapSerializer.DeserializeObject(savedGameText, typeof(GameState)) ;
				} catch (Exception e) {
					Utils.trace("Parse exception " + e.Message);
					restore = false;
				}
			} 

			if (ptpAddRobots > 0) {
				if (ptpAddRobots == 1) {
					SinglePlayerServer.robotLevels = new int[] {2};
				} 

				if (ptpAddRobots == 2) {
					SinglePlayerServer.robotLevels = new int[] {2,2};
				} 

				if (ptpAddRobots == 3) {
					SinglePlayerServer.robotLevels = new int[] {2,2,2};
				} 

				if (ptpAddRobots == 4) {
					SinglePlayerServer.robotLevels = new int[] {2,2,2,2};
				}
			}

			int numRobots = isRobots ? (robotLevels ?? SinglePlayerServer.robotLevels).Length : ptpAddRobots;

			// CHOOSE THE CONFIGURATION
			if (restore) {
				if (isRobots && robotLevels != null)
					SinglePlayerServer.robotLevels = robotLevels;

				_singlePlayerController = new SinglePlayerController(
					!isRobots,
					false,
					_commandHandler,
					savedGame.players.Length,
					savedGame.numRobots,
					savedGame.startMoney,
					false,
					false,
					false,
					false,
					false,
					false,
					false,
					0, 0);
				_singlePlayerController.tutorialMode = tutorialMode;
				if (!isRobots)
					_singlePlayerController.passClientHandler = passTo;
				else {
					if (_model.selectedPawn.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;

					if(_model.selectedDice.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.dice = _model.selectedDice;
				} 
			

				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				StartCoroutine(RestoreTheGame(savedGame));

			} else {

				if (isRobots && playerName != string.Empty)
					SinglePlayerServer.soloPlayerName = playerName;

				if (isRobots && robotLevels != null)
					SinglePlayerServer.robotLevels = robotLevels;

				_singlePlayerController = new SinglePlayerController(!isRobots, false, _commandHandler, numPlayers, 
					numRobots, startMoney,
					rentInJail, parkingPays, preboughtLands, 
					fastMode, speedDice, auctionMode, useStratCards,
					capitalWin, rentalWin);
				_singlePlayerController.tutorialMode = tutorialMode;
				if (!isRobots) {
					_singlePlayerController.passClientHandler = passTo;
					_singlePlayerController.setPlayerPawns(_model.selectedPawnsPNP);
				}
				else {
					if (_model.selectedPawn.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;

					if(_model.selectedDice.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.dice = _model.selectedDice;
				} 

				
				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				StartCoroutine(StartTheGame());
			}
		} else if (_model.mode == ModelLocator.BLUETOOTH) {

			// YOU ARE THE SERVER
			bool restore 		= Scenes.getParam("isBluetoothRestore") == "true" && Scenes.getParam("restoreGame") != string.Empty && Scenes.getParam("restoreGame").Length > 5;
			string playerName 	= Scenes.getParam("playerName");
			bool rentInJail 	= Scenes.getParam("rentInJail") != string.Empty && Scenes.getParam("rentInJail") == "true";
			bool parkingPays 	= Scenes.getParam("parkingPays") != string.Empty && Scenes.getParam("parkingPays") == "true";
			bool preboughtLands = Scenes.getParam("preboughtLands") != string.Empty && Scenes.getParam("preboughtLands") == "true";
			bool fastMode 		= Scenes.getParam("fastMode") != string.Empty && Scenes.getParam("fastMode") == "true";
			bool speedDice 		= Scenes.getParam("speedDice") != string.Empty && Scenes.getParam("speedDice") == "true";
			bool auctionMode 	= Scenes.getParam("auctionMode") != string.Empty && Scenes.getParam("auctionMode") == "true";
			bool useStratCards 	= Scenes.getParam("strategyCards") != string.Empty && Scenes.getParam("strategyCards") == "true";
			int capitalWin 		= Utils.parseInt(Scenes.getParam("capitalWin")) <= 0 ? 0 : Utils.parseInt(Scenes.getParam("capitalWin"));
			int rentalWin 		= Utils.parseInt(Scenes.getParam("rentalWin")) <= 0 ? 0 : Utils.parseInt(Scenes.getParam("rentalWin"));
			int startMoney 		= Utils.parseInt(Scenes.getParam("startMoney"));
			int btAddRobots 	= Utils.parseInt(Scenes.getParam("btAddRobots"));
			GameState savedGame = null;

			if (restore) {
				try {
					String savedGameText = Scenes.getParam("restoreGame");
					savedGame = (GameState)WrapSerializer.DeserializeObject(savedGameText, typeof(GameState)) ;
				} catch (Exception e) {
					Utils.trace("[BT] Parse exception " + e.Message);
					restore = false;
				}
			} 
                
			// ADD THE ROBOTS
			if (btAddRobots > 0) {
				if (btAddRobots == 1) {
					SinglePlayerServer.robotLevels = new int[] {2};
				} 

				if (btAddRobots == 2) {
					SinglePlayerServer.robotLevels = new int[] {2,2};
				} 

				if (btAddRobots == 3) {
					SinglePlayerServer.robotLevels = new int[] {2,2,2};
				} 

				if (btAddRobots == 4) {
					SinglePlayerServer.robotLevels = new int[] {2,2,2,2};
				}
			}

		
			_model.bluetoothManager.onGameCommand = delegate(string cmdName, object message, int playerID) {
				if (cmdName == "bt_game_ready") {
					// MARK THE PLAYER AS READY
					Dictionary<int, BTDevice> devices = _model.bluetoothManager.getAllDevices();
					BTDevice device = devices[playerID];
					device.ready = true;

					// CHECK IF ALL PLAYERS ARE READY
					int readyDevices = 0;
					foreach (KeyValuePair<int, BTDevice> entry in devices) {
						if (entry.Value.ready)
							readyDevices++;
					}

					if (readyDevices == devices.Count) {
						if (restore) {
							StartCoroutine(RestoreTheGame(savedGame));
						} else {
							_singlePlayerController.startGame();
						}
					}
					return;
				}
				// COMMAND RECEIVED . Tell the single player server to handle it
				if (Scenes.getParam("iHost") == "true") {
					_singlePlayerController.handleCommand(playerID, cmdName, (OutPacketMessage) message);	
				} else {
					_commandHandler.handleCommand(cmdName, (Message) message, 1);
				}

			};

			_model.bluetoothManager.onDisconnect = delegate() {
				if (Scenes.getParam("iHost") == "true") {
					leaveGame();
					PlayerPrefs.SetString("savedBTGame1", _singlePlayerController.save());

				}


				if (!gameOver) {
					PopupManager.instance.ShowPopup(Texts.inst.get("Bluetooth connection dropped. The game was saved"), (buttonIndex)=>{
						Scenes.Load("InitScene", "showAds", "true");
					});
				}
			};

			if (Scenes.getParam("iHost") == "true") {
			
				// YOU ARE THE SERVER
				_model.selfPlayerInfo.id = SinglePlayerServer.PLAYER_ID;
				_model.selfPlayerInfo.nickname = playerName;
				Dictionary<int, BTDevice> devices = _model.bluetoothManager.getAllDevices(false);

			

				if (restore) {
					// SAVED GAME
					devices[SinglePlayerServer.PLAYER_ID].name = _model.selfPlayerInfo.nickname;

					_singlePlayerController = new SinglePlayerController(false, true, _commandHandler, 
						0, savedGame.numRobots, 0,
						false, false, false, 
						false, false, false, false,
						0, 0);
					_singlePlayerController.setBluetoothPlayers(devices);

					if (_model.selectedPawn.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;

					if(_model.selectedDice.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.dice = _model.selectedDice;


					
					_model.bluetoothManager.sendToParticipants("bt_game_starting", new BluetoothGameStarting(_model.gameType));

				} else {

					// NEW GAME
					devices[SinglePlayerServer.PLAYER_ID].name = _model.selfPlayerInfo.nickname;

					_singlePlayerController = new SinglePlayerController(false, true, 
						_commandHandler, devices.Count, btAddRobots, startMoney,
						rentInJail, parkingPays, preboughtLands, 
						fastMode, speedDice, auctionMode, useStratCards,
						capitalWin, rentalWin);

					_singlePlayerController.setBluetoothPlayers(devices);

					if (_model.selectedPawn.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.pawn = _model.selectedPawn;

					if(_model.selectedDice.Length > 0 && _singlePlayerController.self != null && _singlePlayerController.self.extras != null)
						_singlePlayerController.self.extras.dice = _model.selectedDice;

					
					_model.bluetoothManager.sendToParticipants("bt_game_starting", new BluetoothGameStarting(_model.gameType));
				}
			} else {


				// YOU ARE CLIENT. ONLY DISABLE SAVE BUTTON
				saveButton.interactable = false;
				_model.bluetoothManager.sendToServer("bt_game_ready", new BluetoothGameReady());
			}
		} else {

			if (Scenes.getParam("isWatch") == "true") {
				_model.watchConnection.RegisterPacketHandler(Commands.GAME, onGameCommand);
				Ready watcherReady = new Ready(_model.roomID, new Oblalin.Server.Extras());
				watcherReady.roomID = _model.roomID;
				_model.watchConnection.Send("add_watcher", watcherReady);
				gameInited = true;
				return;
			}

			_model.roomID = Utils.parseInt(Scenes.getParam("roomID"));
			Ready ready = new Ready(_model.roomID, new Oblalin.Server.Extras());
			if (PlayerPrefs.GetString("selectedPawn", string.Empty).Length > 0)
				ready.extras.pawn = PlayerPrefs.GetString("selectedPawn", string.Empty);

			if (PlayerPrefs.GetString("selectedDice", string.Empty).Length > 0)
				ready.extras.dice = PlayerPrefs.GetString("selectedDice", string.Empty);

			
			if (Scenes.getParam("isRestore") == "true")
				ready.roomID = _model.roomID;

			Utils.trace("[READY] roomID: " + _model.roomID);

			if (_model.connection != null)
			{
				_model.connection.RegisterPacketHandler(Commands.GAME, onGameCommand);
				_model.connection.Send("ready", ready);
			}
			else
			{
				Utils.trace("[READY] NO CONNECTION");
			}
		}
		gameInited = true;

	}

	void stopIntroMusic() {
		GameObject intro = GameObject.Find("IntroMusic");
		Destroy(intro);
	}






	IEnumerator RestoreTheGame(GameState state) {
		yield return new WaitForSeconds(1);
		lastDice1Value = state.dice1Value;
		lastDice2Value = state.dice2Value;
		_singlePlayerController.restoreGame(state);
	}

	public IEnumerator GetServerLogAndReport(string problem) {
		if (_model.connection != null && _model.mode == ModelLocator.MULTIPLAYER) {
			_model.connection.SendGame("get_log", _model.roomID);
		}

		yield return new WaitForSeconds(4);
		_model.reportProblem(problem);
	}

	IEnumerator ShowInitSceneDelayed() {
		
		yield return new WaitForSeconds(2);
		Scenes.Load("InitScene", "showAds", "true");
	}


	IEnumerator StartTheGame() {
		yield return new WaitForSeconds(1);
		_singlePlayerController.startGame();
	}


	/////////////////////////////////
	// EVENT HANDLERS
	/////////////////////////////////

	void onSeatOutRejoin() {
		_model.seatIn();
		if (seatOutPanel != null)	seatOutPanel.SetActive(false);
	}


	void onBuildClick(Button target) {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		if (hasActivePanels(true)) {
			return;
		}


		cancelFastPlay();
		if (strategyCards)
			strategyCardsHolder.SetActive(false);
		
		if(_model.player != null && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && canBuild) {
			if (tutorialMode && !target.interactable) {
				return;
			}


                    showBuildOrSellPanel(true, buildOnLands);
                    if(tutorialMode) {
                        tutorial.onBuild(buildSellPanel);
                    }

		} else {
            PopupManager.instance.ShowPopup(Texts.inst.get("You must own all properties of same color in order to build houses or hotels"));

		}
	}

	void onSellClick() {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		cancelFastPlay();
		if (strategyCards)
			strategyCardsHolder.SetActive(false);
		
		showBuildOrSellPanel(false, sellOnLands);

		if(tutorialMode && tutorial != null) {
			tutorial.onSellMortRedeemClick();
		}
	}

	void onMortgageClick() {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		cancelFastPlay();
		if (strategyCards)
			strategyCardsHolder.SetActive(false);
		
		showMortageOrUnmortagePanel (true, mortageAvailableLands);

		if(tutorialMode && tutorial != null) {
			tutorial.onSellMortRedeemClick();
		}
	}

	void onRedeemClick() {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		cancelFastPlay();
		if (strategyCards)
			strategyCardsHolder.SetActive(false);
		
		showMortageOrUnmortagePanel (false, unmortageAvailableLands);

		if(tutorialMode && tutorial != null) {
			tutorial.onSellMortRedeemClick();
		}
	}


	void onTravelClick() {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		cancelFastPlay();
		showTravelPanel(travelAvailableLands);
	}


	void onPlayerPanelClick(Image target) {
		tradeButtons.SetActive(false);
		optionsMenu.SetActive(false);

		string viewID = target.transform.name;
		PlayerVO player = getPlayerByViewID(viewID);

		if(player != null) {
			CardVO[] properties = getPlayerProperties(player.playerID);
			if(properties.Length > 0) {
				inventoryPanel.SetActive(true);
				InventoryMono inventoryMono = inventoryPanel.GetComponent<InventoryMono>();
				inventoryMono.invalidate(properties, player);
			}
		}
	}

	/// <summary>
	/// Shows the panel for mortgaging or unmortgaging a property.
	/// If we are in mortgage mode, the UI shows all player's properties (lands, stations and companies) that are not mortgaged.
	/// If we are in unmortgage mode, the UI shows all player's mortgaged properties.
	/// When we click on a land, it checks if we can pay the mortage (mortgage) or the debt (unmortage) in the BoxMono and takes the appropiate action.
	/// </summary>
	/// <param name="isMortgage">If set to <c>true</c> show the mortgage panel; if set to <c>false</c> show the unmortage panel.</param>
	/// <param name="properties">Properties : list of properties to be shown (those to be mortgaged or unmortgaged).</param>
	public void showMortageOrUnmortagePanel(bool isMortgage, string[] properties) {

		if(mortgageRedeemPanel.activeSelf)
		{
			return;
		}
        

		mortgageRedeemPanel.SetActive(true);

		mortgageRedeemPanel.transform.Find ("Panel/TitleText").GetComponent<Text> ().text = isMortgage ? Texts.inst.get("MORTGAGING") : Texts.inst.get("UNMORTGAGING");
		mortgageRedeemPanel.transform.Find ("Panel/Text").GetComponent<Text> ().text = isMortgage ? Texts.inst.get("TO MORTAGE CLICK ON A FLASHING LAND") : Texts.inst.get("TO UNMORTAGE CLICK ON A RED LAND");

		mortgageRedeemPanel.transform.Find ("Panel").gameObject.SetActive (forSalePanel.activeSelf || auctionPanel.activeSelf ? false : true);
	
		disableLands();

		if(isMortgage) {
			disableAllAction();
			mortageEnabled = true;
		} else {
			disableAllAction();
			unmortageEnabled = true;
		}

		enableSomeLands(properties);
	}

	/// <summary>
	/// Enables the travel.
	/// </summary>
	/// <param name="properties">Properties : list of player's stations to travel to.</param>
	public void showTravelPanel(string[] properties) {

		if(travelPanel.activeSelf)
			return;

		travelPanel.SetActive(true);
		travelButton.SetActive(false);

		travelPanel.transform.Find ("Panel/TitleText").GetComponent<Text> ().text = Texts.inst.get("TRAVEL");
		travelPanel.transform.Find ("Panel/Text").GetComponent<Text> ().text = Texts.inst.get("SELECT ONE OF YOUR STATIONS TO TRAVEL TO");

		disableLands();

		disableAllAction();
		travelEnabled = true;

		enableSomeLands(properties);
	}


	/// <summary>
	/// Enables the show or sell panel.
	/// If we are in build mode, the UI shows all player's complete set properties (same color or station set), excluding the those with hotels built on them.
	/// If we are in sell mode, the UI shows all player's complete set properties (same color or station set), excluding the those not wiht houses or hotels built on them.
	/// When we click on a land, it checks if you can build or sell in the BoxMono and takes the appropiate action.
	/// </summary>
	/// <param name="isBuild">If set to <c>true</c> a build panel.</param>
	/// <param name="lands">Lands.</param>
	public void showBuildOrSellPanel(bool isBuild, string[] lands) {

		if(buildSellPanel.activeSelf)
		{
			return;
		}

		buildSellPanel.SetActive (true);


		buildSellPanel.transform.Find ("Panel/TitleText").GetComponent<Text> ().text = isBuild ? Texts.inst.get("BUILDING") : Texts.inst.get("SELLING");
		buildSellPanel.transform.Find ("Panel/Text").GetComponent<Text> ().text = isBuild ? Texts.inst.get("TO BUY A HOUSE OR HOTEL - CLICK ON FLASHING LAND") : Texts.inst.get("TO SELL A HOUSE OR HOTEL - CLICK ON FLASHING LAND");

		disableLands();

		buildSellPanel.transform.Find ("Panel").gameObject.SetActive (forSalePanel.activeSelf || auctionPanel.activeSelf ? false : true);

		if (isBuild) {
			disableAllAction();
			buildEnabled = true;
		} else {
			disableAllAction();
			sellEnabled = true;
		}

		enableSomeLands(lands);
	}




	private void disableLands() {
		Color32 darkFlat = new Color32(0x50, 0x50, 0x50, 255);
		Color32 whiteFlat = new Color32(0xFF, 0xFF, 0xFF, 255);

		boardCenter.GetComponent<Renderer>().material.color = _model.gameType == "HelloweenBoard" ? whiteFlat : darkFlat;

		for(int i = 0; i < boxes.Length; ++i ) {
            GameObject box = boxes[i];
			bool disabled = box.GetComponent<BoxMono> ().disabled;
			if(! disabled) {
				box.GetComponent<BoxMono> ().disabled = true;
				box.GetComponent<Renderer>().material.color = darkFlat;
			}
		}
	}

    public void enableLands() {
        UnityEngine.Debug.Log("enable lands");
        Color32 lightFlat = new Color32(0xA6, 0xA6, 0xA6, 255);
        boardCenter.GetComponent<Renderer>().material.color = lightFlat;

        for (int i = 0; i < boxes.Length; ++i)
        {
            GameObject box = boxes[i];
            bool disabled = box.GetComponent<BoxMono>().disabled;
            if (disabled)
            {
                box.GetComponent<BoxMono>().disabled = false;
                box.GetComponent<Renderer>().material.color = lightFlat;
            }
        }
    }

	private void enableSomeLands(string[] lands) {


        for (int i = 0; i < boxes.Length; ++i) {
			GameObject box = boxes[i];

			if (Array.IndexOf(lands, "land" + i) != -1) {
				box.GetComponent<Renderer>().material.color = new Color32(0xA6, 0xA6, 0xA6, 255);
				box.GetComponent<BoxMono>().disabled = false;
			}
		}
	}

	private void disableAllAction() {
		buildEnabled 	= false;
		sellEnabled 	= false;
		mortageEnabled 	= false;
		unmortageEnabled = false;
		travelEnabled 	= false;
		hitEnabled 		= false;
		olympicsSelectionEnabled = false;
		lightingSelectionEnabled = false;
		trapSelectionEnabled = false;
		bedSelectionEnabled = false;
		strategyLandSelectionEnabled = false;
	}



	void onBuildSellCloseClick(Image target = null) {
		if (buildSellPanel.activeSelf) {
			buildSellPanel.SetActive(false);
			Utils.FindInactiveGameObject(buildSellPanel.transform.Find ("Panel").gameObject, "ClosePointerHelp").gameObject.SetActive(false);

			enableLands();
			disableAllAction();

			Oblalin.server.AchievementsManager.getInstance().checkHousesHotels(propertyCards);

			if(tutorialMode && tutorial != null) {
				tutorial.onBuildFinished();
			}
		}
	}


	void onMortRedeemCloseClick(Image target = null) {
		if(mortgageRedeemPanel.activeSelf)
		{
			mortgageRedeemPanel.SetActive(false);



			enableLands();
			disableAllAction();


		}
	}
	void onTravelCloseClick(Image target = null) {

		if(travelPanel.activeSelf)
		{
			travelPanel.SetActive(false);



			enableLands();
			disableAllAction();
		}
	}

	void onLandPanelClose(Image target = null) {
		landInfoPanel.SetActive(false);
	}

	public void animateMoney(PlayerVO player, int differenceMoney) {
		string assetsName = differenceMoney >= 0 ? "MoneyPlus" : "MoneyMinus";
		GameObject moneyObject = (GameObject) Instantiate(Resources.Load ("Prefabs/" + assetsName));
		int amount = System.Math.Abs(differenceMoney);
		moneyObject.GetComponentInChildren<Text>().text = differenceMoney >= 0 ? "+ $" + amount : "- $" + amount;
		moneyObject.transform.position = new Vector3(0, 0, 0);

		if (!playerViews.ContainsKey(player.viewID)) {
			Utils.trace("[ERROR] unable to find player " + player.viewID + " id:" + player.playerID + "num views:" + playerViews.Count);
			Destroy(moneyObject);
			return;
		}
		GameObject view = playerViews[player.viewID];
		moneyObject.transform.SetParent (view.transform, false);
		moneyObject.GetComponent<RectTransform> ().offsetMin = new Vector2( 0, 0);
		moneyObject.GetComponent<RectTransform> ().offsetMax = new Vector2(0, 0);

		moneyObject.GetComponent<FadeMono>().FadeIn();
	}

	public void setPlayerMoney(PlayerVO player, int money, int rents) {
		if(!playerViews.ContainsKey(player.viewID)) {
			Utils.trace("[ERROR] Plr view not found: " + player.viewID);
			return;
		}
		GameObject playerView = playerViews[player.viewID];

		/// SET THE MONEY
		Text moneyText = playerView.transform.Find("MoneyText").GetComponent<Text>();

		moneyText.color = money >= 100 ? new Color32(255, 255, 255, 255) : new Color32(255, 0, 0, 255);
		moneyText.text = money + "";

		/// SET THE RENTS
		GameObject rentTextContainer = Utils.FindInactiveGameObject(playerView, "RentalsText");
		GameObject rentImageContainer= Utils.FindInactiveGameObject(playerView, "RentalImage");

		rentTextContainer.SetActive (rentalWin > 0);
		rentImageContainer.SetActive (rentalWin > 0);

		if(rentalWin > 0) {
			Text rentText = playerView.transform.Find("RentalsText").GetComponent<Text>();
			rentText.text = rents + "";
		}
	}


	public void playParticle(PlayerVO player) {
		if (!playerPawns.ContainsKey(player.colorID)) {
			Utils.trace("[ERROR] PLAYER PAWN NOT FOUND color::" + player.colorID);
			return;
		}

		GameObject playerPawn = player.pawnID == string.Empty || player.pawnID == null ? playerPawns[player.colorID] : playerPawns[player.pawnID];
		cashParticle.transform.position = playerPawn.transform.position;

		cashParticle.GetComponent<ParticleSystem>().Stop();
		cashParticle.GetComponent<ParticleSystem>().Play();
		SoundUtils.instance.playSound(SoundUtils.COIN_DROP, 0, -1);
	}

	public void playTornado(int landID) {
		if(cells != null && cells[landID] != null) {
			tornadoParticle.transform.position = cells[landID].transform.position;

			tornadoParticle.GetComponent<ParticleSystem>().Stop();
			tornadoParticle.GetComponent<ParticleSystem>().Play();
		}
	}

	public void setOlympics(int landID) {
		if(cells != null && cells[landID] != null) {
			Vector3 pos = cells[landID].transform.position;
			Vector3 olympicsPos = new Vector3(pos.x, pos.y, pos.z);

			if(landID >= 20 && landID <= 30) {
                olympicsPos.y -= 1.6f;
			}

			olympics.transform.position = olympicsPos ;
			olympics.SetActive(true);

			SoundUtils.instance.playSound(SoundUtils.OLYMPICS, 0, -1);

			iTween.RotateBy(olympics, iTween.Hash("z", 3));
		}
	}







}
