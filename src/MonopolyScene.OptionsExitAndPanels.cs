/*
 * Handles the Monopoly table's options menu, chat, leaving and saving, the popup panels for rent,
 * mortgage, trade and pass-to-player, and the house and hotel models on the board. Leaving a table
 * runs onClose, then exitSP, exitMP or exitBluetooth; each of these calls leaveGame and then loads
 * the next scene. Saved games are PlayerPrefs strings under one key per mode, and an empty string
 * clears a saved game. Several panels are filled by looking up child objects by path, so the
 * prefab hierarchy must keep those names. hasActivePanels guards trade entry so that a trade panel
 * does not open over another open panel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Oblalin.Client;
using Oblalin.Model;
using UnityEngine.SceneManagement;
using FireSocket;
using Newtonsoft.Json;
using UnityEngine.UI;
using FireSocket.Packets;
using Elnovex;

public partial class MonopolyScene : OblalinMonoBehaviour {
	/// <summary>
	/// Sets the pawn's local rotation from its prefab name, using one angle set for the 2D board
	/// and another for the 3D board. A name with no case leaves the rotation as it is. For example,
	/// "palm" gets (56,0,0) in 2D and (89.98,0,0) in 3D.
	/// </summary>
	private void updatePawnView (GameObject pawn, bool is2D) {
		string pawnPrefabID = pawn.name;
		switch (pawnPrefabID) {
		// The six coloured pawns share one rule: they tilt 335 degrees on X in 2D and stand at 0
		// in 3D.
		case "Pawn Blue":
		case "Pawn Green":
		case "Pawn Pink":
		case "Pawn Yellow":
		case "Pawn Orange":
		case "Pawn Grey":
			pawn.transform.localEulerAngles = new Vector3(is2D ? 335 : 0, 0, 0);
			break;
		case "palm":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (56, 0, 0) : new Vector3 (89.98f, 0, 0);
			break;
		case "devil":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (337, 177, 2.6f) : new Vector3 (294.4f, 205.6f, 332.2f);
			break;
		case "skull":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (310, 189, 0) : new Vector3 (285, 270, 270);
			break;
		case "pisa":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (70, 0, 0) : new Vector3 (81.23f, 0, 0);
			break;
		case "smile":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (341, 178, 354) : new Vector3 (305, 178, 354);
			break;
		case "chip":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (62, 0, 0) : new Vector3 (89.98f, 0, 0);
			break;
		case "eifell":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (49.4f, 5.96f, 5.96f) : new Vector3 (78, 0, 0);
			break;
		case "football":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (350, 252.6f, 311) : new Vector3 (285, 270, 270);
			break;
		case "beer":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (62, 0, 0) : new Vector3 (81.23f, 90, 90);
			break;
		case "heels":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (62, 0, 0) : new Vector3 (89.98f, 0, 0);
			break;
		case "horse":
			pawn.transform.localEulerAngles = is2D ? new Vector3 (0, -90, -60) : new Vector3 (0, -90, -90);
			break;
		}
	}

	/// <summary>
	/// Does nothing while the chat panel is hidden. Otherwise it snaps the chat scroll view to its
	/// bottom, because a normalized vertical position of 0 is the bottom in Unity's ScrollRect.
	/// </summary>
	public void updateChatScroll() {
		if (!chatPanel.activeSelf) return;
		ScrollRect scrollRect = chatPanel.transform.Find("YellowPanel/AreaInputField").GetComponent<ScrollRect>();
		scrollRect.verticalNormalizedPosition = 0.0f;
	}

	/// <summary>
	/// Sends the typed text as a room_message and clears the field. An empty message, or one longer
	/// than Config.CHAT_MESSAGE_MAX, returns without sending and keeps the text.
	/// </summary>
	public void onChatSendClick() {
		Utils.trace("[INFO]ChatSend");
		InputField inputField = chatPanel.transform.Find("YellowPanel/InputField").GetComponent<InputField>();
		if (inputField.text.Length == 0) return;
		if (inputField.text.Length > Config.CHAT_MESSAGE_MAX) return;
		sendGame("room_message", new ChatRoomRequestCmd(inputField.text));
		inputField.text = string.Empty;
		// On Windows builds, if Enter was pressed this frame, the input field is selected and
		// clicked again so the player can keep typing. Any exception from this refocus step is
		// caught and ignored.
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			bool returnWasPressed = (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown("return"));
			if (EventSystem.current == null || !returnWasPressed) return;
			try {
				EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
				inputField.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(EventSystem.current));
			}
			catch (System.Exception) {
				
			}
		}
	}

	/// <summary>
	/// A slider value of exactly 1 turns chat on, and the value is stored as an int under
	/// chatEnabled. Turning chat off while the panel is open also clears the shown text and
	/// replaces chatMessages with a new empty list.
	/// </summary>
	void onChatOnOffChange(Slider slider, float value) {
		chatEnabled = value == 1.0f;
		PlayerPrefs.SetInt("chatEnabled", (int)value);
		if (chatPanel.activeSelf && value == 0 ) {
			Text chatMessagesTXT = chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
			chatMessagesTXT.text = string.Empty;
			chatMessages = new List<string>();
		}
	}

	/// <summary>
	/// Passes the current hasMusic value as the mute argument, so muteMusic receives true while
	/// hasMusic is true.
	/// </summary>
	void onMusicClick(Button target) {
		SoundUtils.instance.muteMusic(SoundUtils.instance.hasMusic);
	}
	/// <summary>
	/// Toggles sound effects by passing the opposite of the current isMute.
	/// </summary>
	void onFXClick (Button target) {
		SoundUtils.instance.mute(!SoundUtils.instance.isMute);
	}

	/// <summary>
	/// Hides the options menu, then shows the bug report panel and calls its onShow with true.
	/// </summary>
	void onBugClick () {
		optionsMenu.SetActive(false);
		bugPanel.SetActive(true);
		BugReportPanelMono script = Utils.FindInactiveGameObject(bugPanel, "YellowPanel").GetComponent<BugReportPanelMono>();
		script.onShow(true);
	}	
	/// <summary>
	/// Hides the options menu, then shows the cast panel and calls its onShow.
	/// </summary>
	void onCastClick () {
		optionsMenu.SetActive(false);
		castPanel.SetActive(true);
		CastPanelMono script = Utils.FindInactiveGameObject(castPanel, "YellowPanel").GetComponent<CastPanelMono>();
		script.onShow();
	}

	/// <summary>
	/// The options menu is hidden even when the guest check below stops the panel from opening.
	/// </summary>
	void onExtrasClick () {
		optionsMenu.SetActive(false);
		// An IndexOf result of 0 means the nickname starts with "Guest". Such players get a popup
		// instead of the extras panel, except when Config.OS is "apple".
		if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS != "apple") {
			ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Guests cant access profile menu. Please register"));
			return;
		}
		extrasPanel.SetActive(true);
		// The panel's Position2D is given is3DView before updateCoins runs.
		Position2D position  = Utils.FindInactiveGameObject(extrasPanel, "YellowPanel").GetComponent<Position2D>();
		position.setView(is3DView);

		ExtrasPanelMono script = extrasPanel.transform.Find("YellowPanel").GetComponent<ExtrasPanelMono>();
		script.updateCoins();
	}

	/// <summary>
	/// Guest players on android do not get the coins panel.
	/// </summary>
	void showCoinsPanel () {
		if (_model.selfPlayerInfo.nickname.IndexOf("Guest") == 0 && Config.OS == "android") return;
		coinsPanelCanvas.SetActive(true);
	}

	/// <summary>
	/// In single-player and pass modes, a finished game exits at once, and an unfinished one asks
	/// for confirmation first. exitSP then saves the game.
	/// </summary>
	public void onClose () {
		if (_model.mode == ModelLocator.SINGLE_PLAYER || _model.mode == ModelLocator.PASS_TO_PLAYER) {
			if (gameOver) {
				exitSP();
			} else {
				ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Are you sure you want to leave the table ?") + " " + Texts.inst.get("The game will be saved!"), Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndex) {
					if (buttonIndex == 0) {
						exitSP();
					}
				});
			}
		} else {
			// A spectator leaves by detaching from the watch connection. The GAME handler and the
			// disconnect callback are removed before Disconnect, and the connection field is set
			// to null, so nothing is still attached to it. No leave message is sent on this path.
			if (Scenes.getParam("isWatch") == "true" && _model.watchConnection != null) {
				_model.watchConnection.DeregisterPacketHandler(Commands.GAME);
				_model.watchConnection.onDisconnectCallback = null;
				_model.watchConnection.Disconnect(false, false);
				_model.watchConnection = null;
				Scenes.Load ("InitScene", "showAds", "true");
				return;
			}

			// After game over, multiplayer and Bluetooth games exit without asking. Any other mode
			// falls through to the confirmation below.
			if (gameOver) {
				if (_model.mode == ModelLocator.MULTIPLAYER) {
					exitMP();
					return;
				} else if (_model.mode == ModelLocator.BLUETOOTH) {
					exitBluetooth();
					return;
				}
			}

			// The warning depends on the game. A two-player non-Bluetooth game gets " You will
			// lose the game!", a Bluetooth game gets "The game will end for everyone", and, for
			// example, a three-player online game gets no extra text.
			var warningText = (players.Count == 2 && _model.mode != ModelLocator.BLUETOOTH) ? " " + Texts.inst.get("You will lose the game!") : (_model.mode == ModelLocator.BLUETOOTH)? Texts.inst.get("The game will end for everyone") : string.Empty;
				
			ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Are you sure you want to leave the table ?") + " " + warningText, Texts.inst.get("Yes"), Texts.inst.get("No"), delegate(int buttonIndex) {
				if (buttonIndex == 0) {
					if (_model.mode == ModelLocator.BLUETOOTH) {
						exitBluetooth();
					}
					else exitMP();
				}
			});
		}
	}

	/// <summary>
	/// Only an unfinished game is saved. A Bluetooth game is saved only by the host, pass mode
	/// writes savedPassGame1, and single player writes savedGame1. The confirmation popup appears
	/// only when one of these branches ran.
	/// </summary>
	void onSaveClick () {
		optionsMenu.SetActive(false);
		bool saved = false;
		// This Bluetooth branch also needs _singlePlayerController to be non-null.
		if (_singlePlayerController != null && _model.mode == ModelLocator.BLUETOOTH && Scenes.getParam("iHost") == "true" && !gameOver) {
			PlayerPrefs.SetString("savedBTGame1", _singlePlayerController.save());
			saved = true;
		}
		else if (_model.mode == ModelLocator.PASS_TO_PLAYER && !gameOver) {
			PlayerPrefs.SetString("savedPassGame1", _singlePlayerController.save());
			saved = true;
		}
		else if (_model.mode == ModelLocator.SINGLE_PLAYER && !gameOver) {
			PlayerPrefs.SetString("savedGame1", _singlePlayerController.save());
			saved = true;
		}
		if (saved) {
			ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get ("The game was saved!"));
		}
	}

	/// <summary>
	/// An unfinished game is saved under its mode's key before leaving. A finished one has that key
	/// set to an empty string, which removes the resumable save. leaveGame runs after the save, and
	/// InitScene is loaded last.
	/// </summary>
	void exitSP () {
		Utils.trace ("[ON CLOSE SP]");
		if (!gameOver) {
			if (_singlePlayerController != null) {
				if (_model.mode == ModelLocator.PASS_TO_PLAYER) {
					PlayerPrefs.SetString ("savedPassGame1", _singlePlayerController.save ());
				} else {
					PlayerPrefs.SetString ("savedGame1", _singlePlayerController.save ());
				}
			}
		} else {
			if (_model.mode == ModelLocator.PASS_TO_PLAYER) {
				PlayerPrefs.SetString ("savedPassGame1", string.Empty);
			} else {
				PlayerPrefs.SetString ("savedGame1", string.Empty);
			}
		}
		leaveGame ();
		Scenes.Load("InitScene", "showAds", "true");
	}

	/// <summary>
	/// After leaveGame, multiplayer returns to LoggedLobbyScene. Any other mode that reaches this
	/// method goes to InitScene.
	/// </summary>
	void exitMP () {
		Utils.trace ("[ON CLOSE MP]");
		leaveGame ();
		string sceneName = _model.mode == ModelLocator.MULTIPLAYER ? "LoggedLobbyScene" : "InitScene";
		Scenes.Load(sceneName, "showAds", "true");
	}

	/// <summary>
	/// Stops music and sets EasyTimer's view index back to 0, then does the clean-up for the
	/// current mode. Single-player and pass modes call leave on the local controller if it exists.
	/// </summary>
	void leaveGame () {
		SoundUtils.instance.stopMusic();

		EasyTimer.CurrentViewIndex = 0;
		if (_model.mode == ModelLocator.SINGLE_PLAYER || _model.mode == ModelLocator.PASS_TO_PLAYER) {
			if (_singlePlayerController != null) {
				_singlePlayerController.leave ();
			}
		} else if (_model.mode == ModelLocator.BLUETOOTH) {
			// In Bluetooth mode only the host calls leave on the local controller. Every player
			// then destroys the bluetooth manager and returns early.
			if (Scenes.getParam("iHost") == "true") {
				_singlePlayerController.leave();
			}
			_model.bluetoothManager.destroy();
			return;
		} else {
			// Online modes send a leave packet with the room ID. A multiplayer game with no
			// connection only logs a warning.
			if (_model.connection != null) {
				_model.connection.Send("leave", new Leave(_model.roomID));
			} else if (_model.mode == ModelLocator.MULTIPLAYER) {
				Utils.trace("[WARNING] leave::unable to send leave - no connection");
			}
		}
	}

	/// <summary>
	/// leaveGame runs first. After that, the host of an unfinished game writes the save to
	/// savedBTGame1, and a finished game clears that key. The scene change goes through the
	/// ShowInitSceneDelayed coroutine instead of loading at once.
	/// </summary>
	void exitBluetooth() {
		leaveGame();
		
		if (!gameOver) {
			if (Scenes.getParam("iHost") == "true") {
				PlayerPrefs.SetString("savedBTGame1", _singlePlayerController.save());
			}
		} else {
			PlayerPrefs.SetString("savedBTGame1", string.Empty);
		}

		StartCoroutine(ShowInitSceneDelayed());
	}

	private void onPassToPlayerOK() {
		passToPlayerPanel.SetActive(false);
	}

	/// <summary>
	/// Looks up UniShare on the object named "Scripts". When the component is there, the share text
	/// is cleared before the screenshot share is started.
	/// </summary>
	void onGameOverShareClick () {
		UniShare uniShare = GameObject.Find("Scripts").GetComponent<UniShare>();
		if (uniShare != null) {
			uniShare.ShareText = string.Empty;
			uniShare.TakeScreenshotAndShare();
		}
	}

	/// <summary>
	/// removePanels runs first, so this panel replaces any open panels. Then the owner's name and
	/// pawn are shown, and "mortgaged" or "unmortgaged" is chosen from isMortgage.
	/// </summary>
	public void showMortagePanel (PlayerVO owner, int landID, bool isMortgage) {
		Utils.trace ("[INFO]showMortagePanel -> removePanels()");
		removePanels ();
		playerMortgagedPanel.SetActive(true);
		Position2D position  = Utils.FindInactiveGameObject(playerMortgagedPanel, "Panel").GetComponent<Position2D>();
		position.setView(is3DView);

		Text titleTXT = playerMortgagedPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		titleTXT.text = Texts.inst.get("MORTGAGE");

		Text actionTXT = playerMortgagedPanel.transform.Find("Panel/ActionText").GetComponent<Text>();
		actionTXT.text = Texts.inst.get(isMortgage?"mortgaged":"unmortgaged");

		Text ownerTXT = playerMortgagedPanel.transform.Find("Panel/OwnerText").GetComponentInChildren<Text>();
		ownerTXT.text = owner.username;

		Image pawnIMG = playerMortgagedPanel.transform.Find("Panel/PawnImage").GetComponentInChildren<Image>();
		// A player with an empty pawnID is shown with the default sprite for their colour, for
		// example default_ plus colorID. Otherwise the pawn's own sprite is loaded.
		if (owner.pawnID == string.Empty) {
			pawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/default_" + owner.colorID);
		} else {
			pawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/" + owner.pawnID);
		}

		GameObject landCardGO = playerMortgagedPanel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCardGO = playerMortgagedPanel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCardGO = playerMortgagedPanel.transform.Find("Panel/StationCard").gameObject;

		// The card is looked up by "land" plus the ID, so landID 5 looks up "land5". Exactly one
		// of the three card templates is turned on. Any type other than land or company uses the
		// station template, and its background shows the mortgaged look when isMortgage is true.
		CardVO card = getPropertyCardByID("land" + landID);
		if (card != null) {
			landCardGO.SetActive(card.type == "land");
			companyCardGO.SetActive(card.type == "company");
			stationCardGO.SetActive(card.type == "station");
			GameObject activeCardGO = card.type == "land" ? landCardGO : card.type == "company" ? companyCardGO : stationCardGO;
			Image cardBgIMG = activeCardGO.transform.Find("CardBG").GetComponent<Image>();
			cardBgIMG.sprite = Resources.Load<Sprite>(isMortgage ? "Images/panels/card_bg_mort" : "Images/panels/card_bg");
			setCardTexts(activeCardGO, card);
		} else {
			Utils.trace("[WARNING] unable to find card " + landID);
		}

		// HidePanelAfter is started with 2.3 seconds and this panel.
		StartCoroutine(HidePanelAfter(2.3f, playerMortgagedPanel));
	}

	/// <summary>
	/// Shows who pays rent to whom and how much, with each player's pawn sprite or colour default.
	/// </summary>
	public void showRentPanel (int rent, PlayerVO loser, PlayerVO winner) {
		rentPanel.SetActive(true);
		Position2D position  = Utils.FindInactiveGameObject(rentPanel, "Panel").GetComponent<Position2D>();
		position.setView(is3DView);
		Text titleTXT = rentPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		titleTXT.text = Texts.inst.get("RENT");

		Text orangeTXT = rentPanel.transform.Find("Panel/OrangeImage").GetComponentInChildren<Text>();
		orangeTXT.text = Texts.inst.get("RENT") + "  $" + rent;

		Text leftTXT = rentPanel.transform.Find("Panel/LeftUsernameImage").GetComponentInChildren<Text>();
		leftTXT.text = loser.username;

		Text rightTXT = rentPanel.transform.Find("Panel/RightUsernameImage").GetComponentInChildren<Text>();
		rightTXT.text = winner.username;

		Image leftPawnIMG = rentPanel.transform.Find("Panel/LeftPawnImage").GetComponent<Image>();
		if (loser.pawnID == string.Empty) {
			leftPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/default_" + loser.colorID);
		} else {
			leftPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/" + loser.pawnID);
		}
		Image rightPawnIMG = rentPanel.transform.Find("Panel/RightPawnImage").GetComponent<Image>();
		if (winner.pawnID == string.Empty) {
			rightPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/default_" + winner.colorID);
		} else {
			rightPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/" + winner.pawnID);
		}

		// The jail image appears only for zero rent when the winner's placeIndex is 10.
		GameObject jailGO = rentPanel.transform.Find("Panel/JailNoRentImage").gameObject;
		jailGO.SetActive(rent == 0 && winner.placeIndex == 10);

		// Rent of 200 or more hides the black cover and plays a particle effect on the loser. For
		// example, a rent of 150 keeps the cover and plays no particle, while a rent of 250
		// removes the cover and plays the particle.
		int magicRent = 200;
		rentPanel.transform.Find("BlackCoverImage").gameObject.SetActive(rent < magicRent);
		if (rent >= magicRent) {
			playParticle(loser);
		}

		// HidePanelAfter is given 3 seconds for this panel, which is longer than the mortgage
		// panel's 2.3 seconds.
		StartCoroutine(HidePanelAfter(3.0f, rentPanel));
	}
	/// <summary>
	/// A negative playerID returns before the panel is shown. Otherwise the panel shows the next
	/// player's pawn and name.
	/// </summary>
	public void showPassToPlayerPanel(PlayerVO player) {
		if (player.playerID < 0) return;
		passToPlayerPanel.SetActive(true);
		Position2D position  = Utils.FindInactiveGameObject(passToPlayerPanel, "Panel").GetComponent<Position2D>();
		position.setView(is3DView);
		Image playerPawnIMG = passToPlayerPanel.transform.Find("Panel/RightPawnImage").GetComponent<Image>();
		if (player.pawnID == string.Empty) {
			playerPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/default_" + player.colorID);
		} else {
			playerPawnIMG.sprite = Resources.Load<Sprite>("Images/pawns/" + player.pawnID);
		}

		Text playerNameTXT = passToPlayerPanel.transform.Find("Panel/RightUsernameImage").GetComponentInChildren<Text>();
		playerNameTXT.text = player.username;
	}

	/// <summary>
	/// Incoming offers are ignored while _model.seatedOut is true. When cards is null,
	/// propertyCards is used. The panel gets canFinish, finishSuccess and sendGame as the callbacks
	/// for finishing the trade.
	/// </summary>
	public void showTradePanel(PlayerVO offererPlayer, PlayerVO offeredPlayer, bool isOffer, bool isResult, List<CardVO> cards = null) {
		if (isOffer && _model.seatedOut) return;
		tradePanel.SetActive(true);
		TradePanel script = tradePanel.GetComponent<TradePanel>();
		cards = cards != null ? cards : propertyCards;
		script.show(isOffer, isResult, cards, offererPlayer, offeredPlayer, canFinish, finishSuccess, sendGame);
		// In tutorial mode, opening a trade that is not a result calls tradeOpened, and showing a
		// result calls tradeCompleted.
		if (tutorialMode && tutorial != null && !isResult) {
			tutorial.tradeOpened(script);
		} else if (tutorialMode && tutorial != null) {
			if (isResult) {
				tutorial.tradeCompleted();
			}
		}
	}



	/// <summary>
	/// Negative IDs are ignored. The material is swapped only when the box's mortgaged flag differs
	/// from the requested state. The flag is updated together with the material, only when the box
	/// has a Renderer and both materials are set.
	/// </summary>
	public void setMortage (int landID, bool isMortgaged) {
		if (landID < 0) {
			return;
		}

		if (boxes != null && boxes[landID] != null && mortgageMaterial != null && unmortgageMaterial != null) {
			BoxMono script = boxes[landID].GetComponent<BoxMono>();
			
			if (script != null && script.mortgaged != isMortgaged) {
				if (boxes[landID].GetComponent<Renderer>() != null) {
					boxes[landID].GetComponent<Renderer>().material = isMortgaged?mortgageMaterial:unmortgageMaterial;
					script.mortgaged = isMortgaged;
				}
			}
		}
	}

	/// <summary>
	/// Brings the house models on one land in line with numHouses and hasHotel. It adds a hotel,
	/// adds houses or hides houses, depending on what is already there. Any exception raised during
	/// the update is caught and dropped.
	/// </summary>
	public void setHouses (int landID, int numHouses, bool hasHotel) {
		try {

			// IDs below 0 or beyond the placeholder array are logged and skipped.
			if (landID < 0 || housePlaceholders == null || housePlaceholders.Length-1 < landID) {
				Utils.trace("[ERROR] unable to find house for land " + landID);
				return;
			}
			GameObject housesHolderGO = housePlaceholders[landID];
			if (housesHolderGO == null || housesHolderGO.transform == null) {
				Utils.trace ("[ERROR] unable to find house placeholder for land " + landID);
				return;
			}
			var numCurrentHouses = 0;
			// Only children named "House" whose HouseAnimMono has count set are counted as current
			// houses.
			foreach (Transform child in housesHolderGO.transform) {
				var houseAnimMono = child.GetComponent<HouseAnimMono>();
				if (houseAnimMono != null && houseAnimMono.count && child.gameObject.name == "House") {
					numCurrentHouses++;
				}
			}
			// A hotel is taken to be present only when the holder has exactly one child and that
			// child is named "Hotel".
			var hasHotelAlready = housesHolderGO.transform.childCount == 1 && housesHolderGO.transform.GetChild(0).gameObject.name == "Hotel";
			if ((hasHotel && !hasHotelAlready)) {
				foreach (Transform child in housesHolderGO.transform) {
					HouseAnimMono houseAnimMono =  child.GetComponent<HouseAnimMono>();
					if (houseAnimMono != null) {
						houseAnimMono.hide();
					}
				}
				
				// The new hotel is placed at x -3 inside the holder. Its show offset is 0 for
				// lands 10 and above and -1.5 below that, and its second argument is true on the
				// 2D board.
				GameObject houseGO = (GameObject)Instantiate (Resources.Load ("Prefabs/Hotel"));
				if (houseGO != null && houseGO.transform != null) {
					houseGO.name = "Hotel";
					HouseAnimMono houseAnimMono = houseGO.GetComponent<HouseAnimMono> ();
					if (houseAnimMono != null) {
						houseGO.transform.localPosition = new Vector3 (-3.0f, 0.0f, 0.0f);
						houseGO.transform.SetParent (housesHolderGO.transform, false);
						// Every existing child was hidden just above, before this hotel is shown.
						houseAnimMono.show (landID >= 10 ? 0.0f : -1.5f, !is3DView);
					}
				}
			}
			else if (!hasHotel && numCurrentHouses < numHouses) {
				// Going from a hotel back to houses first hides the hotel, which is the holder's
				// only child.
				if (hasHotelAlready) {
					var hotel = housesHolderGO.transform.GetChild(0).GetComponent<HouseAnimMono>();
					if (hotel != null) {
						hotel.hide();
					}
				}
				// New houses are laid out 2 units apart along negative x after the existing ones.
				// For example, with 2 houses present and numHouses 3, one house is added at x =
				// -(2+0)*2 = -4. Each one is named "House" so that later calls count it.
				var numHousesToAdd = numHouses - numCurrentHouses;
				Utils.trace("#setHouses Add "+numHousesToAdd+" houses to land:"+landID +" numHouses:"+numHouses+" num existing houses "+numCurrentHouses);
				var houseWidth = 2.0f;
				for (var i = 0; i < numHousesToAdd; i++) {
					GameObject houseGO = (GameObject)Instantiate (Resources.Load ("Prefabs/"+(!hasHotel?"House":"Hotel")));
					if (houseGO != null) {
						houseGO.name = "House";
						HouseAnimMono houseAnimMono = houseGO.GetComponent<HouseAnimMono> ();
						if (houseAnimMono != null) {
							var houseXPos = (numCurrentHouses + i) * houseWidth;
							houseGO.transform.localPosition = new Vector3 (-houseXPos, 0.0f, 0.0f);
							houseGO.transform.SetParent (housesHolderGO.transform, false);
							houseAnimMono.show ();
						}
					}
				}
			} 
			//Remove
			else if (!hasHotel && numCurrentHouses > numHouses) {
				var numHousesToRemove = numCurrentHouses - numHouses;
				Utils.trace("#setHouses Remove "+numHousesToRemove+" houses to land:"+landID +" numHouses:"+numHouses+" num existing houses "+numCurrentHouses);
				for (var i = 0; i < numHousesToRemove; i++) {
					// Houses are hidden from the last child backward. For example, with 3 children
					// and 2 to remove, indices 2 and then 1 are hidden. Math.Max keeps the index
					// at 0 or above.
					int houseIndex = Math.Max(0, (housesHolderGO.transform.childCount - 1) - i);
					if (houseIndex >= housesHolderGO.transform.childCount) {
						Utils.trace("[ERROR] requesting house index " + houseIndex);
						continue;
					}
					Transform house = housesHolderGO.transform.GetChild(houseIndex);
					if (house != null) {
					HouseAnimMono houseAnimMono =  house.GetComponent<HouseAnimMono>();
					if (houseAnimMono != null) {
						houseAnimMono.hide();
					}
					} else {
						Utils.trace("[ERROR] unable to hide house. i:"+i+" holder num childs:"+housesHolderGO.transform.childCount);
					}
				}
			}
		}
		catch (System.Exception) {
		}
	}

	
	
	/// <summary>
	/// Turns off fast play first. With more than two players it toggles a strip of player buttons.
	/// With exactly two, it opens the trade with the other player, unless another panel is already
	/// open.
	/// </summary>
	void onTradeClick () {
		cancelFastPlay();
		if (players.Count > 2) {
			tradeButtons.SetActive(!tradeButtons.activeSelf);
			if (tradeButtons.activeSelf) {
				// All five buttons are hidden first, then one is filled per eligible opponent in
				// the order of players. The local player and bankrupt players are skipped. For
				// example, with four players, self second and one other bankrupt, only
				// Player1Button and Player2Button are shown.
				tradeButtons.transform.Find("Player1Button").gameObject.SetActive(false);
				tradeButtons.transform.Find("Player2Button").gameObject.SetActive(false);
				tradeButtons.transform.Find("Player3Button").gameObject.SetActive(false);
				tradeButtons.transform.Find("Player4Button").gameObject.SetActive(false);
				tradeButtons.transform.Find("Player5Button").gameObject.SetActive(false);
				if (_model.player != null) {
					int playerIndex = 0;
					foreach (PlayerVO player in players) {
						if (player.playerID == _model.player.playerID || player.bancrpted) {
							continue;
						}
						playerIndex++;
						GameObject playerButtonGO = tradeButtons.transform.Find("Player" + playerIndex + "Button").gameObject;
						playerButtonGO.SetActive(true);
						playerButtonGO.GetComponentInChildren<Text>().text = player.username;

						Image iconIMG = playerButtonGO.transform.Find("IconImage").GetComponent<Image>();
						if (player.pawnID == string.Empty) {
							iconIMG.sprite = Resources.Load<Sprite>("Images/pawns/default_" + player.colorID);
						} else {
							iconIMG.sprite = Resources.Load<Sprite>("Images/pawns/" + player.pawnID);
						}

						Button btn = playerButtonGO.GetComponent<Button>();
						TradeButtonMono tradeButtonMono = playerButtonGO.GetComponent<TradeButtonMono>();
						tradeButtonMono.player = player;
						// hasListener makes sure each button gets its click listener only once,
						// even across many openings. The player field is set again on every
						// opening.
						if (!tradeButtonMono.hasListener) {
							tradeButtonMono.hasListener = true;
							Utils.addEventListener(btn, onTradePlayerSelected, EventTriggerType.PointerClick);
						}

					}
					if (tutorialMode) {
						tutorial.onTradeClick(tradeButtons);
					}
				}
			}
		} else {
			if (hasActivePanels(true)) return;
			if (strategyCards) {
				strategyCardsHolder.SetActive(false);
			}
			// The target is whichever of the first two players is not the local player.
			PlayerVO targetPlayer = _model.player.playerID == players[0].playerID ? players[1] : players[0];
			showTradePanel(_model.player, targetPlayer, false, false);
		}
	}

	/// <summary>
	/// Does nothing while another panel is open, or in tutorial mode when the button is not
	/// interactable. Otherwise it opens the trade, hides the button strip and posts a chat notice
	/// wrapped in "***".
	/// </summary>
	void onTradePlayerSelected (Button btn) {
		TradeButtonMono tradeButtonMono = btn.GetComponent<TradeButtonMono>();
		if (hasActivePanels(true)) return;
		
		if (tutorialMode && !btn.interactable) return;

		if (strategyCards) {
			strategyCardsHolder.SetActive(false);
		}
		showTradePanel(_model.player, tradeButtonMono.player, false, false);
		tradeButtons.SetActive(false);
		sendGame("room_message", new ChatRoomRequestCmd("***" + Texts.inst.get("starts trading with") + " " + tradeButtonMono.player.username + "***"));
	}

	/// <summary>
	/// nonSalePanelOpen covers every tracked panel except the for-sale and auction panels.
	/// includeAll adds those two as well.
	/// </summary>
	private bool hasActivePanels(bool includeAll = true) {
		var nonSalePanelOpen = tradePanel.activeSelf || rentPanel.activeSelf || chatPanel.activeSelf || coinsPanelCanvas.activeSelf || landBoughtPanel.activeSelf || strategyPanel.activeSelf || jailPanel.activeSelf || extrasPanel.activeSelf || buildSellPanel.activeSelf || playerMortgagedPanel.activeSelf || mortgageRedeemPanel.activeSelf || gameOverPanel.activeSelf || travelPanel.activeSelf;

		if (includeAll) {
			return nonSalePanelOpen || forSalePanel.activeSelf || auctionPanel.activeSelf;
		}
		return nonSalePanelOpen;
	}
	/// <summary>
	/// Closes the for-sale panel, then sends buy_land with no payload.
	/// </summary>
	void onBuyClick () {
		closeForSalePanel();
		sendGame("buy_land", null);
	}
	/// <summary>
	/// Resets the auction state before the bid panel opens. The highest bid and highestBidderID go
	/// back to 0, the local player becomes the current bidder, and the bid history starts empty for
	/// the land now on sale.
	/// </summary>
	void onAuctionClick () {
		closeForSalePanel();
		highestBid = 0;
		currentBidderID = _model.player.playerID;
		highestBidderID = 0;
		currentBidderUsername = _model.player.username;
		bidHistory = new List<BidItem>();
		showBidPanel(forSaleLandID);
	}
}
