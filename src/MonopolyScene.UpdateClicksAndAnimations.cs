/*
 * Drives the board scene's per-frame loop and its click and animation handling. Each frame
 * OblalinUpdate runs at most one queued server command and ticks the turn timer once a second. It
 * also consumes static pending flags set elsewhere and routes mouse hits on board colliders to
 * onBoxClick or to the strategy-card pawn choice. The select methods put the board into one
 * selection mode by storing a flag, usually with a land list, and enabling only those lands;
 * onBoxClick checks these flags in a fixed order and sends the matching request through sendGame.
 * Coroutines move pawns square by square, show achievements and hide panels after a delay, and the
 * dice, card and jail helpers restart their animations on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elnovex;
using Oblalin.server;
using Oblalin.Model;
using Newtonsoft.Json;
using Facebook.Unity;
using FireSocket.Packets;
using Oblalin.Client;


public partial class MonopolyScene : OblalinMonoBehaviour
{
	/// <summary>
	/// Only read here, in the trace written when a dequeued packet turns out null.
	/// </summary>
	private static String lastAddedPacket = string.Empty;
	public static bool isDesktopFullScreen = false;
	/// <summary>
	/// These static pending values are polled and reset by OblalinUpdate, which then does the
	/// matching UI work.
	/// </summary>
	public static bool seatOutPending = false;
	public static bool pendingOverride = false;
	public static int pendingWatchResult = 0;
	public static string pendingAdminMessage = string.Empty;
	public static List<Achievement> achievementsToShow = new List<Achievement>();
	public static string[] boardConsts = new string[] { "water", "lamp", "tax1", "tax2", "chance", "chest", "start", "parking", "wheel", "roulette", "none", "prison", "start" };



	protected override void OblalinUpdate()
	{
		base.OblalinUpdate ();

        // In bluetooth mode the manager has to be polled every frame.
        if (_model.bluetoothManager != null && _model.mode == ModelLocator.BLUETOOTH)
        {
            _model.bluetoothManager.update();
        }

		// At most one packet is handled per frame, and none until gameInited is set, so packets
		// wait in order in _commandsQueue. If removal fails, the catch keeps the frame going, the
		// packet stays null and only a trace is written.
		if(_commandsQueue != null && _commandsQueue.Count > 0 && gameInited) {
			GamePacket gamePacket = null;
			try {
				gamePacket = _commandsQueue[0];
				_commandsQueue.RemoveAt(0);
			} catch (Exception) {
				Utils.trace("[ERROR] Can't handle command - unable to remove packet. ArrLen: " + _commandsQueue.Count);
			}
			if(gamePacket == null) {
				Utils.trace("[ERROR] game packet is null. LastAdded:" + lastAddedPacket);
			} else {
				_commandHandler.handleCommand(gamePacket.gamename, gamePacket.message, gamePacket.toRoomID);
			}
		}


		// Runs once per second: nextUpdate becomes the next whole second, so at Time.time 12.4 it
		// is set to 13 and frame timing does not make the tick drift.
		if (Time.time >= nextUpdate) {
			nextUpdate = Mathf.FloorToInt(Time.time) + 1;
			updateButtons();

			//timer update
			if(currentTimerTime > 0) {
				// currentTimerTime counts whole seconds; once it is 0 and the timer is still
				// visible, the current player loses hasTurn locally and the timer hides, so that
				// branch runs once.
				currentTimerTime--;
				setTimerTime(currentTimerTime);
			} else if(timeImage != null && timeImage.activeSelf) {
				if(_model.currentPlayer != null) {
					_model.currentPlayer.hasTurn = false;
				}
				timeImage.SetActive(false);
            }
		}

		// Seat-out shows its panel, hides the roll and end buttons and closes any open popup.
		if (seatOutPending) {
			seatOutPending = false;
			this.seatOutPanel.SetActive (true);
			rollButtonImage.SetActive (false);
			setEndButton (false, false);

			PopupManager.instance.HidePopup();
		}
		if(pendingOverride) {
			pendingOverride = false;
			PopupManager.instance.ShowPopup(
				"Somebody logged in as you. Closing connection");
        }
		if(pendingWatchResult != 0) {
			// A value of 0 means nothing pending; any code other than WATCH_FAIL_NO_ROOM shows the
			// not-playing message.
			string messageKey = pendingWatchResult == BaseErrorCodes.WATCH_FAIL_NO_ROOM ? "Invalid code or the game room does not exist" : "The room is not playing yet";
			pendingWatchResult = 0;
			PopupManager.instance.ShowPopup(
				Texts.inst.get(messageKey),
				Texts.inst.get("OK"),
				new UnityEngine.Events.UnityAction<int>((int buttonIndex) => {
					// Whatever button is pressed, the scene leaves the game and loads InitScene.
					leaveGame();
					Scenes.Load("InitScene");
				})
			);
		}
		// pendingAdminMessage is a text key resolved through Texts; clearing it after showing
		// limits it to one popup.
		if(pendingAdminMessage != string.Empty) {
			PopupManager.instance.ShowPopup(Texts.inst.get(pendingAdminMessage));
			pendingAdminMessage = string.Empty;
		}

		if(achievementsToShow.Count > 0) {
			Achievement achievement = achievementsToShow[0];
			achievementsToShow.RemoveAt(0);
			// Each achievement appears 2 seconds after it leaves the queue; onBoxClick ignores
			// board clicks while any achievement item is on screen.
			StartCoroutine(ShowAchievementAfter(2f, achievement));
		}

		if (Input.GetKeyDown(KeyCode.Escape)) {
            onClose();
		}

		if(Input.GetMouseButtonDown(0)) {
			Utils.trace ("Input.GetMouseButtonDown()");
			// Board clicks use a 3D raycast from the main camera, so only objects with colliders
			// respond.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
			if (Physics.Raycast(ray, out RaycastHit hit))
			{
				String name = hit.collider.name;
				Utils.trace ("CLICK ON: " + name);

				bool pointerOverUI = EventSystem.current.IsPointerOverGameObject();
				int landClicked = -1;
				// Land colliders carry a four-character prefix and a 1-based number: "Box12"
				// parses to 12 and becomes land index 11. A negative index is ignored, and while
				// strategy cards are on, clicks wait until Time.time reaches
				// strategyCardClickedTime.
				if (name.IndexOf ("Box") > -1)
				{
					landClicked = Utils.parseInt (name.Substring (4)) - 1;
					if(landClicked > -1) {
						if(!strategyCards || Time.time >= strategyCardClickedTime)
							onBoxClick (landClicked);
					}
				}
				else if(name.IndexOf ("Pawn ") == 0 || Array.IndexOf (_model.smallPawnsOrder, name) > -1) {
					Utils.trace ("PAWN HIT: " + name);
					bool isPawn = name.IndexOf ("Pawn") == 0;
					foreach (PlayerVO player in players) {
						if (playingStrategyCard == null || playingStrategyCard.options == null || playingStrategyCard.options.Length == 0)
							continue;
						if (Array.IndexOf(playingStrategyCard.options, player.playerID) == -1)
							continue;
						if (player.pawnID == name || name.ToLower().IndexOf(player.colorID.ToLower()) > -1) {
							GameObject pawn = !isPawn ? playerPawns[player.pawnID] : playerPawns[player.colorID];
							Utils.trace ("ALL OK for plr: " + player.playerID);
							strategyOnLand(player.playerID, false);
							break;
						} else
							Utils.trace ("Pawn mismatch: " + player.pawnID + "|" + name + "|" + player.colorID);
					}
				}

				// Clicks on lands 1–39 outside 9–17, or on the center and the two packs, close the
				// trade buttons and options menu; other land indices leave them open.
				if ((landClicked > 0 && landClicked < 40 && landClicked != 9 && landClicked != 10 && landClicked != 11 && landClicked != 12 && landClicked != 13 &&
				    landClicked != 14 && landClicked != 15 && landClicked != 16 && landClicked != 17) ||
					name == "Center" || name == "Pack Treasure" || name == "Pack Clover") {
					tradeButtons.SetActive (false);
					optionsMenu.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Builds one popup from the AchievementItem prefab after the delay. SetParent with false keeps
	/// the prefab's local layout inside achievementsHolder, whose child count onBoxClick uses to
	/// block clicks.
	/// </summary>
	public IEnumerator ShowAchievementAfter(float delaySeconds, Achievement achievement)
	{
		yield return new WaitForSeconds(delaySeconds);
		GameObject achievementItem = (GameObject)Instantiate(Resources.Load ("Prefabs/AchievementItem"));
		AchievementMono achievementMono = achievementItem.transform.Find("AchievementItem").GetComponent<AchievementMono> ();
		achievementMono.setData (achievement);
		achievementItem.transform.SetParent (achievementsHolder.transform, false);
		SoundUtils.instance.playSound (SoundUtils.ACHIEVEMENT);
	}

	/// <summary>
	/// Marks the local player immune and shows the shield button as a non-interactive indicator;
	/// iTween RotateBy counts whole turns, so it spins three times around y.
	/// </summary>
	public IEnumerator ShowShieldAfter(float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		_model.player.hasImmunity = true;
		immunityButton.SetActive(true);
		immunityButton.GetComponent<Button>().interactable = false;
		iTween.RotateBy(immunityButton, iTween.Hash("y", 3));
	}

	/// <summary>
	/// Lands outside the offered list are ignored. After sending, the mode and list are cleared
	/// before enableLands, so a second click cannot send another request.
	/// </summary>
	private void lightingOn(int landNum) {
		string landID = "land" + landNum;
		if(Array.IndexOf(lightingOnLands, landID) == -1)
			return;
		CardVO card = getPropertyCardByID(landID);
		sendGame("lighting_request", new LightingRequestCmd(landNum));
		lightingSelectionEnabled = false;
		lightingOnLands = new string[0];
		enableLands();
	}

	/// <summary>
	/// Removes the highlight added by selectPlayersForStrategyCard by keeping only each pawn's
	/// first material. Pawns with an empty pawnID are keyed by colorID with the renderer on the
	/// root; others are keyed by pawnID with the renderer on a child. Missing keys are traced and
	/// skipped.
	/// </summary>
	public void clearPawnHighlights() {
		foreach (PlayerVO player in players) {
			GameObject pawn;
			if (player.pawnID == string.Empty || player.pawnID == null) {
				if(!playerPawns.ContainsKey(player.colorID)) {
					Utils.trace("[ERROR] playerPawns does not contain color:" + player.colorID);
					continue;
				}
				pawn = playerPawns[player.colorID];
				Material mat = pawn.GetComponent<Renderer>().materials[0];
				pawn.GetComponent<Renderer>().materials = new Material[]{mat};
			} else {
				if(!playerPawns.ContainsKey(player.pawnID)) {
					Utils.trace("[ERROR] playerPawns does not contain PawnID:" + player.pawnID);
					continue;
				}
				pawn = playerPawns[player.pawnID];
				Material mat = pawn.GetComponentInChildren<Renderer>().materials[0];
				pawn.GetComponentInChildren<Renderer>().materials = new Material[]{mat};
			}
		}
	}

	/// <summary>
	/// selectionID is a land number when isLand is true, otherwise a player ID, and it must appear
	/// in playingStrategyCardLandOptions or the card's options. Player choices clear pawn
	/// highlights before that check. On success the card, its land options and the mode are reset
	/// and the cards holder is hidden.
	/// </summary>
	private void strategyOnLand(int selectionID, bool isLand) {
		if (isLand) {
			string landID = "land" + selectionID;
			if(Array.IndexOf(playingStrategyCardLandOptions, landID) == -1)
				return;
		} else {
			clearPawnHighlights();
			if(playingStrategyCard == null || playingStrategyCard.options == null || Array.IndexOf(playingStrategyCard.options, selectionID) == -1)
				return;
		}

		sendGame("play_strategy_card", new PlayStrategyCardRequestCmd(playingStrategyCard.id, selectionID));
		rollButtonImage.SetActive(false);
		strategyLandSelectionEnabled = false;
		playingStrategyCardLandOptions = new string[0];
		playingStrategyCard = null;
		enableLands();
		strategyCardsHolder.SetActive(false);
	}

	/// <summary>
	/// isTrap goes into the request and also picks which selection flag is cleared; the shared land
	/// list is emptied either way.
	/// </summary>
	private void trapBedOn(int landNum, bool isTrap) {
		string landID = "land" + landNum;
		if(Array.IndexOf(trapBedOnLands, landID) == -1)
			return;
		CardVO card = getPropertyCardByID(landID);
		Utils.trace("Trapping/Bed on " + landNum + " isTrap: " + isTrap);
		sendGame("trap_bed_request", new TrapBedRequestCmd(landNum, isTrap));
		if (isTrap) {
			trapSelectionEnabled = false;
		} else {
			bedSelectionEnabled = false;
		}
		trapBedOnLands = new string[0];
		enableLands();
	}


	/// <summary>
	/// Rejects indices outside 0–39 and clicks while an achievement or tutorial help is showing.
	/// Only the first enabled mode in this chain handles the click, so an earlier flag wins over a
	/// later one; with none set, the land info panel opens.
	/// </summary>
	private void onBoxClick(int landNum) {
		if (landNum < 0 || landNum >= 40)
			return;
		if(achievementsHolder != null && achievementsHolder.transform != null && achievementsHolder.transform.childCount > 0)
			return;
		if(tutorialMode && tutorial != null && tutorial.hasVisibleHelp)
			return;

		string landID = "land" + landNum;
		// Build, sell and both mortgage modes stay on after sending, so several lands can be
		// handled in a row; canBuildOn and canSellOn check the even-spread rule locally first.
		if (buildEnabled) {
			if(Array.IndexOf(buildOnLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			bool canBuild = canBuildOn((LandVO)card);
			if(canBuild) {
					sendGame("build", new BuildRequestCmd(landNum));
			}
		} else if(sellEnabled) {
			if(Array.IndexOf(sellOnLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			bool canSell = canSellOn((LandVO)card);
			if(canSell) {
				sendGame("sell", new SellRequestCmd(landNum));
			}
		} else if(mortageEnabled) {
			if(Array.IndexOf(mortageAvailableLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			if(card == null || card.isMortaged)
				return;
			if(card is LandVO && (((LandVO)card).numHouses > 0 || ((LandVO)card).hasHotel))
				return;
				sendGame("mortage_unmortage", new MortageRequestCmd(landNum, true));
		} else if(unmortageEnabled) {
			if(Array.IndexOf(unmortageAvailableLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			if(card == null || !card.isMortaged)
				return;
			// Lifting a mortgage costs the mortgage value plus 10%: with mortage 100 the player
			// needs at least 110 money.
			if(_model.player == null || (card.mortage + card.mortage * 0.1) > _model.player.money)
				return;
			if(card is LandVO && (((LandVO)card).numHouses > 0 || ((LandVO)card).hasHotel))
				return;
			sendGame("mortage_unmortage", new MortageRequestCmd(landNum, false));
		} else if(travelEnabled) {
			if(Array.IndexOf(travelAvailableLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			if(card == null || card.isMortaged || _model.player == null)
				return;
			if(card.ownerID != _model.player.playerID)
				return;
			sendGame("travel", new TravelRequestCmd(landNum));
			onTravelCloseClick(null);
		} else if(hitEnabled) {
			// Hit and olympics are one-shot choices: flag and list are cleared before enableLands
			// restores the normal board.
			if(Array.IndexOf(hitOnLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			sendGame("hit", new HitRequestCmd(landNum));
			hitEnabled = false;
			hitOnLands = new string[0];
			enableLands();
		} else if(olympicsSelectionEnabled) {
			if(Array.IndexOf(olympicsOnLands, landID) == -1)
				return;
			CardVO card = getPropertyCardByID(landID);
			sendGame("olympics_request", new OlympicsRequestCmd(landNum));
			olympicsSelectionEnabled = false;
			olympicsOnLands = new string[0];
			enableLands();
		} else if(lightingSelectionEnabled) {
			lightingOn(landNum);
		} else if(trapSelectionEnabled) {
			if(landNum == -1)
				landNum = 0;
			trapBedOn(landNum, true);
		} else if(bedSelectionEnabled) {
			if(landNum == -1)
				landNum = 0;
			trapBedOn(landNum, false);
		} else if(strategyLandSelectionEnabled) {
			strategyOnLand(landNum, true);
		} else {
			showLandInfoPanel(landNum);
		}
	}

	/// <summary>
	/// Even-building rule over the player's lands of the same colorID: building is refused if a
	/// sibling without a hotel has fewer houses than the target. With the target at 2 houses, a
	/// sibling at 1 returns false and a sibling at 2 or 3 returns true. A target with a hotel or a
	/// missing player returns false.
	/// </summary>
	private bool canBuildOn(LandVO land) {
		if(land == null)
			return false;
		string color = land.colorID;
		if(land.hasHotel)
			return false;
		if(_model.player == null)
			return false;
		foreach (CardVO card in propertyCards) {
			if(card == null)
				continue;
			if(card is LandVO && card.ownerID == _model.player.playerID) {
				LandVO theLand = (LandVO)card;
				if(theLand.colorID == color && land.id != card.id && theLand.numHouses < land.numHouses && !theLand.hasHotel) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Mirror of canBuildOn: the target needs houses or a hotel, and without a hotel it is refused
	/// when a same-color sibling has a hotel or more houses. Target at 1 house with a sibling at 2
	/// returns false; target at 2 with a sibling at 1 returns true. A target with a hotel passes
	/// both sibling checks.
	/// </summary>
	private bool canSellOn(LandVO land) {
		if(land == null)
			return false;
		string color = land.colorID;
		if(land.numHouses == 0 && !land.hasHotel)
			return false;
		if(_model.player == null)
			return false;
		foreach (CardVO card in propertyCards) {
			if(card == null)
				continue;
			if(card is LandVO && card.ownerID == _model.player.playerID) {
				LandVO theLand = (LandVO)card;
				if(theLand.colorID == color && land.id != card.id && theLand.hasHotel && !land.hasHotel) {
					return false;
				}
				if(theLand.colorID == color && land.id != card.id && theLand.numHouses > land.numHouses && !land.hasHotel) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The null check also covers a panel destroyed during the wait, because Unity's comparison
	/// treats destroyed objects as null.
	/// </summary>
	public IEnumerator HidePanelAfter(float delaySeconds, GameObject panel)
	{
		yield return new WaitForSeconds(delaySeconds);
		if(panel != null)
			panel.SetActive(false);
	}

	public IEnumerator ShowStrategyCardsAfterIntro(float delaySeconds) {
		yield return new WaitForSeconds(delaySeconds);
		// Clearing showStrategyCardsCoroutine marks the delayed show as done; the holder opens
		// only if strategy cards are on and the player holds at least one.
		showStrategyCardsCoroutine = null;
		if (strategyCards && _model.player != null && _model.player.strategyCards != null && _model.player.strategyCards.Count > 0) {
			strategyCardsHolder.SetActive (true);
		}
	}

	//status implementation
	public void SetStatus(string text)
	{
		// Sets the label on statusImage's child Text, then StatusMono fades it in.
		statusImage.GetComponentInChildren<Text>().text = text;
		StatusMono statusMono = statusImage.GetComponent<StatusMono>();
		statusMono.FadeIn();
	}

	/// <summary>
	/// Moves a pawn from currentIndex to moveToIndex one square per step on a 40-square loop,
	/// forward wrapping 39 to 0 or backward wrapping 0 to 39, waiting the step time between
	/// squares.
	/// </summary>
	public IEnumerator PawnMovement(PlayerVO player, int currentIndex, int moveToIndex, bool isBackward = false, bool isJail = false, float delaySecs = 0) {
		if(delaySecs > 0)
			yield return new WaitForSeconds(delaySecs);
		// pawnID is never null (PlayerVO and CommandHandler store string.Empty); when it is empty,
		// the pawn is keyed by colorID.
		string pawnID = player.pawnID != string.Empty ? player.pawnID : player.colorID;
		// Forward distance, used only to pick the speed: 35 to 5 gives (40-35)+5 = 10, and equal
		// indices give 40 while the loop runs no steps. Long forward moves and backward moves to
		// square 10 use flat, silent 0.15 s steps instead of 0.22 s hops.
		int numSquares = moveToIndex <= currentIndex ? (40 - currentIndex) + moveToIndex: moveToIndex - currentIndex;
		Debug.Log("NUM SQUARES " + numSquares);
		bool isFast = (!isBackward && numSquares > _model.SPEED_MOVE_AFTER_X) || (isBackward && moveToIndex == 10);
		float time = isFast ? 0.15f : 0.22f;
		if(!playerPawns.ContainsKey (pawnID)) {
			Utils.trace ("[ERROR] PLAYER PAWN NOT FOUND #3 pawnID::" + pawnID);
		}
		var pawn = playerPawns [pawnID];
		Vector3 offset = pawnOffsets [player.colorID];
		// A jail move to square 10 starts the siren and the jail achievement up front; the cell
		// drops only after the pawn arrives.
		if(moveToIndex == 10) {
			if(isJail) {
				SoundUtils.instance.playSound(SoundUtils.SIRENE, 0, -1);
				AchievementsManager.getInstance().gotoJail();
			}
		}
		// The pawn snaps to the start square first, so the first step's arc starts from a known
		// cell.
		pawn.transform.position = cells[currentIndex].transform.position + offset;
		// Loop over path
		int currInx = currentIndex;
		int numIters = 0;
		WaitForSeconds wait = new WaitForSeconds(time);
		while(currInx != moveToIndex) {
			if(isBackward) {
				currInx = currInx <= 0 ? 39 : currInx - 1;
			} else {
				currInx = (currInx + 1) % 40;
			}
			Vector3 start = pawn.transform.position;
			Vector3 end = cells[currInx].transform.position + offset;
			
			// Calculate halfway point with height
			Vector3 mid = (start + end) / 2f;
		
			// Modify height based on camera
			if(!isFast && is3DView) {
				// add height
				mid.z += 0.7f;
			} else if(!isFast && !is3DView) {
				// add height
				mid.y += 0.7f;
			}
		
			// Each step is a three-point iTween path through a midpoint raised 0.7 on z in 3D view
			// or on y in 2D, giving a hop; fast moves stay flat.
			var path = new [] { start, mid, end };
			iTween.MoveTo (pawn, iTween.Hash ("path", path, "delay", 0, "time", time, "easetype", iTween.EaseType.linear));
			if(!isFast)
				SoundUtils.instance.playSound(SoundUtils.MOVE);
			// One WaitForSeconds instance is reused for every step.
			yield return wait;
			numIters++;
			// A full lap takes at most 40 steps, so more than 42 iterations stops the loop with an
			// error.
			if(numIters > 42) {
				Debug.LogError("PAWN ANIMATION FREEZES!!! " + numIters + " currInx:" + currInx + " currentIndex:" + currentIndex + " moveToIndex:" + moveToIndex);
				break;
			}
		}
		Debug.Log("Pawn Movement Finished");
		//if current player put jail down
		if(!jailDown && moveToIndex == 10) {
			if(isJail) {
				playJailCellDown();
			}
		}
	}

	/// <summary>
	/// jailDown makes both jail calls idempotent: the cell drops to local z 6.7 only when up and
	/// rises to 120 only when down.
	/// </summary>
	private void playJailCellDown() {
		if(!jailDown) {
			SoundUtils.instance.playSound(SoundUtils.JAIL_DOWN, 0, 0.5f);
			iTween.MoveTo (jail, iTween.Hash ("position", new Vector3 (jail.transform.localPosition.x, jail.transform.localPosition.y, 6.7f), "time", 1f, "islocal", true, "easetype", "easeOutBounce"));
			jailDown = true;
		}
	}

	public void playJailCellUp() {
		if(jailDown) {
			SoundUtils.instance.playSound(SoundUtils.JAIL_UP, 0, 0.5f);
			iTween.MoveTo (jail, iTween.Hash ("position", new Vector3 (jail.transform.localPosition.x, jail.transform.localPosition.y, 120f), "time", 0.6f, "islocal", true, "easetype", "easeInQuart"));
			jailDown = false;
		}
	}
	/// <summary>
	/// Dice values must be 1–6, since each indexes its controller array at value minus one; a 0
	/// value or missing die aborts. The third die counts only when isSpeedDice.
	/// </summary>
	public void playDices(int dice1Val, int dice2Val, String diceID, int dice3Val = 0) {
		if (dice1 == null || dice2 == null || dice1Animator == null || dice2Animator == null || (dice3 == null && isSpeedDice)) {
			Utils.trace ("[ERROR] Some dice/controller is null");
			return;
		}
		if(dice1Val == 0 || dice2Val == 0 || (dice3Val == 0 && isSpeedDice)) {
			Utils.trace ("[ERROR] Some dice is 0. dice1Val:" + dice1Val + " dice2Val: " + dice2Val);
			return;
		}
		dice1.SetActive (true);
		dice2.SetActive (true);
		if (isSpeedDice) {
			dice3.SetActive (true);
			dice3.GetComponent<Renderer> ().material = Resources.Load<Material> ("Materials/SpeedDice");
		}
		// Materials load once per diceID from Materials/ and are cached in diceMaterials; if the
		// add fails it is traced and the dice keep their current material.
		if (!diceMaterials.ContainsKey (diceID)) {
			try {
				diceMaterials.Add (diceID, Resources.Load<Material> ("Materials/" + diceID));
			} catch (Exception) {
				Utils.trace ("[ERROR] Unable to load dice material: " + diceID);
			}
		}
		if (diceMaterials.ContainsKey (diceID)) {
			dice1.GetComponent<Renderer> ().material = diceMaterials [diceID];
			dice2.GetComponent<Renderer> ().material = diceMaterials [diceID];
		}
		//fix glitch with animation
		dice1Animator.runtimeAnimatorController = null;
		dice2Animator.runtimeAnimatorController = null;
		dice3Animator.runtimeAnimatorController = null;
		// The 2D or 3D controller set follows is3DView; setting null just before makes a repeated
		// value restart its roll.
		dice1Animator.runtimeAnimatorController = !is3DView ? diceControllers2D [dice1Val - 1] : diceControllers [dice1Val - 1];
		dice2Animator.runtimeAnimatorController = !is3DView ? diceControllers2D [dice2Val - 1] : diceControllers [dice2Val - 1];
		if (isSpeedDice) {
			dice3Animator.runtimeAnimatorController = !is3DView ? diceControllers2D [dice3Val - 1] : diceControllers [dice3Val - 1];
		}
	}

	public void playLuckCard(string text) {
		Debug.Log ("#playLuckCard");
		Text cardText = luckCardAnimator.transform.Find("TextCanvas/Text").GetComponent<Text>();
		cardText.text = text;
		// Best-fit text sizing is turned off for ZH and JA.
		cardText.resizeTextForBestFit = Texts.inst.lang != "ZH" && Texts.inst.lang != "JA";
		// Clearing and then reassigning the controller replays the card animation, using the 2D or
		// 3D controller to match is3DView.
		luckCardAnimator.runtimeAnimatorController = null;
		luckCardAnimator.runtimeAnimatorController = !is3DView ? luckCardController2D : luckCardController;
	}

	public void playChestCard(string text) {
		Debug.Log ("#playChestCard");
		Text cardText = chestCardAnimator.transform.Find("TextCanvas/Text").GetComponent<Text>();
		cardText.text = text;
		cardText.resizeTextForBestFit = Texts.inst.lang != "ZH" && Texts.inst.lang != "JA";
		chestCardAnimator.runtimeAnimatorController = null;
		chestCardAnimator.runtimeAnimatorController = !is3DView ? chestCardController2D : chestCardController;
	}

	/// <summary>
	/// Dropping the controllers stops any roll from running while the dice are hidden.
	/// </summary>
	public void hideDices() {
		dice1.SetActive (false);
		dice2.SetActive (false);
		dice3.SetActive (false);
		//fix problem with movement
		dice1Animator.runtimeAnimatorController = null;
		dice2Animator.runtimeAnimatorController = null;
		dice3Animator.runtimeAnimatorController = null;
	}

	/// <summary>
	/// percents is sent as the spin input; playerWheeled later shows a spin from an index and
	/// percents.
	/// </summary>
	public void onWheelSpin(int percents) {
		sendGame ("wheel", new WheelRequest (percents));
	}

	public void onRevolverAction(bool isShoot, string shootRisk) {
		sendGame ("shoot", new ShootRequest (isShoot, shootRisk));
	}

	public void playerWheeled(int index, int percents) {
		wheelOfFortunePanel.SetActive (true);
		wheelOfFortuneController.spin (percents, index);
	}

	/// <summary>
	/// Replays a shot result: the roulette is cleared and its buttons hidden before serverShoot,
	/// which receives the inverse of isAlive.
	/// </summary>
	public void playerShooted(bool isAlive, string numBullets) {
		russianRoulettePanel.SetActive (true);
		russianRouletteController.clear ();
		russianRouletteController.hideButtons ();
		russianRouletteController.serverShoot (!isAlive, numBullets);
	}

	/// <summary>
	/// selectTornadoHit, selectOlympics, selectLighting and selectTrapBed share one pattern: hide
	/// trade buttons, disable all lands and actions, turn land numbers into "landN" IDs (4 becomes
	/// "land4"), store them with the mode flag onBoxClick checks, and enable only those lands.
	/// </summary>
	public void selectTornadoHit(int[] lands)
	{
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		string[] landIDs = new string[lands.Length];
		for(int i = 0; i < lands.Length; i++) {
			landIDs[i] = "land" + lands[i];
		}

		hitOnLands = landIDs;
		hitEnabled = true;

		enableSomeLands(landIDs);
	}

	public void selectOlympics(int[] lands)
	{
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		string[] landIDs = new string[lands.Length];
		for(int i = 0; i < lands.Length; i++) {
			landIDs[i] = "land" + lands[i];
		}

		olympicsOnLands = landIDs;
		olympicsSelectionEnabled = true;

		enableSomeLands(landIDs);
	}

	public void selectLighting(int[] lands)
	{
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		string[] landIDs = new string[lands.Length];
		for(int i = 0; i < lands.Length; i++) {
			landIDs[i] = "land" + lands[i];
		}

		lightingOnLands = landIDs;
		lightingSelectionEnabled = true;

		enableSomeLands(landIDs);
	}

	/// <summary>
	/// Sets only the mode flag; the built IDs go to enableSomeLands, while strategyOnLand checks
	/// clicks against playingStrategyCardLandOptions.
	/// </summary>
	public void selectLandsForStrategyCard(int[] lands) {
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		string[] landIDs = new string[lands.Length];
		for(int i = 0; i < lands.Length; i++) {
			landIDs[i] = "land" + lands[i];
		}

		strategyLandSelectionEnabled = true;

		enableSomeLands(landIDs);
	}

	/// <summary>
	/// Uses the land mode flag as well, so board clicks still reach strategyOnLand. Each chosen
	/// player's pawn gets selectPlayerMaterial as a second material, which clearPawnHighlights
	/// strips later; unknown player IDs are skipped.
	/// </summary>
	public void selectPlayersForStrategyCard(int[] players) {
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		strategyLandSelectionEnabled = true;

		foreach(int playerID in players) {
			PlayerVO player = getPlayerByID(playerID);
			if (player != null && selectPlayerMaterial != null) {
				GameObject pawn;
				if(player.pawnID == string.Empty || player.pawnID == null) {
					pawn = playerPawns[player.colorID];
					Material mat = pawn.GetComponent<Renderer>().materials[0];
					pawn.GetComponent<Renderer>().materials = new Material[]{mat, selectPlayerMaterial};
				} else {
					pawn = playerPawns[player.pawnID];
					Material mat = pawn.GetComponentInChildren<Renderer>().materials[0];
					pawn.GetComponentInChildren<Renderer>().materials = new Material[]{mat, selectPlayerMaterial};
				}
			}
		}
	}

	/// <summary>
	/// isTrap sets exactly one of the trap and bed flags, and both modes share trapBedOnLands.
	/// </summary>
	public void selectTrapBed(int[] lands, bool isTrap)
	{
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();

		string[] landIDs = new string[lands.Length];
		for(int i = 0; i < lands.Length; i++) {
			landIDs[i] = "land" + lands[i];
		}

		trapBedOnLands = landIDs;
		trapSelectionEnabled = isTrap;
		bedSelectionEnabled = !isTrap;

		enableSomeLands(landIDs);
	}

	public void showWheel() {
		wheelOfFortunePanel.SetActive (true);
		wheelOfFortuneController.reset (true);
	}
	
	public void showShoot() {
		Utils.trace ("[INFO]shoot shown");
		russianRoulettePanel.SetActive (true);
		russianRouletteController.clear ();
	}

	private void debug(string text) {
	}

//====================================== Some util functions
	public PlayerVO getPlayerByViewID(string viewID) {
		// Linear search returning the first match, or null after a trace, so callers must check
		// for null.
		foreach (PlayerVO player in players) {
			if(player.viewID == viewID)
				return player;
		}
		Utils.trace ("[ERROR] PLAYER NOT FOUND WITH VIEW " + viewID);
		return null;
	}

	/// <summary>
	/// Collects each property card with a matching ownerID in propertyCards order; returns an empty
	/// array when none match.
	/// </summary>
	public CardVO[] getPlayerProperties(int playerID) {
		List<CardVO> props = new List<CardVO>();
		foreach (CardVO card in propertyCards) {
			if(card.ownerID == playerID) {
				props.Add(card);
			}
		}
		return props.ToArray();
	}

	public PlayerVO getPlayerByID(int id) {
		// Same search by playerID, returning null after a trace when absent.
		foreach (PlayerVO player in players) {
			if(player.playerID == id)
				return player;
		}
		Utils.trace ("[ERROR] PLAYER NOT FOUND " + id);
		return null;
	}

	public static string getNameType()
	{
		// Empty and "world" name types both map to an empty string; any other value is returned
		// unchanged.
		if(ModelLocator.getInstance().nameType == string.Empty || ModelLocator.getInstance().nameType == "world")
			return string.Empty;
		return ModelLocator.getInstance().nameType;
	}
}
