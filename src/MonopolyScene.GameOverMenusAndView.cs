/*
 * Builds the end-of-game results panel, the rule-info menu and the switch between 2D and 3D board
 * views for the Monopoly scene. showGameOverPanel fills one slot per player in the order given,
 * highlights the leading value of each statistic and loads avatars asynchronously. setInfoMenu
 * dims icons for rules that are off and adds hover listeners that write each rule's name into a
 * sibling Subtext label. onViewClick flips the shared is3DView flag and setView applies it to
 * cameras, pawns, hotels and button layouts; showGameOverPanel also reads is3DView to place its
 * panel.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin;
using Oblalin.Client;
using Oblalin.Model;



public partial class MonopolyScene : OblalinMonoBehaviour {

	/// <summary>
	/// The stat arrays are indexed by slot position, the same index used into orderArray, so entry
	/// i of moneys, worths and the others must belong to the player whose ID is orderArray[i], and
	/// each array must be at least as long as the number of slots filled.
	/// </summary>
	public void showGameOverPanel (int[] orderArray, int[] moneys, int[] worths, 
			int[] doublesrolled, int[] jailvisits, int[] rentspaid, int[] rentsreceived, int playTimeSecs, bool isCapitalWin, bool isRentalWin)
	{
		gameOver = true;
		gameOverPanel.SetActive (true);
		// Places the inner panel to match the current view mode.
		Utils.FindInactiveGameObject(gameOverPanel, "Panel").GetComponent<Position2D> ().setView (is3DView);

		Text title = gameOverPanel.transform.Find ("Panel/TitleText").GetComponent<Text>();
		title.text = Texts.inst.get("GAME OVER");
		Text lobbyButtonText = gameOverPanel.transform.Find ("Panel/LobbyButton").GetComponentInChildren<Text>();
		lobbyButtonText.text = Texts.inst.get("LOBBY");
		(gameOverPanel.transform.Find ("Panel/Money")).GetComponent<Text> ().text = Texts.inst.get("Money");
		(gameOverPanel.transform.Find ("Panel/TotalWorth")).GetComponent<Text> ().text = Texts.inst.get("Net worth");
		(gameOverPanel.transform.Find ("Panel/DoublesRolled")).GetComponent<Text> ().text = Texts.inst.get("Doubles rolled");
		(gameOverPanel.transform.Find ("Panel/JailVisits")).GetComponent<Text> ().text = Texts.inst.get("Jail visits");
		(gameOverPanel.transform.Find ("Panel/RentsPaid")).GetComponent<Text> ().text = Texts.inst.get("Rents paid");
		(gameOverPanel.transform.Find ("Panel/RentsReceived")).GetComponent<Text> ().text = Texts.inst.get("Rents received");
		GameObject player1Slot = gameOverPanel.transform.Find ("Panel/Player1").gameObject;
		GameObject player2Slot = gameOverPanel.transform.Find ("Panel/Player2").gameObject;
		GameObject player3Slot = gameOverPanel.transform.Find ("Panel/Player3").gameObject;
		GameObject player4Slot = gameOverPanel.transform.Find ("Panel/Player4").gameObject;
		GameObject[] playerSlots = {player1Slot, player2Slot, player3Slot, player4Slot};

		GameObject player1Values = gameOverPanel.transform.Find ("Panel/Player1Values").gameObject;
		GameObject player2Values = gameOverPanel.transform.Find ("Panel/Player2Values").gameObject;
		GameObject player3Values = gameOverPanel.transform.Find ("Panel/Player3Values").gameObject;
		GameObject player4Values = gameOverPanel.transform.Find ("Panel/Player4Values").gameObject;
		GameObject[] playerValues = {player1Values, player2Values, player3Values, player4Values};
		// Slots 1 and 2 always stay visible; slot 3 needs at least three entries in orderArray and
		// slot 4 at least four, so a two-player game hides both extra rows.
		player3Slot.SetActive(orderArray.Length > 2);
		player4Slot.SetActive(orderArray.Length > 3);
		player3Values.SetActive(orderArray.Length > 2);
		player4Values.SetActive(orderArray.Length > 3);

		string playTime = Utils.secondsToHoursAndMinutes(playTimeSecs);
		(gameOverPanel.transform.Find ("Panel/PlayTimeText")).GetComponent<Text> ().text = Texts.inst.get("PLAY TIME") +": " + playTime;

		// The win-condition block appears only when at least one of the two win modes is on, and
		// each child shows only its own mode's target amount.
		GameObject panelRentCapitalWinObj = Utils.FindInactiveGameObject(gameOverPanel.transform.Find("Panel").gameObject, "RentCapitalWin");
		panelRentCapitalWinObj.SetActive(isCapitalWin || isRentalWin);
		Utils.FindInactiveGameObject(panelRentCapitalWinObj, "capitalWin").SetActive(isCapitalWin);
		Utils.FindInactiveGameObject(panelRentCapitalWinObj, "rentalWin").SetActive(isRentalWin);
		if (isCapitalWin){
			Utils.FindInactiveGameObject(panelRentCapitalWinObj, "capitalWin").GetComponentInChildren<Text>().text = "$" + capitalWin;
		}
		if (isRentalWin){
			Utils.FindInactiveGameObject(panelRentCapitalWinObj, "rentalWin").GetComponentInChildren<Text>().text = "$" + rentalWin;
		}

		// Clamped to four because only four slots exist in the panel; extra entries in orderArray
		// are ignored.
		for (int i = 0; i < Math.Min(orderArray.Length, 4); i++) {
			GameObject currPlayerSlot = playerSlots[i];
			int currPlayerID = orderArray[i];
			PlayerVO currPlayer = getPlayerByID(currPlayerID);
			// An unknown ID leaves that slot's name and avatar as they were in the prefab.
			if(currPlayer != null && currPlayerSlot != null) {
				(currPlayerSlot.transform.Find("UsernameText")).GetComponent<Text>().text = currPlayer.username;
				// A non-empty avatar string is treated as the address to download from.
				if (currPlayer.avatar != string.Empty) {
					Image avatarImg = currPlayerSlot.transform.Find ("Avatar/AvatarImage").GetComponent<Image>();
					WWWClient avatarReq = new WWWClient (this, currPlayer.avatar);
					// The callback runs when the download finishes, after this method has
					// returned; it captures avatarImg and builds a sprite covering the whole
					// texture with a centred pivot.
					avatarReq.OnDone = delegate(WWW www) {
						avatarImg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
					};
					avatarReq.Request ();
					avatarReq.Timeout = 8.0F;
				}
			}
			GameObject currPlayerValues = playerValues[i];
			if(currPlayer != null && currPlayerValues != null) {
				Text moneysText = currPlayerValues.transform.Find("MoneyValue").GetComponent<Text>();
				// Element 0 of the sorted result is taken as the top value, and every player equal
				// to it is highlighted, so ties all turn green. Example: moneys {500, 1200, 1200}
				// highlights slots 2 and 3, and slot 1 is shown in red.
				int[] sortMoneyValues = Utils.sortDescendingIntArray(moneys);
				moneysText.color = sortMoneyValues[0] != moneys[i] ? Color.red : Color.green;
				moneysText.text = "$ " +  moneys[i];
				Text worthsText = currPlayerValues.transform.Find("WorthValue").GetComponent<Text>();
				int[] sortWorthValues = Utils.sortDescendingIntArray(worths);
				// Unlike money, a non-leading net worth stays white rather than red.
				worthsText.color = sortWorthValues[0] != worths[i] ? Color.white : Color.green;
				worthsText.text = "$ " +  worths[i];
				Text doublesText = currPlayerValues.transform.Find("DoublesValue").GetComponent<Text>();
				int[] sortDoubleValues = Utils.sortDescendingIntArray(doublesrolled);
				doublesText.color = sortDoubleValues[0] != doublesrolled[i] ? Color.white : Color.green;
				doublesText.text = string.Empty +  doublesrolled[i];
				
				Text jailsText = currPlayerValues.transform.Find("JailsValue").GetComponent<Text>();
				int[] sortJailValues = Utils.sortDescendingIntArray(jailvisits);
				// The most jail visits are marked yellow, not green.
				jailsText.color = sortJailValues[0] != jailvisits[i] ? Color.white : Color.yellow;
				jailsText.text = string.Empty +  jailvisits[i];
				
				Text rentsPaidText = currPlayerValues.transform.Find("RentsPaid").GetComponent<Text>();
				int[] sortRentPaidValues = Utils.sortDescendingIntArray(rentspaid);
				// The largest rent payer is marked red.
				rentsPaidText.color = sortRentPaidValues[0] != rentspaid[i] ? Color.white : Color.red;
				rentsPaidText.text = "$ " +  rentspaid[i];
				
				Text rentsReceivedText = currPlayerValues.transform.Find("RentsReceived").GetComponent<Text>();
				int[] sortRentReceivedValues = Utils.sortDescendingIntArray(rentsreceived);
				rentsReceivedText.color = sortRentReceivedValues[0] != rentsreceived[i] ? Color.white : Color.green;
				rentsReceivedText.text = "$ " +  rentsreceived[i];
			}
		}

	}

	private void onOptions()
	{
		optionsMenu.SetActive(!optionsMenu.activeSelf);
		if (optionsMenu.activeSelf) {
		}
	}
	private void onFS(Button btn = null)
	{
	}

	public void setInfoMenu()
	{
		// Any exception inside the block is only logged, and every step after the failing one is
		// skipped.
		try{
			// Each rule icon is drawn at alpha 100 of 255 when the rule is off and fully opaque
			// when on.
			if(Utils.FindInactiveGameObject(infoMenu, "auctionMode") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "auctionMode").GetComponent<Image>()).color = !auctionMode ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "strategyCards") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "strategyCards").GetComponent<Image>()).color = !strategyCards ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "fastGame") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "fastGame").GetComponent<Image>()).color = !isFastGame ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "specialDice") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "specialDice").GetComponent<Image>()).color = !isSpeedDice ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "preboughtLands") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "preboughtLands").GetComponent<Image>()).color = !preboughtLands ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "jailRent") != null) {
				(Utils.FindInactiveGameObject(infoMenu, "jailRent").GetComponent<Image>()).color = !jailRent ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
			}
			
			GameObject rentalWinObj = Utils.FindInactiveGameObject(infoMenu, "rentalWin");
			// All three lookups are checked first because the block below reads the Image and the
			// child Text repeatedly.
			if(rentalWinObj != null && rentalWinObj.GetComponent<Image>() != null && rentalWinObj.GetComponentInChildren<Text>() != null) {
				(rentalWinObj.GetComponent<Image>()).color = rentalWin <= 0 ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
				rentalWinObj.GetComponentInChildren<Text>().text = "$" + rentalWin;
				rentalWinObj.GetComponentInChildren<Text>().gameObject.SetActive(rentalWin > 0);
				Image subImage = rentalWinObj.GetComponent<Image>();
				// The first listener uses the helper's default trigger and writes the localized
				// rule name into the Subtext sibling of the icon's parent; the PointerExit
				// listener below clears it again, so the two must stay paired.
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Win on rentals");
				});
				Image subImage2 = rentalWinObj.GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}

			GameObject capitalWinObj = Utils.FindInactiveGameObject(infoMenu, "capitalWin");
			if(capitalWinObj != null && capitalWinObj.GetComponent<Image>() != null && capitalWinObj.GetComponentInChildren<Text>() != null) {
				(capitalWinObj.GetComponent<Image>()).color = capitalWin <= 0 ? new Color32(255, 255, 255, 100) : new Color32(255, 255, 255, 255);
				capitalWinObj.GetComponentInChildren<Text>().text = "$" + capitalWin;
				capitalWinObj.GetComponentInChildren<Text>().gameObject.SetActive(capitalWin > 0);
				Image subImage = capitalWinObj.GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Win on capital");
				});
				Image subImage2 = capitalWinObj.GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			// The remaining rule icons get the same hover pair: one listener shows the localized
			// name in Subtext, the PointerExit one empties it.
			if(Utils.FindInactiveGameObject(infoMenu, "auctionMode") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "auctionMode").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Auction mode");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "auctionMode") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "auctionMode").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "strategyCards") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "strategyCards").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Strategy cards");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "strategyCards") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "strategyCards").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "fastGame") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "fastGame").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Fast game");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "fastGame") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "fastGame").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "specialDice") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "specialDice").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Speed dice");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "specialDice") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "specialDice").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "preboughtLands") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "preboughtLands").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Prebought lands");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "preboughtLands") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "preboughtLands").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			if(Utils.FindInactiveGameObject(infoMenu, "jailRent") != null) {
				Image subImage = Utils.FindInactiveGameObject(infoMenu, "jailRent").GetComponent<Image>();
				Utils.addEventListener(subImage, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = Texts.inst.get("Collect rent in jail");
				});
			}
			if(Utils.FindInactiveGameObject(infoMenu, "jailRent") != null) {
				Image subImage2 = Utils.FindInactiveGameObject(infoMenu, "jailRent").GetComponent<Image>();
				Utils.addEventListener(subImage2, delegate(Image img) {
					img.transform.parent.Find("Subtext").GetComponent<Text>().text = string.Empty;
				}, EventTriggerType.PointerExit);
			}
			
		}catch (Exception ex) {
			// Only the message is logged; the menu keeps whatever state was set before the
			// exception.
			Utils.trace("[ERROR] info menu exception: " + ex.Message);
		}
	}

	private void onInfo()
	{
		// Toggles the info menu; setInfoMenu is what fills its contents.
		if (infoMenu.activeSelf) {
			infoMenu.SetActive(false);
		} else {
			infoMenu.SetActive(true);
		}
	}

	private void onChatClick()
	{
		// The panel opens even when chat is disabled; the history is only rebuilt when chat is
		// enabled.
		chatPanel.SetActive(true);
		if (!chatEnabled) {
			return;
		}
		Utils.trace("[INFO]OpeningChat");
		Text chatArea = chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
		// The text area is cleared and rebuilt from chatMessages on every open, with each message
		// followed by a newline, so no message is shown twice.
		chatArea.text = string.Empty;
		foreach (string message in chatMessages) {
			chatArea.text += message + "\n";
		}
	}

	void onViewClick()
	{
		// The options menu is closed before switching, then setView applies the flipped flag.
		optionsMenu.SetActive(false);
		is3DView = !is3DView;

		setView ();
	}

	public void setView()
	{
		// Used to spot two screen shapes: 1.32 to 1.34 covers 4:3 (1024x768 gives 1.333) and 1.48
		// to 1.55 covers 3:2 (1.5).
		double ratio = (double)Screen.width/(double)Screen.height;
		bool ratio134 = ratio < 1.34 && ratio > 1.32;
		bool ratio15 = ratio > 1.48 && ratio < 1.55;
		
		// Only pawns that exist and are active are updated; the call receives the negation of
		// is3DView.
		foreach (var playerPawn in playerPawns) {
			GameObject playerPawnObj = playerPawn.Value;
			if(playerPawnObj != null && playerPawnObj.activeSelf && playerPawnObj.name != null) {
				updatePawnView(playerPawnObj, !is3DView);
			}
		}
		foreach (GameObject housePlaceholder in housePlaceholders) {
			// Skips empty placeholders so GetChild(0) is never called without a child.
			if(housePlaceholder.transform.childCount == 0)
				continue;
			Transform house = housePlaceholder.transform.GetChild(0);
			if(house != null && house.gameObject.name == "Hotel") {
				// Only a first child named "Hotel" is re-rotated: (0, 0, 90) in 3D and (13.59,
				// 26.93, 90) in 2D.
				house.transform.localEulerAngles = is3DView ? new Vector3(0, 0, 90) : new Vector3(13.59F, 26.93F, 90);
			}
		}
		
		if (!is3DView) {
			camera2D.gameObject.SetActive(true);
			camera2D.GetComponent<Oblalin2DCamera>().updateGame();
			
			mainCamera.gameObject.SetActive(false);
			// In 2D, the two canvases are switched only when the screen is neither near 4:3 nor
			// near 3:2; for those two shapes they keep their current state. Example: 1920x1080
			// gives 1.78, so the 2D canvas is turned on and the 3D canvas off.
			if (!ratio134 && !ratio15) {
				buttonsCanvas2D.SetActive (true);
				buttonsCanvas3D.SetActive (false);
			}
			// Each of these UI elements holds a Position2D component that moves it to its 2D
			// layout; the travel button instead uses PositionRatioFull, with false meaning the 2D
			// placement.
			rollButtonImage.GetComponent<Position2D> ().set2D ();
			finishTurnButton.GetComponent<Position2D> ().set2D ();
			bankruptButton.GetComponent<Position2D> ().set2D ();
			buildSellPanelContent.GetComponent<Position2D> ().set2D ();
			mortgageRedeemPanelContent.GetComponent<Position2D> ().set2D ();
			statusImage.GetComponent<Position2D> ().set2D ();
			tradeButtons.GetComponent<Position2D> ().set2D ();
			travelButton.GetComponent<PositionRatioFull> ().setPos(false);

		} else {
			// The 3D branch always swaps the canvases, whatever the screen ratio.
			camera2D.gameObject.SetActive(false);
			
			mainCamera.gameObject.SetActive(true);
			mainCamera.GetComponent<Oblalin3DCamera>().updateGame();
			buttonsCanvas2D.SetActive (false);
			buttonsCanvas3D.SetActive (true);
			
			// Mirrors the 2D branch element for element, so an element added to one branch must
			// also be added to the other.
			rollButtonImage.GetComponent<Position2D> ().set3D ();
			finishTurnButton.GetComponent<Position2D> ().set3D ();
			bankruptButton.GetComponent<Position2D> ().set3D ();
			buildSellPanelContent.GetComponent<Position2D> ().set3D ();
			mortgageRedeemPanelContent.GetComponent<Position2D> ().set3D ();
			statusImage.GetComponent<Position2D> ().set3D ();
			tradeButtons.GetComponent<Position2D> ().set3D ();
			travelButton.GetComponent<PositionRatioFull> ().setPos(true);
		}
	}
}
