/*
 * Shows the board effects (lightning marker, trap and bed props, parking sign) by placing shared
 * scene objects at an offset from a cell's local position, with the offset chosen by which side of
 * the board the land ID falls on. It also updates the turn highlight on the player panels,
 * restarts the multiplayer timer, and enables the end-turn, bankrupt and action buttons from the
 * current state. It builds the local player's strategy cards and sends their clicks either to
 * player or land selection or straight to the server through sendGame. It also redraws cell
 * ownership images and shows timed panels for land purchases and played strategy cards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.Client;
using Oblalin.Model;
using System.Security.AccessControl;

public partial class MonopolyScene : OblalinMonoBehaviour
{
	/// <summary>
	/// Moves the single shared lightning object to the given cell and shows it, lifted by 1 on z.
	/// The side ranges share their end IDs, so a corner gets two offsets added together. For
	/// example, land 10 matches both 0..10 and 10..20, giving x -0.6-6.9 = -7.5 and y +3.6-2.7 =
	/// +0.9. An ID outside 0..40 keeps the cell position without a side offset.
	/// </summary>
	public void setLighting(int landID)
	{
		if (cells != null && cells[landID] != null)
		{
			Vector3 pos = cells[landID].transform.localPosition;
			Vector3 newPos = new Vector3(pos.x, pos.y, pos.z);
			newPos.z = newPos.z + 1f;

			if (landID >= 0 && landID <= 10)
			{
				newPos.x = newPos.x - 0.6f;
				newPos.y = newPos.y + 3.6f;
			}
			if (landID >= 10 && landID <= 20)
			{
				newPos.x = newPos.x - 6.9f;
				newPos.y = newPos.y - 2.7f;
			}
			if (landID >= 20 && landID <= 30)
			{
				newPos.x = newPos.x - 2.25f;
				newPos.y = newPos.y - 7.7f;
			}
			if (landID >= 30 && landID <= 40)
			{
				newPos.x = newPos.x + 3.24f;
				newPos.y = newPos.y - 2.6f;
			}

			lighting.transform.localPosition = newPos;
			lighting.SetActive(true);

			SoundUtils.instance.playSound(SoundUtils.LIGHTING);
		}
	}

	/// <summary>
	/// Places either the trap or the bed prop on a cell, never both in one call. Each side has its
	/// own position offset and rotation. As in setLighting, corner IDs 10, 20 and 30 match two
	/// ranges. For example, a trap on land 20 gets y -1.8 and rot.x 90 from the 10..20 block, then
	/// x -2.2 from the 20..30 block. The trace is written whenever the cell exists, even if the
	/// matching prop is null.
	/// </summary>
	public void setTrapBed(int landID, bool isTrap)
	{
		if (cells != null && cells[landID] != null)
		{
			Vector3 pos = cells[landID].transform.localPosition;
			Vector3 newPos = new Vector3(pos.x, pos.y, pos.z);

			if (isTrap && trap != null)
			{
				Vector3 rot = new Vector3(0, 90, 90);
				
				// Trap rotation starts at (0,90,90); the sides covering 10..20 and 30..40 turn x
				// to 90.
				if (landID >= 0 && landID <= 10)
				{
					newPos.x = newPos.x - 1.7f;
					newPos.y = newPos.y - 3.2f;
				}
				if (landID >= 10 && landID <= 20)
				{
					newPos.y = newPos.y - 1.8f;
					rot.x = 90;
				}
				if (landID >= 20 && landID <= 30)
				{
					newPos.x = newPos.x - 2.2f;
				}
				if (landID >= 30 && landID <= 40)
				{
					newPos.x = newPos.x - 3.5f;
					newPos.y = newPos.y - 2.1f;
					rot.x = 90;
				}

				SoundUtils.instance.playSound(SoundUtils.TRAP_SET);
				
				trap.transform.localPosition = newPos;
				trap.transform.localEulerAngles = rot;
				trap.SetActive(true);
			}
			else if (!isTrap && bed != null)
			{
				// Bed rotation starts at (0,180,0); only z changes per side, to 270 or 90.
				Vector3 rot = new Vector3(0, 180, 0);

				if (landID >= 0 && landID <= 10)
				{
					newPos.x = newPos.x - 1.6f;
					newPos.y = newPos.y - 2f;
				}
				if (landID >= 10 && landID <= 20)
				{
					newPos.x = newPos.x - 0.55f;
					newPos.y = newPos.y - 0.76f;
					rot.z = 270;
				}
				if (landID >= 20 && landID <= 30)
				{
					newPos.x = newPos.x - 2.2f;
					newPos.y = newPos.y - 1.8f;
				}
				if (landID >= 30 && landID <= 40)
				{
					newPos.x = newPos.x - 2.69f;
					newPos.y = newPos.y - 0.6f;
					rot.z = 90;
				}

				SoundUtils.instance.playSound(SoundUtils.BED_SET);

				bed.transform.localPosition = newPos;
				bed.transform.localEulerAngles = rot;
				bed.SetActive(true);
			}

			Utils.trace("Setting trap/bed. IsTrap:"+isTrap);
		}
	}

	public void clearOlympics()
	{
		olympics.SetActive(false);
	}

	public void clearLighting()
	{
		lighting.SetActive(false);
	}

	/// <summary>
	/// Hides the prop chosen by isTrap and leaves the other one as it is.
	/// </summary>
	public void clearTrapBed(bool isTrap)
	{
		Utils.trace("Clearing trap/bed. IsTrap: "+isTrap);
		
		if (isTrap && trap != null)
		{
			trap.SetActive(false);
		}
		else if (!isTrap && bed != null)
		{
			bed.SetActive(false);
		}
	}

	/// <summary>
	/// Plays the open animation on the trap's TrapMono component, which must be on the trap object.
	/// </summary>
	public void openRemoveTrap()
	{		
		if (trap != null)
		{
			trap.GetComponent<TrapMono>().open();

			SoundUtils.instance.playSound(SoundUtils.TRAP_OPEN);
		}
	}

	/// <summary>
	/// For a trap, the close sound plays even when the trap object is null. For a bed, no component
	/// call is made and only the bed sound plays.
	/// </summary>
	public void closeTrapBed(bool isTrap)
	{
		Utils.trace("Closing trap/bed. IsTrap: "+isTrap);
		
		if (isTrap)
		{
			if (trap != null)
			{
				trap.GetComponent<TrapMono>().close();
			}

			SoundUtils.instance.playSound(SoundUtils.TRAP_CLOSE);
		}
		else 
		{
			SoundUtils.instance.playSound(SoundUtils.BED_SET);
		}
	}

	/// <summary>
	/// Treats tabelaShown as the sign's state and changes it only on a transition. Shown with money
	/// &gt; 0 only updates the text, for example 150 gives "$150". Shown with 0 clears the text and
	/// hides the sign. Hidden with money &gt; 0 shows it and sets the text. Hidden with 0, or any
	/// negative amount, does nothing.
	/// </summary>
	public void setParkingMoney(int parkingMoney)
	{
		RotateTabelaMono rotateTabela = tabela.GetComponent<RotateTabelaMono>();
		if (tabelaShown && parkingMoney > 0)
		{
			tabela.GetComponentInChildren<TextMesh>().text = "$"+parkingMoney;
		}
		else if (tabelaShown && parkingMoney == 0)
		{
			tabelaShown = false;
			tabela.GetComponentInChildren<TextMesh>().text = string.Empty;
			rotateTabela.hide();
		}
		else if (!tabelaShown && parkingMoney > 0)
		{
			tabelaShown = true;

			rotateTabela.show();

			tabela.GetComponentInChildren<TextMesh>().text = "$"+parkingMoney;
		}
	}
	
	// need player as param so it won't be called with _model.player = null
	public void bankruptPlayer(PlayerVO player)
	{
		player.bancrpted = true;

		// Six-player tables use separate panel images that end in "_6players".
		string p6 = _model.view.players.Count == 6 ? "_6players" : string.Empty;
		Sprite bankruptSprite = Resources.Load<Sprite>("Images/player/panel_bankrupt"+p6);
		playerViews[player.viewID].GetComponent<Image>().sprite = bankruptSprite;
		GameObject playerMoneyText = playerViews[player.viewID].transform.Find("MoneyText").gameObject;

		// Pawns are keyed by pawnID, or by colorID when the player has no pawn. The same fallback
		// is used for owner images further down.
		string pawnID = player.pawnID != string.Empty ? player.pawnID : player.colorID;
		if (!playerPawns.ContainsKey(pawnID))
		{
			Utils.trace("[ERROR] PLAYER PAWN NOT FOUND #2 key::"+pawnID);
			return;
		}

		GameObject pawn = playerPawns[pawnID];
		// The BankruptMono effect is added only to other players' pawns, never to the local
		// player's pawn.
		if (pawn != null && _model.player != player)
		{
			BankruptMono bankruptMono = pawn.AddComponent<BankruptMono>();
			bankruptMono.Bankrupt();
		}
	}
	
	/// <summary>
	/// Sets the current player and marks exactly one panel as selected in players. Bankrupt players
	/// keep their bankrupt panel and only write a trace.
	/// </summary>
	public void setTurn(PlayerVO player, int overrideRemainingSecs = -1)
	{
		_model.currentPlayer = player;
		string p6 = _model.view.players.Count == 6 ? "_6players" : string.Empty;
		foreach (PlayerVO item in players)
		{
			if (item != player)
			{
				if (!item.bancrpted && playerViews.ContainsKey(item.viewID))
				{
					playerViews[item.viewID].GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/player/panel"+p6);
				}
				else
				{
					Utils.trace("[ERROR] 1playerViews does not contain view: "+item.viewID);
				}
				item.hasTurn = false;
			}
			else if (item == player)
			{
				if (!item.bancrpted && playerViews.ContainsKey(item.viewID))
				{
					playerViews[item.viewID].GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/player/panel_selected"+p6);
				}
				else
				{
					Utils.trace("[ERROR] 2playerViews does not contain view: "+item.viewID);
				}
				item.hasTurn = true;
			}
		}
		// Set again outside the loop so that hasTurn is true even if player is not in players.
		player.hasTurn = true;

		if (_model.mode == ModelLocator.MULTIPLAYER)
		{
			// A value of zero or less means no override. For example, -1 or 0 uses timeToThink,
			// and 12 starts the timer at 12 seconds.
			currentTimerTime = overrideRemainingSecs <= 0 ? timeToThink : overrideRemainingSecs;

			setTimerTime(currentTimerTime);
		}

		ElnovexSingleton<Elnovex.PopupManager>.instance.HidePopup();
	}
	
	/// <summary>
	/// Rebuilds the strategy card row from the model. It exits early if the player, the holder or
	/// the card list is null.
	/// </summary>
	public void setMyStrategyCards()
	{
		if (_model.player == null || strategyCardsHolder == null || _model.player.strategyCards == null)
		{
			return;
		}

		// Old card objects are destroyed first so that a rebuild does not leave duplicates.
		foreach (Transform item in strategyCardsHolder.transform)
		{
			Destroy(item.gameObject);
		}

		foreach (StrategyCard item in _model.player.strategyCards)
		{
			GameObject strategyCard = (GameObject)Instantiate(Resources.Load("Prefabs/StrategyCard"));
			strategyCard.transform.SetParent(strategyCardsHolder.transform, false);
			
			Utils.FindInactiveGameObject(strategyCard, "Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/strategycards/"+item.id);
			
			// Chinese and Japanese text turns off best-fit resizing and uses a fixed font size of
			// 50.
			if (Texts.inst.lang == "ZH" || Texts.inst.lang == "JA")
			{
				Utils.FindInactiveGameObject(strategyCard, "Text").GetComponent<Text>().resizeTextForBestFit = false;
				Utils.FindInactiveGameObject(strategyCard, "Text").GetComponent<Text>().fontSize = 50;
			}
			
			Utils.FindInactiveGameObject(strategyCard, "Text").GetComponent<Text>().text = Texts.inst.get(item.id);
			
			Utils.FindInactiveGameObject(strategyCard, "Glow").SetActive(item.canUse);

			// The root object is named after the card ID; onStrategyCardClick reads this name to
			// find the card.
			strategyCard.name = item.id;

			// Only usable cards get a click listener. Cards that cannot be used show no glow and
			// do not react.
			if (item.canUse)
			{
				Utils.addEventListener(Utils.FindInactiveGameObject(strategyCard, "Image").GetComponent<Image>(), onStrategyCardClick,EventTriggerType.PointerDown);
			}
		}
	}
	
	/// <summary>
	/// Returns the first card in the local player's list whose id matches, or null.
	/// </summary>
	private StrategyCard getStrategyCardByID(string id)
	{
		if (_model.player == null || _model.player.strategyCards == null)
		{
			Utils.trace("[ERROR]Cannot get strategy card: "+id);
			return null;
		}
		foreach (StrategyCard item in _model.player.strategyCards)
		{
			if (item.id == id)
			{
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The clicked Image is a child of the card, so its parent's name is the card ID.
	/// </summary>
	private void onStrategyCardClick(Image targetCard)
	{
		string cardName = targetCard.transform.parent.name;
		Utils.trace("CLICKED CARD: "+cardName);

		StrategyCard strategyCard = getStrategyCardByID(cardName);
		
		if (strategyCard == null)
		{
			Utils.trace("[ERROR] Strategy card is NULL: "+cardName);
			return;
		}

		// Stops fast play before the card flow starts. The card is stored in playingStrategyCard
		// for the later selection step.
		cancelFastPlay();

		int[] options = strategyCard.options;
		
		playingStrategyCard = strategyCard;

		// Stored as whole seconds plus one; for example, Time.time 12.7 gives 13.
		strategyCardClickedTime = Mathf.FloorToInt(Time.time) + 1;

		// selType 1 asks the player to pick players and selType 2 asks them to pick lands. Any
		// other value sends the play request at once with target 0 and hides the roll button.
		if (playingStrategyCard.selType == 1)
		{
			selectPlayersForStrategyCard(options);
		}
		else if (playingStrategyCard.selType == 2)
		{
			// Option numbers become land card IDs; for example, {3,5} becomes {"land3","land5"}.
			playingStrategyCardLandOptions = new string[options.Length];
			for (int i = 0; i < options.Length; i++) 
			{
				playingStrategyCardLandOptions[i] = "land" + options[i];	
			}
			
			selectLandsForStrategyCard(options);
		}
		else
		{
			sendGame("play_strategy_card", new FireSocket.Packets.PlayStrategyCardRequestCmd(cardName, 0));
			rollButtonImage.SetActive(false);
		}

		strategyCardsHolder.SetActive(false);
	}
	
	/// <summary>
	/// Ignored while the trade panel is open. The buttons are hidden before the request is sent so
	/// the round cannot be completed twice.
	/// </summary>
	private void onEndTurnClick()
	{
		if (tradePanel != null && tradePanel.activeSelf)
		{
			return;
		}

		setEndButton(false, false);

		if (tutorialMode)
		{
			tutorial.onDoneClick();
		}

		// true sends a normal end of turn; bankrupt() sends the same command with false.
		sendGame("complete_round", new FireSocket.Packets.CompleteRoundRequestCmd(true));
	}

	private void onBankruptClick()
	{
		if (tradePanel != null && tradePanel.activeSelf)
		{
			return;
		}

		// Index 0 is the first button ("Yes"), so only that choice declares bankruptcy.
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Are you sure ?"), Texts.inst.get("Yes"), Texts.inst.get("No"), (buttonIndex) => {
			if (buttonIndex == 0)
			{
				bankrupt();
			}
		});
	}

	public void bankrupt()
	{
		setEndButton(false, false);

		sendGame("complete_round", new FireSocket.Packets.CompleteRoundRequestCmd(false));
	}
	
	/// <summary>
	/// Clears the green bar and closes the dice chooser before the chosen die index is sent to the
	/// server.
	/// </summary>
	private void onPlayDice(int which)
	{
		GameObject greenBarImage = chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;
		GreenBarMono greenBar = greenBarImage.GetComponent<GreenBarMono>();
		greenBar.clear();
		
		chooseDicePanel.SetActive(false);

		sendGame("choose_dice", new FireSocket.Packets.ChooseDiceRequestCmd(which));
	}
	
	/// <summary>
	/// When shown, exactly one of DONE/PASS or bankrupt is visible, chosen by canEnd. A seated-out
	/// player returns early and the buttons stay as they were. In pass-to-player mode the label and
	/// icon switch to PASS.
	/// </summary>
	public void setEndButton(bool show, bool canEnd)
	{
		if (show)
		{
			if (_model.seatedOut)
			{
				return;
			}

			finishTurnButton.SetActive(canEnd);
			finishTurnButton.GetComponentInChildren<Text>().text = _model.mode != ModelLocator.PASS_TO_PLAYER ? Texts.inst.get("DONE") : Texts.inst.get("PASS");
			finishTurnButton.transform.Find("IconImage").GetComponent<Image>().sprite = _model.mode != ModelLocator.PASS_TO_PLAYER ? Resources.Load<Sprite>("Images/done") : Resources.Load<Sprite>("Images/passSmall");

			bankruptButton.SetActive(!canEnd);
			
			// The dice are hidden whenever the end buttons appear.
			hideDices();
		}
		else
		{
			finishTurnButton.SetActive(false);
			bankruptButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each action requires its tutorial flag, a current player other than 0, and the local player
	/// being that current player. Build, trade, redeem and travel are blocked by
	/// hasActivePanels(true). Sell and mortgage are checked only against hasActivePanels(false).
	/// The 2D and 3D versions of each button are kept in sync.
	/// </summary>
	public void updateButtons()
	{
		bool anyPanelOpen = hasActivePanels(true);
		bool nonSalePanelOpen = hasActivePanels(false);
	
		buildButton2D.interactable = buildButton.interactable = tutorialEnabledBuild && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !anyPanelOpen && canBuild;
		tradeButton2D.interactable = tradeButton.interactable = tutorialEnabledTrade && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !anyPanelOpen;
		sellButton2D.interactable = sellButton.interactable = tutorialEnabledSell && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !nonSalePanelOpen && canSell;
		mortgageButton2D.interactable = mortgageButton.interactable = tutorialEnabledMortgage && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !nonSalePanelOpen && canMortage;
		redeemButton2D.interactable = redeemButton.interactable = tutorialEnabledRedeem && currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !anyPanelOpen && canUnmortage;
		
		travelButton.SetActive(currentPlayerID != 0 && _model.player.playerID == currentPlayerID && !anyPanelOpen && canTravel);
		
		// Closes the open trade sub-buttons once trading becomes unavailable.
		if (tradeButtons.activeSelf && !tradeButton.interactable)
		{
			tradeButtons.SetActive(false);
		}
	}
	
	/// <summary>
	/// Searches propertyCards for the first card with a matching id. It returns null when there is
	/// no match. With clone set, it returns card.clone() instead of the stored instance.
	/// </summary>
	public CardVO getPropertyCardByID(string cardID, bool clone=false)
	{
		CardVO card = null;
		
		if (propertyCards == null)
		{
			Utils.trace("[ERROR] getPropertyCardByID - propertyCards are null, "+cardID);
		}
		
		foreach (CardVO item in propertyCards)
		{
			if (item == null)
			{
				Utils.trace("[ERROR] getPropertyCardByID - card is null, "+cardID);
			}

			if (item != null && item.id == cardID)
			{
				card = item;
				break;
			}
		}

		if (card != null)
		{
			if (clone)
			{
				return card.clone();
			}
		}

		return card;
	}

	/// <summary>
	/// Shows the owner's pawn on the cell's "&lt;name&gt;_OwnerImage" object. It returns quietly
	/// when the board does not have that image.
	/// </summary>
	public void ownLand(string pawnID, string ownerColorID, CardVO card)
	{
		if (card == null)
		{
			Utils.trace("[ERROR] preventing exception. No card");
			return;
		}

		if (boardCanvas == null)
		{
			Utils.trace("[ERROR] boardCanvas is null");
			return;
		}

		Transform cellOwnImageTR = boardCanvas.transform.Find(card.name+"_OwnerImage");
		if (cellOwnImageTR == null)
		{
			return;
		}

		Image cellOwnImage = cellOwnImageTR.GetComponent<Image>();
		if (cellOwnImage == null)
		{
			Utils.trace("[ERROR] cellOwnImage is null");
			return;
		}
		
		// Makes the owner image fully opaque; ownBankLand hides it by setting alpha to 0.
		cellOwnImage.color = new Color(255, 255, 255, 255);

		if (pawnID == string.Empty)
		{
			cellOwnImage.sprite = Resources.Load<Sprite>("Images/pawns/default_"+ownerColorID);
		}
		else
		{
			cellOwnImage.sprite = Resources.Load<Sprite>("Images/pawns/"+pawnID);
		}
	}

	/// <summary>
	/// Gives a land back to the bank by clearing the owner image. On boards without an owner image,
	/// the cell's houses are reset to 0.
	/// </summary>
	public void ownBankLand(CardVO card)
	{
		Transform cellOwnImageTR = boardCanvas.transform.Find(card.name+"_OwnerImage");
		if (cellOwnImageTR != null)
		{
			Image cellOwnImage = cellOwnImageTR.GetComponent<Image>();
			cellOwnImage.sprite = null;
			cellOwnImage.color = new Color(255, 255, 255, 0);
		}
		else
		{
			//no pawn image for model like SIMPLE
			setHouses(card.getLandID(), 0, false);
		}
	}

	/// <summary>
	/// Closes any open panels first, then fills in the purchase panel with the price, the owner's
	/// name and the owner's pawn. It shows one of three card layouts matching the card type, and
	/// hides itself after 2.3 seconds.
	/// </summary>
	public void showLandBoughtPanel(PlayerVO owner, int landID, int price)
	{
		Utils.trace("[INFO]showLandBoughtPanel -> removePanels()");
		removePanels();

		landBoughtPanel.SetActive(true);
		Utils.FindInactiveGameObject(landBoughtPanel, "Panel").GetComponent<Position2D>().setView(is3DView);

		Text title = landBoughtPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		title.text = Texts.inst.get("LAND BOUGHT");

		Text priceText = landBoughtPanel.transform.Find("Panel/PriceText").GetComponentInChildren<Text>();
		priceText.text = "$"+price;

		Text ownerText = landBoughtPanel.transform.Find("Panel/OwnerText").GetComponentInChildren<Text>();
		ownerText.text = owner.username;

		Image PawnImage = landBoughtPanel.transform.Find("Panel/PawnImage").GetComponentInChildren<Image>();
		if (owner.pawnID == string.Empty)
		{
			PawnImage.sprite = Resources.Load<Sprite>("Images/pawns/default_"+owner.colorID);
		}
		else
		{
			PawnImage.sprite = Resources.Load<Sprite>("Images/pawns/"+owner.pawnID);
		}

		GameObject landCard = landBoughtPanel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCard = landBoughtPanel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCard = landBoughtPanel.transform.Find("Panel/StationCard").gameObject;
		
		CardVO card = getPropertyCardByID("land"+landID);
		
		if (card != null)
		{
			landCard.SetActive(card.type == "land");
			companyCard.SetActive(card.type == "company");
			stationCard.SetActive(card.type == "station");

			// Any type other than land or company picks the station card for setCardTexts.
			GameObject activeCard = card.type == "land" ? landCard : card.type == "company" ? companyCard : stationCard;
			setCardTexts(activeCard, card);
		}
		else
		{
			Utils.trace("[WARNING] unable to find card "+landID);
		}
		
		StartCoroutine(HidePanelAfter(2.3f, landBoughtPanel));
	}
	
	/// <summary>
	/// Same pattern as the purchase panel, using the played card's image and text. Chinese and
	/// Japanese use a fixed font size of 60, the glow is off, and the panel hides after 3 seconds.
	/// </summary>
	public void showStrategyCardPlayedPanel(PlayerVO playerVO, string cardID)
	{	
		removePanels();
		
		strategyPanel.SetActive(true);
		Utils.FindInactiveGameObject(strategyPanel, "Panel").GetComponent<Position2D>().setView(is3DView);
		
		Text title = strategyPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		title.text = Texts.inst.get("STRATEGY CARD PLAYED");

		Text ownerText = strategyPanel.transform.Find("Panel/OwnerText").GetComponentInChildren<Text>();
		ownerText.text = playerVO.username;

		Image PawnImage = strategyPanel.transform.Find("Panel/PawnImage").GetComponentInChildren<Image>();
		if (playerVO.pawnID == string.Empty)
		{
			PawnImage.sprite = Resources.Load<Sprite>("Images/pawns/default_"+playerVO.colorID);
		}
		else
		{
			PawnImage.sprite = Resources.Load<Sprite>("Images/pawns/"+playerVO.pawnID);
		}

		GameObject card = strategyPanel.transform.Find("Panel/Card").gameObject;

		Utils.FindInactiveGameObject(card, "Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/strategycards/"+cardID);
		
		if (Texts.inst.lang == "ZH" || Texts.inst.lang == "JA")
		{
			Utils.FindInactiveGameObject(card, "Text").GetComponent<Text>().resizeTextForBestFit = false;
			Utils.FindInactiveGameObject(card, "Text").GetComponent<Text>().fontSize = 60;
		}
		
		Utils.FindInactiveGameObject(card, "Text").GetComponent<Text>().text = Texts.inst.get(cardID);
		
		Utils.FindInactiveGameObject(card, "Glow").SetActive(false);

		StartCoroutine(HidePanelAfter(3f, strategyPanel));

		SoundUtils.instance.playSound(SoundUtils.STRATEGY_CARD_PLAYED);
		
		//if card opened by me disappear the cards
		if (_model.player != null && _model.player.playerID == playerVO.playerID && strategyCardsHolder != null)
		{
			strategyCardsHolder.SetActive(false);
		}
	}
}
