/*
 * Builds the game screen once. It finds each canvas, panel and button, attaches the MonopolyScene
 * handler methods to them, fills their labels from Texts.inst, and sets what is visible at the
 * start from _model.mode, tutorialMode, is3DView, Config.OS and the "isWatch" scene parameter. It
 * then collects the board objects (pawns and their offsets, cells, boxes, materials, dice
 * animators and controllers, map labels and spawned prefabs) into fields that the rest of the
 * class reads. The order of steps matters because GameObject.Find returns only active objects, so
 * each object found that way is looked up before anything hides it or its parent. The dictionaries
 * are filled with Add, which throws on a repeated key, so the lookups run only once per scene
 * instance.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Oblalin.Client;
using System.Collections.Generic;
using FireSocket;
using System.Linq;
using UnityEngine.EventSystems;
using FireSocket.Packets;
using UnityEngine.Purchasing;
using UnityEngine.Networking;

public partial class MonopolyScene : OblalinMonoBehaviour
{
    void setupUI()
    {
        // Must come first: every later Utils.FindInactiveGameObject lookup uses UICanvas as its
        // search root, and the absolute path "/2DCanvas" only resolves while that root object is
        // active.
        UICanvas = GameObject.Find("/2DCanvas");

        GameObject exitButtonGO = GameObject.Find("ExitButton");
        // Each handler is wrapped in a lambda so the listener can call a parameterless method on
        // this instance.
        exitButtonGO.GetComponent<Button>().onClick.AddListener(() => { onClose(); });

        optionsButton = GameObject.Find("OptionsButton");
        optionsButton.GetComponent<Button>().onClick.AddListener(() => { onOptions(); });
        // The options button is hidden during the tutorial, so its menu cannot be opened there.
        optionsButton.SetActive( !tutorialMode);

        fsButton = GameObject.Find("FSButton");
        // Fullscreen uses a PointerDown trigger rather than onClick, so it fires on press instead
        // of on release; the button only appears when Config.OS is exactly "desktop".
        Utils.addEventListener(fsButton.GetComponent<Button>(), onFS, EventTriggerType.PointerDown);
        fsButton.SetActive(Config.OS == "desktop");

        infoButton = Utils.FindInactiveGameObject(UICanvas, "InfoButton");
        infoButton.GetComponent<Button>().onClick.AddListener(() => { onInfo(); });
        // The info button is always shown once it is found, whatever its state in the scene.
        infoButton.SetActive(true);

        GameObject chatButton = GameObject.Find("ChatButton");
        chatButton.GetComponent<Button>().onClick.AddListener(() => { onChatClick(); });
        // Chat is shown only for the networked modes, MULTIPLAYER and BLUETOOTH; other modes hide
        // it.
        chatButton.SetActive(_model.mode == ModelLocator.MULTIPLAYER || _model.mode == ModelLocator.BLUETOOTH);

        immunityButton = Utils.FindInactiveGameObject(UICanvas, "ImmunityButton");
        immunityButton.GetComponent<Button>().onClick.AddListener(() => { onImmunityClick(); });
        // The immunity button starts both hidden and non-interactable, so other code has to enable
        // both before the player can use it.
        immunityButton.SetActive(false);
        immunityButton.GetComponent<Button>().interactable = false;

        // Cameras
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // Only one of the two cameras is active at a time: is3DView true enables Main Camera,
        // false enables 2D Camera.
        camera2D = GameObject.Find("2D Camera").GetComponent<Camera>();
        
        camera2D.gameObject.SetActive(!is3DView);
        mainCamera.gameObject.SetActive(is3DView);

        buttonsCanvas3D = Utils.FindInactiveGameObject(UICanvas, "ButtonsCanvas");
        buttonsCanvas2D = Utils.FindInactiveGameObject(UICanvas, "ButtonsCanvas2D");
        // At startup the 3D button set is shown and the 2D set is hidden, whatever is3DView is.
        buttonsCanvas2D.SetActive(false);
        buttonsCanvas3D.SetActive(true);

        strategyCardsHolder = Utils.FindInactiveGameObject(UICanvas, "StrategyCards");
        strategyCardsHolder.SetActive(false);

        // Option Menu Buttons
        tradeButton = UICanvas.transform.Find("ButtonsCanvas/TradeButton").GetComponent<Button>();
        // Each option button comes in a pair, one under ButtonsCanvas and one under
        // ButtonsCanvas2D. Both get the same localized label and the same handler, so either view
        // performs the same action.
        tradeButton.GetComponentInChildren<Text>().text = Texts.inst.get("TRADE");
        tradeButton.onClick.AddListener(() => { onTradeClick(); });

        tradeButton2D = UICanvas.transform.Find("ButtonsCanvas2D/TradeButton").GetComponent<Button>();
        tradeButton2D.GetComponentInChildren<Text>().text = Texts.inst.get("TRADE");
        tradeButton2D.onClick.AddListener(() => { onTradeClick(); });

        buildButton = UICanvas.transform.Find("ButtonsCanvas2D/BuildButton").GetComponent<Button>();
        buildButton.GetComponentInChildren<Text>().text = Texts.inst.get("BUILD");

        buildButton2D = UICanvas.transform.Find("ButtonsCanvas/BuildButton").GetComponent<Button>();
        buildButton2D.GetComponentInChildren<Text>().text = Texts.inst.get("BUILD");

        sellButton = UICanvas.transform.Find("ButtonsCanvas/SellButton").GetComponent<Button>();
        sellButton.GetComponentInChildren<Text>().text = Texts.inst.get("SELL");

        sellButton2D = UICanvas.transform.Find("ButtonsCanvas2D/SellButton").GetComponent<Button>();
        sellButton2D.GetComponentInChildren<Text>().text = Texts.inst.get("SELL");

        mortgageButton = UICanvas.transform.Find("ButtonsCanvas/MortgageButton").GetComponent<Button>();
        mortgageButton.GetComponentInChildren<Text>().text = Texts.inst.get("MORTGAGING");

        mortgageButton2D = UICanvas.transform.Find("ButtonsCanvas2D/MortgageButton").GetComponent<Button>();
        mortgageButton2D.GetComponentInChildren<Text>().text = Texts.inst.get("MORTGAGING");

        redeemButton = UICanvas.transform.Find("ButtonsCanvas/RedeemButton").GetComponent<Button>();
        redeemButton.GetComponentInChildren<Text>().text = Texts.inst.get("UNMORTGAGING");

        redeemButton2D = UICanvas.transform.Find("ButtonsCanvas2D/RedeemButton").GetComponent<Button>();
        redeemButton2D.GetComponentInChildren<Text>().text = Texts.inst.get("UNMORTGAGING");

        finishTurnButton = Utils.FindInactiveGameObject(UICanvas, "FinishTurnButton");
        finishTurnButton.GetComponentInChildren<Text>().text = Texts.inst.get("DONE");

        bankruptButton = Utils.FindInactiveGameObject(UICanvas, "BankruptButton");
        bankruptButton.GetComponentInChildren<Text>().text = Texts.inst.get("DECLARE BANCRUPCY");

        // The build buttons use PointerClick event triggers, while sell, mortgage and redeem use
        // Button.onClick. Both build buttons call onBuildClick, whichever canvas they belong to.
        Utils.addEventListener(buildButton, onBuildClick, EventTriggerType.PointerClick);
        sellButton.onClick.AddListener(() => { onSellClick(); });
        mortgageButton.onClick.AddListener(() => { onMortgageClick(); });
        redeemButton.onClick.AddListener(() => { onRedeemClick(); });

        Utils.addEventListener(buildButton2D, onBuildClick, EventTriggerType.PointerClick);
        sellButton2D.onClick.AddListener(() => { onSellClick(); });
        mortgageButton2D.onClick.AddListener(() => { onMortgageClick(); });
        redeemButton2D.onClick.AddListener(() => { onRedeemClick(); });

        // Found by absolute path with GameObject.Find, so TradeButtons must be active when the
        // scene loads. After it is hidden here, only the stored field can reach it.
        tradeButtons = GameObject.Find("/2DCanvas/TradeButtons");
        tradeButtons.SetActive(false);

        travelButton = GameObject.Find("/2DCanvas/TravelButton");
        travelButton.GetComponent<Button>().onClick.AddListener(() => { onTravelClick(); });
        travelButton.SetActive(false);
                

        GameObject popupManager = Utils.FindInactiveGameObject(UICanvas, "PopupManager");
        // PopupManager is forced active no matter how it was saved in the scene.
        popupManager.SetActive(true);

        statusImage = Utils.FindInactiveGameObject(UICanvas, "StatusImage");
        statusImage.SetActive(false);

        //Option Menu Actions
        bankruptButton.GetComponent<Button>().onClick.AddListener(() => { onBankruptClick(); });
        finishTurnButton.GetComponent<Button>().onClick.AddListener(() => { onEndTurnClick(); });
        // Runs only after finishTurnButton and bankruptButton have been assigned and given
        // listeners, since setEndButton works on that state.
        setEndButton(false, false);

        // For Sale Actions
        forSalePanel = Utils.FindInactiveGameObject(UICanvas, "ForSalePanel");
        forSalePanel.transform.Find("Panel/BuyButton").GetComponent<Button>().onClick.AddListener(() => { onBuyClick(); });
        forSalePanel.transform.Find("Panel/AuctionButton").GetComponent<Button>().onClick.AddListener(() => { onAuctionClick(); });
        GreenBarMono forSaleGreenBarMono = forSalePanel.transform.Find("Panel/GreenBarImage").GetComponent<GreenBarMono>();
        // When the sale timer bar finishes, it does the same as pressing Auction, so a player who
        // does not decide sends the property to auction.
        forSaleGreenBarMono.onComplete = () => { onAuctionClick(); };
        forSalePanel.SetActive(false);

        // Auction Actions
        auctionPanel = Utils.FindInactiveGameObject(UICanvas, "AuctionPanel");
        auctionPanel.transform.Find("Panel/BidButton").GetComponent<Button>().onClick.AddListener(() => { onBidClick(); });
        auctionPanel.transform.Find("Panel/CancelButton").GetComponent<Button>().onClick.AddListener(() => { onFoldClick(); });
        auctionSlider = auctionPanel.transform.Find("Panel/BidSlider").GetComponent<Slider>();
        auctionBidValue = auctionPanel.transform.Find("Panel/BidImage/Text").GetComponent<Text>();
        GreenBarMono auctionGreenBarMono = auctionPanel.transform.Find("Panel/GreenBarImage").GetComponent<GreenBarMono>();
        // The auction bar's completion goes to onAuctionTimeout instead of a fold or bid, so
        // running out of time has its own handling.
        auctionGreenBarMono.onComplete = () => { onAuctionTimeout(); };
        auctionPanel.SetActive(false);

        // Land Bought Panel
        landBoughtPanel = Utils.FindInactiveGameObject(UICanvas, "LandBoughtPanel");
        landBoughtPanel.SetActive(false);

        // Strategy Panel
        strategyPanel = Utils.FindInactiveGameObject(UICanvas, "StrategyPanel");
        strategyPanel.SetActive(false);        

        // Player Mortgaged Info Panel
        playerMortgagedPanel = Utils.FindInactiveGameObject(UICanvas, "PlayerMortgagedPanel");
        playerMortgagedPanel.SetActive(false);

        // Cast Panel
        castPanel = Utils.FindInactiveGameObject(UICanvas, "CastPanel");
        castPanel.SetActive(false);

        // Pass to player Panel
        passToPlayerPanel = Utils.FindInactiveGameObject(UICanvas, "PassToPlayerPanel");
        // The confirm button is wired before the panel is hidden, so the listener is in place
        // whenever other code shows the panel.
        passToPlayerPanel.transform.Find("Panel/OKButton").GetComponent<Button>().onClick.AddListener(() => { onPassToPlayerOK(); });
        Text passToPlayerTitleText = passToPlayerPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
        passToPlayerTitleText.text = Texts.inst.get("PASS");

        passToPlayerPanel.SetActive(false);

        // Game over Panel
        gameOverPanel = Utils.FindInactiveGameObject(UICanvas, "GameOverPanel");
        gameOverPanel.transform.Find("Panel/LobbyButton").GetComponent<Button>().onClick.AddListener(() => { onClose(); });
        gameOverPanel.transform.Find("Panel/ShareButton").GetComponent<Button>().onClick.AddListener(() => { onGameOverShareClick(); });
        gameOverPanel.SetActive(false);

        // The share button shows only when Utils.isDesktop() is false; this runs after the panel
        // is hidden, so it changes the child's own active flag.
        gameOverPanel.transform.Find("Panel/ShareButton").gameObject.SetActive(!Utils.isDesktop());

        //Achievement Holder 
        achievementsHolder = Utils.FindInactiveGameObject(UICanvas, "AchievementsPanel");
        achievementsHolder.SetActive(true);
        extrasPanel = Utils.FindInactiveGameObject(UICanvas, "ExtrasImagePanel");
        ExtrasPanelMono extrasPanelMono = extrasPanel.transform.Find("YellowPanel").GetComponent<ExtrasPanelMono>();
        // The extras panel can trigger sendGame and open the coins panel through these callbacks
        // without holding a reference to this scene.
        extrasPanelMono.sendGameCallback = sendGame;
        extrasPanelMono.coinsMenuCallback = showCoinsPanel;
        extrasPanel.SetActive(false);

        //tutorial Panel initialization for tutorial game//
        tutorial = Utils.FindInactiveGameObject(UICanvas, "Tutorial").GetComponent<Tutorial>();

        bugPanel = Utils.FindInactiveGameObject(UICanvas, "BugReportPanel");
        Text bugPanelTitle = bugPanel.transform.Find("YellowPanel/TitleText").GetComponent<Text>();
        bugPanelTitle.text = Texts.inst.get("REPORT BUG");
        Text bugPanelSend = bugPanel.transform.Find("YellowPanel/SendButton/Text").GetComponent<Text>();
        bugPanelSend.text = Texts.inst.get("SEND");
        // The yellow panel's world x position is stored in a static field while the panel is still
        // active, before bugPanel is hidden.
        BugReportPanelMono.panelX = Utils.FindInactiveGameObject(bugPanel, "YellowPanel").transform.position.x;

        bugPanel.SetActive(false);

        // The outer CoinsPanel stays active and only its YellowPanel child is hidden, so showing
        // coins later needs only coinsPanelCanvas toggled.
        Utils.FindInactiveGameObject(UICanvas, "CoinsPanel").SetActive(true);
        coinsPanelCanvas = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(UICanvas, "CoinsPanel"), "YellowPanel");
        coinsPanelCanvas.SetActive(false);

        wheelOfFortunePanel = Utils.FindInactiveGameObject(UICanvas, "WheelOfFortunePanel");
        wheelOfFortunePanel.SetActive(false);
        // The rotor is found through two nested lookups, WheelOfFortunePanel then WheelOfFortune
        // then RotorImage, after the panel is hidden. A spin request from the rotor is passed to
        // onWheelSpin.
        wheelOfFortuneController = Utils.FindInactiveGameObject(Utils.FindInactiveGameObject(wheelOfFortunePanel, "WheelOfFortune"), "RotorImage").GetComponent<WheelOfFortuneRotor>();
        wheelOfFortuneController.spinRequest = onWheelSpin;

        russianRoulettePanel = Utils.FindInactiveGameObject(UICanvas, "RussianRoulettePanel");
        russianRoulettePanel.SetActive(false);
        russianRouletteController = Utils.FindInactiveGameObject(russianRoulettePanel, "Panel").GetComponent<RussianRoulette>();
        // Actions from the roulette controller come back through onRevolverAction.
        russianRouletteController.onAction = onRevolverAction;

        // Rent  Panel
        rentPanel = Utils.FindInactiveGameObject(UICanvas, "RentPanel");
        rentPanel.SetActive(false);

        // Land info panel
        landInfoPanel = Utils.FindInactiveGameObject(UICanvas, "LandInfoPanel");
        Image landInfoCloseImage = landInfoPanel.transform.Find("Panel/CloseImage").GetComponent<Image>();
        Utils.addEventListener(landInfoCloseImage, onLandPanelClose, EventTriggerType.PointerClick);
        landInfoPanel.SetActive(false);

        // inventory panel
        inventoryPanel = Utils.FindInactiveGameObject(UICanvas, "InventoryPanel");
        Image inventoryCloseImage = inventoryPanel.transform.Find("CloseImage").GetComponent<Image>();
        // The inventory close image just hides the panel inline and calls no scene handler, unlike
        // the land info close.
        Utils.addEventListener(inventoryCloseImage, (Image target) => { inventoryPanel.SetActive(false); }, EventTriggerType.PointerClick);
        inventoryPanel.SetActive(false);

        // jail panel
        jailPanel = Utils.FindInactiveGameObject(UICanvas, "JailPanel");
        Text jailTitle = jailPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
        jailTitle.text = Texts.inst.get("YOU ARE IN JAIL");
        rollDoublesButton = jailPanel.transform.Find("Panel/RollDoublesButton").GetComponent<Button>();
        rollDoublesButton.onClick.AddListener(() => { onRollDoublesClick(); });
        pay100Button = jailPanel.transform.Find("Panel/Pay100Button").GetComponent<Button>();
        pay100Button.onClick.AddListener(() => { onPay100Click(); });
        useCardButton = jailPanel.transform.Find("Panel/UseCardButton").GetComponent<Button>();
        useCardButton.onClick.AddListener(() => { onUseCardClick(); });

        rollDoublesButton.GetComponentInChildren<Text>().text = Texts.inst.get("ROLL FOR DOUBLES");
        // Only the word "PAY" is translated; the " $100" amount is appended as fixed text, so the
        // label shows that amount in every language.
        pay100Button.GetComponentInChildren<Text>().text = Texts.inst.get("PAY") + " $100";
        useCardButton.GetComponentInChildren<Text>().text = Texts.inst.get("USE CARD");

        jailPanel.SetActive(false);

        // choose die panel
        chooseDicePanel = Utils.FindInactiveGameObject(UICanvas, "ChooseDicePanel");
        Text chooseDiceTitle = chooseDicePanel.transform.Find("Panel/TitleText").GetComponent<Text>();
        chooseDiceTitle.text = Texts.inst.get("CHOOSE DICE");
        playDice1Btn = chooseDicePanel.transform.Find("Panel/Dice1").GetComponent<Button>();
        // Each choice passes a fixed code to onPlayDice: 1 for the first die, 2 for the second,
        // and 3 for the DiceSum button.
        playDice1Btn.onClick.AddListener(() => { onPlayDice(1); });
        playDice2Btn = chooseDicePanel.transform.Find("Panel/Dice2").GetComponent<Button>();
        playDice2Btn.onClick.AddListener(() => { onPlayDice(2); });
        playDice3Btn = chooseDicePanel.transform.Find("Panel/DiceSum").GetComponent<Button>();
        playDice3Btn.onClick.AddListener(() => { onPlayDice(3); });
        GameObject chosenDiceGreenBar = chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;

        // The choose-dice countdown bar is visible only in MULTIPLAYER. Bluetooth and local modes
        // show the panel without a timer.
        if(_model.mode == ModelLocator.MULTIPLAYER) {
            chosenDiceGreenBar.SetActive(true);
        } else {
            chosenDiceGreenBar.SetActive(false);
        }

        chooseDicePanel.SetActive(false);

        // trade panel
        tradePanel = Utils.FindInactiveGameObject(UICanvas, "TradePanel");
        tradePanel.SetActive(false);

        // build/sell panel
        buildSellPanel = Utils.FindInactiveGameObject(UICanvas, "BuildSellPanel");
        // The inner "Panel" child is kept separately, so other code can fill or replace the panel
        // contents without searching for it again.
        buildSellPanelContent = Utils.FindInactiveGameObject(buildSellPanel, "Panel");
        Image buildSellCloseBtn = buildSellPanel.transform.Find("Panel/CloseImage").GetComponent<Image>();
        Utils.addEventListener(buildSellCloseBtn, onBuildSellCloseClick, EventTriggerType.PointerClick);
        buildSellPanel.SetActive(false);

        // mortgage/redeem panel
        mortgageRedeemPanel = Utils.FindInactiveGameObject(UICanvas, "MortgageRedeemPanel");
        mortgageRedeemPanelContent = Utils.FindInactiveGameObject(mortgageRedeemPanel, "Panel");
        Image mortgageRedeemCloseBtn = mortgageRedeemPanel.transform.Find("Panel/CloseImage").GetComponent<Image>();
        Utils.addEventListener(mortgageRedeemCloseBtn, onMortRedeemCloseClick, EventTriggerType.PointerClick);
        mortgageRedeemPanel.SetActive(false);

        // travel panel

        travelPanel = Utils.FindInactiveGameObject(UICanvas, "TravelPanel");
        Image travelPanelCloseBtn = travelPanel.transform.Find("Panel/CloseImage").GetComponent<Image>();
        Utils.addEventListener(travelPanelCloseBtn, onTravelCloseClick, EventTriggerType.PointerClick);
        travelPanel.SetActive(false);

        // chat panel
        chatPanel = Utils.FindInactiveGameObject(UICanvas, "ChatPanel");
        Text chatTitle = chatPanel.transform.Find("YellowPanel/TitleText").GetComponent<Text>();
        chatTitle.text = Texts.inst.get("CHAT");
        Text chatSend = chatPanel.transform.Find("YellowPanel/SendButton/Text").GetComponent<Text>();
        chatSend.text = Texts.inst.get("SEND");
        Button chatSendBtn = chatPanel.transform.Find("YellowPanel/SendButton").GetComponent<Button>();
        chatSendBtn.onClick.AddListener(() => { onChatSendClick(); });
        Image chatCloseBtn = chatPanel.transform.Find("YellowPanel/CloseImage").GetComponent<Image>();
        Utils.addEventListener(chatCloseBtn, (Image target) => { chatPanel.SetActive(false); }, EventTriggerType.PointerClick);

        Slider chatOnOffToggle = chatPanel.transform.Find("OnOffToggle").GetComponent<Slider>();
        Text chatOnOffLeftText = chatPanel.transform.Find("OnOffToggle/Left Text").GetComponent<Text>();
        Text chatOnOffRightText = chatPanel.transform.Find("OnOffToggle/Right Text").GetComponent<Text>();
        chatOnOffLeftText.text = Texts.inst.get("ON");
        chatOnOffRightText.text = Texts.inst.get("OFF");
        // The listener is attached before the stored value is applied. Setting Slider.value to a
        // different value raises onValueChanged, so loading a saved 0 also runs onChatOnOffChange.
        chatOnOffToggle.onValueChanged.AddListener((float value) => { onChatOnOffChange(chatOnOffToggle, value); });
        // A missing "chatEnabled" preference reads as 1, so chat starts on for new players.
        chatOnOffToggle.value = PlayerPrefs.GetInt("chatEnabled", 1); // on is default
        // Chat counts as enabled only when the slider holds exactly 1; 0 or any value in between
        // means disabled.
        chatEnabled = chatOnOffToggle.value == 1;

        chatPanel.SetActive(false);

        //Roll button
        rollButtonImage = GameObject.Find("RollButtonImage");
        // Rolling fires on pointer down, and the roll button stays hidden until other code shows
        // it for the current player's turn.
        Utils.addEventListener(rollButtonImage.GetComponent<Image>(), onRollClick, EventTriggerType.PointerDown);
        rollButtonImage.SetActive(false);

        rightPanel = GameObject.Find("/2DCanvas/PlayersCanvas");
        // All six player slots, PlayerA to PlayerF, share onPlayerPanelClick; which slot was
        // pressed has to come from the event target.
        Utils.addEventListener(rightPanel.transform.Find("PlayerA").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);
        Utils.addEventListener(rightPanel.transform.Find("PlayerB").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);
        Utils.addEventListener(rightPanel.transform.Find("PlayerC").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);
        Utils.addEventListener(rightPanel.transform.Find("PlayerD").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);
        Utils.addEventListener(rightPanel.transform.Find("PlayerE").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);
        Utils.addEventListener(rightPanel.transform.Find("PlayerF").GetComponent<Image>(), onPlayerPanelClick, EventTriggerType.PointerDown);

        // Runs after every option button field above has been assigned, so the first update sees
        // real buttons.
        updateButtons();

        playerViews = new Dictionary<string, GameObject>();
        // These GameObject.Find calls must run before rightPanel is hidden on the next lines,
        // because GameObject.Find skips children of an inactive parent.
        playerViews.Add("PlayerA", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerA"));
        playerViews.Add("PlayerB", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerB"));
        playerViews.Add("PlayerC", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerC"));
        playerViews.Add("PlayerD", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerD"));
        playerViews.Add("PlayerE", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerE"));
        playerViews.Add("PlayerF", GameObject.Find("/2DCanvas/PlayersCanvas/PlayerF"));

        rightPanel.SetActive(false);


        //Pawns
        playerPawns = new Dictionary<string, GameObject>();
        playerPawns.Add("blue", GameObject.Find("/Board/PawnsGO/Pawn Blue"));
        playerPawns.Add("pink", GameObject.Find("/Board/PawnsGO/Pawn Pink"));
        playerPawns.Add("green", GameObject.Find("/Board/PawnsGO/Pawn Green"));
        playerPawns.Add("yellow", GameObject.Find("/Board/PawnsGO/Pawn Yellow"));
        playerPawns.Add("grey", GameObject.Find("/Board/PawnsGO/Pawn Grey"));
        playerPawns.Add("orange", GameObject.Find("/Board/PawnsGO/Pawn Orange"));

        // Each pawn listed in _model.pawnsPrices is looked up by its key under PawnsGO. Because
        // Add throws on a repeated key, none of those keys may match the six colour names added
        // above.
        foreach (KeyValuePair<string, int> item in _model.pawnsPrices)
        {
            playerPawns.Add(item.Key, GameObject.Find("/Board/PawnsGO/" + item.Key));
        }

        jail = GameObject.Find("/Board/Jail");

        GameObject board = GameObject.Find("/Board");

        // The Christmas board reuses the regular canvas, so gameType "ChristmasBoard" selects
        // "BoardCanvas_regular".
        string canvasGameType = _model.gameType == "ChristmasBoard" ? "regular" : _model.gameType;

        foreach (KeyValuePair<string, int> item in _model.boardPrices)
        {
            // ChristmasBoard is skipped because it has no canvas of its own to hide.
            if (item.Key == "ChristmasBoard") continue;

            GameObject boardCanvasToHide = Utils.FindInactiveGameObject(board, "BoardCanvas_" + item.Key).gameObject;
            boardCanvasToHide.SetActive(false);
        }

        // The chosen canvas is activated after the loop, so it ends up visible even if the loop
        // hid it. Example: gameType "regular" gives "BoardCanvas_regular".
        boardCanvas = Utils.FindInactiveGameObject(board, "BoardCanvas_" + canvasGameType);
        boardCanvas.SetActive(true);


        // Offsets are measured from the pink pawn's scene position, so pink is zero. Blue keeps
        // only its y difference and yellow only its x difference, while green, grey and orange
        // keep both. Example: pink at (1, 2) and green at (1.5, 2.4) gives green (0.5, 0.4, 0).
        pawnOffsets.Add("pink", new Vector3(0, 0, 0));
        pawnOffsets.Add("blue", new Vector3(0, playerPawns["blue"].transform.position.y - playerPawns["pink"].transform.position.y, 0));
        pawnOffsets.Add("yellow", new Vector3(playerPawns["yellow"].transform.position.x - playerPawns["pink"].transform.position.x, 0, 0));
        pawnOffsets.Add("green", new Vector3(playerPawns["green"].transform.position.x - playerPawns["pink"].transform.position.x, playerPawns["green"].transform.position.y - playerPawns["pink"].transform.position.y, 0));
        pawnOffsets.Add("grey", new Vector3(playerPawns["grey"].transform.position.x - playerPawns["pink"].transform.position.x, playerPawns["grey"].transform.position.y - playerPawns["pink"].transform.position.y, 0));
        pawnOffsets.Add("orange", new Vector3(playerPawns["orange"].transform.position.x - playerPawns["pink"].transform.position.x, playerPawns["orange"].transform.position.y - playerPawns["pink"].transform.position.y, 0));

        // Purchasable pawns get fixed offsets instead of ones measured from the scene: palm, chip
        // and smile move down 0.25, devil moves down 0.3, and heels moves right 0.2.
        pawnOffsets.Add("palm", new Vector3(0, 0 - 0.25f, 0));
        pawnOffsets.Add("chip", new Vector3(0, 0 - 0.25f, 0));
        pawnOffsets.Add("smile", new Vector3(0, 0 - 0.25f, 0));
        pawnOffsets.Add("heels", new Vector3(0 + 0.2f, 0, 0));
        pawnOffsets.Add("devil", new Vector3(0, 0 - 0.3f, 0));

        // FindGameObjectsWithTag returns only active objects in no set order, so sorting by name
        // gives a stable index. The sort compares names as strings, so "Cell10" comes before
        // "Cell2" unless the numbers are padded.
        cells = GameObject.FindGameObjectsWithTag("Cell").OrderBy(go => go.name).ToArray();
        boxes = GameObject.FindGameObjectsWithTag("Box").OrderBy(go => go.name).ToArray();

        boardCenter = GameObject.Find("/Board/Center");
        // Each box and the board centre are reset to their shared material here, before the
        // game-type and name-type materials below may replace them.
        boardCenter.GetComponent<Renderer>().material = boardCenter.GetComponent<Renderer>().sharedMaterial;

        foreach (GameObject box in boxes)
        {
            box.GetComponent<Renderer>().material = box.GetComponent<Renderer>().sharedMaterial;
        }

        // Both material paths end with gameType, so each board type needs its own "Board_Boxes_"
        // and "Board_Boxes_Mortgaged_" pair under Resources/Materials.
        mortgageMaterial = Resources.Load<Material>("Materials/Board_Boxes_Mortgaged_" + _model.gameType);
        unmortgageMaterial = Resources.Load<Material>("Materials/Board_Boxes_" + _model.gameType);

        // The regular board keeps the materials from the scene; every other type swaps the
        // unmortgaged material onto all boxes and onto the centre.
        if (_model.gameType != "regular")
        {
            foreach (GameObject box in boxes) box.GetComponent<Renderer>().material = unmortgageMaterial;
            boardCenter.GetComponent<Renderer>().material = unmortgageMaterial;
        }

        // A custom name type replaces the centre material again, taking priority over the
        // game-type material; an empty name or "world" keeps what was set above.
        if (_model.nameType != string.Empty && _model.nameType != "world")
        {
            boardCenter.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/BoardNameMaterials/Center_" + _model.nameType);
        }


        shieldMaterial = Resources.Load<Material>("Materials/Shield");
        selectPlayerMaterial = Resources.Load<Material>("Materials/SelectPlayer");

        // House placeholders are sorted by name in the same way as cells and boxes.
        housePlaceholders = GameObject.FindGameObjectsWithTag("HCell").OrderBy(go => go.name).ToArray();

        diceTransform1 = GameObject.Find("DiceTransform1");
        diceTransform2 = GameObject.Find("DiceTransform2");
        diceTransform3 = GameObject.Find("DiceTransform3");
        dice1 = GameObject.Find("DiceTransform1/Dice1");
        dice2 = GameObject.Find("DiceTransform2/Dice2");
        dice3 = GameObject.Find("DiceTransform3/Dice3");
        
        dice1Animator = dice1.GetComponent<Animator>();
        dice2Animator = dice2.GetComponent<Animator>();
        dice3Animator = dice3.GetComponent<Animator>();
        luckCardAnimator = GameObject.Find("LuckCardAnimation").GetComponent<Animator>();
        chestCardAnimator = GameObject.Find("ChestCardAnimation").GetComponent<Animator>();

        luckCardController = Resources.Load("Controllers/Card_Clover_Flip") as RuntimeAnimatorController;
        chestCardController = Resources.Load("Controllers/Card_Treasure_Flip") as RuntimeAnimatorController;
        luckCardController2D = Resources.Load("Controllers/Card_Clover_Flip_2D") as RuntimeAnimatorController;
        chestCardController2D = Resources.Load("Controllers/Card_Treasure_Flip_2D") as RuntimeAnimatorController;

        for (int i = 0; i < 6; i++)
        {
            // Index i holds the controller for face i + 1, so diceControllers[0] shows a 1 and
            // diceControllers[5] shows a 6.
            diceControllers[i] = Resources.Load("Controllers/Dice" + (i + 1) + "Controller") as RuntimeAnimatorController;
        }

        for (int i = 0; i < 6; i++)
        {
            // The 2D controllers use the same index-to-face mapping as the 3D ones.
            diceControllers2D[i] = Resources.Load("Controllers/Dice" + (i + 1) + "Controller2D") as RuntimeAnimatorController;
        }

        Material defaultMat = Resources.Load<Material>("Materials/DiceDefault");
        // An empty dice skin key and "default" both map to the same material, so either value
        // falls back to the default dice.
        diceMaterials.Add(string.Empty, defaultMat);
        diceMaterials.Add("default", defaultMat);

        var mapTexts = GameObject.FindGameObjectsWithTag("MapText");
        foreach (var mapText in mapTexts)
        {
            // Names listed in boardConsts are always looked up without a prefix. Any other label
            // is prefixed with the board's name type and "_" when getNameType() is not empty, so a
            // label named "CELL" under name type "n" is translated from the key "n_CELL".
            string prefix = Array.IndexOf(boardConsts, mapText.name) == -1 && getNameType() != string.Empty ? getNameType() + "_" : string.Empty;

            string translatedText = Texts.inst.get(prefix + mapText.name);
            mapText.GetComponent<Text>().text = translatedText;

            // Long single words get a smaller font so they fit: 9 or more characters with no space
            // give 10, anything else gives 12. Example: "Boardwalkers" gives 10, while "New York",
            // with 8 characters, gives 12.
            int fontSizeBase = translatedText.Length > 8 && translatedText.IndexOf(' ') == -1 ? 10 : 12;

            // Japanese, Chinese and Hindi override that rule with size 18, whatever the text
            // length.
            mapText.GetComponent<Text>().fontSize = Texts.inst.lang == "JA" || Texts.inst.lang == "ZH" || Texts.inst.lang == "HI" ? 18 : fontSizeBase;
        }

        tabela = GameObject.Find("/Board/Tabela");
        olympics = GameObject.Find("/Board/OlympicsTabela");
        // Tabela stays as it is in the scene, while OlympicsTabela starts hidden.
        olympics.SetActive(false);

        lighting = (GameObject)(Instantiate(Resources.Load("Prefabs/Lighting")));
        // Passing false to SetParent keeps the prefab's local position, rotation and scale
        // relative to the board instead of its world placement; the same applies to the trap and
        // bed below.
        lighting.transform.SetParent(board.transform, false);
        lighting.SetActive(false);

        trap = (GameObject)(Instantiate(Resources.Load("Prefabs/Trap")));
        trap.transform.SetParent(board.transform, false);
        trap.SetActive(false);

        bed = (GameObject)(Instantiate(Resources.Load("Prefabs/Bed1")));
        bed.transform.SetParent(board.transform, false);
        bed.SetActive(false);

        cashParticle = GameObject.Find("/Board/PawnsGO/CashParticleSystem");
        tornadoParticle = GameObject.Find("/Board/TornadoParticle");

        // Only the six colour pawns are hidden here, after their positions were used for the
        // offsets; pawns added from pawnsPrices keep their scene state.
        playerPawns["blue"].SetActive(false);
        playerPawns["pink"].SetActive(false);
        playerPawns["green"].SetActive(false);
        playerPawns["yellow"].SetActive(false);
        playerPawns["orange"].SetActive(false);
        playerPawns["grey"].SetActive(false);
       
        optionsMenu = Utils.FindInactiveGameObject(UICanvas, "OptionsMenu").gameObject;
        infoMenu = Utils.FindInactiveGameObject(UICanvas, "InfoMenu").gameObject;
        infoMenu.GetComponentInChildren<Text>().text = Texts.inst.get("GAME SETTINGS");
        infoMenu.SetActive(false);

        Button musicButton = Utils.FindInactiveGameObject(optionsMenu, "MusicToggleButton").GetComponent<Button>();
        // The toggle shows as selected when "disabledMusic" is 1; a missing preference counts as
        // 0, so music starts unselected.
        musicButton.GetComponent<ToggleButtonMono>().selected = PlayerPrefs.GetInt("disabledMusic", 0) == 1;
        Utils.addEventListener(musicButton, onMusicClick, EventTriggerType.PointerClick);

        Button fxButton = Utils.FindInactiveGameObject(optionsMenu, "FXToggleButton").GetComponent<Button>();
        Utils.addEventListener(fxButton, onFXClick, EventTriggerType.PointerClick);

        saveButton = Utils.FindInactiveGameObject(optionsMenu, "SaveButton").GetComponent<Button>();
        saveButton.GetComponentInChildren<Text>().text = Texts.inst.get("SAVE");
        saveButton.onClick.AddListener(() => { onSaveClick(); });
        // Saving is offered in every mode except MULTIPLAYER.
        saveButton.gameObject.SetActive(_model.mode != ModelLocator.MULTIPLAYER);

        Button extrasButton = Utils.FindInactiveGameObject(optionsMenu, "ExtrasButton").GetComponent<Button>();
        extrasButton.GetComponentInChildren<Text>().text = Texts.inst.get("EXTRAS");
        extrasButton.onClick.AddListener(() => { onExtrasClick(); });
        extrasButton.gameObject.SetActive(_model.mode == ModelLocator.MULTIPLAYER);
        // In multiplayer, extras are visible but cannot be pressed when the scene was opened with
        // isWatch "true", so watchers see the button disabled.
        extrasButton.interactable = Scenes.getParam("isWatch") != "true"; // disable extrs button for watchers


        Button bugButton = Utils.FindInactiveGameObject(optionsMenu, "BugButton").GetComponent<Button>();
        bugButton.GetComponentInChildren<Text>().text = Texts.inst.get("REPORT BUG");
        bugButton.onClick.AddListener(() => { onBugClick(); });

        Button castButton = Utils.FindInactiveGameObject(optionsMenu, "CastButton").GetComponent<Button>();
        // Casting is only usable in MULTIPLAYER, and never while watching.
        castButton.interactable = _model.mode == ModelLocator.MULTIPLAYER && Scenes.getParam("isWatch") != "true";
        castButton.onClick.AddListener(() => { onCastClick(); });

        Button viewButton = Utils.FindInactiveGameObject(optionsMenu, "ViewButton").GetComponent<Button>();
        viewButton.onClick.AddListener(() => { onViewClick(); });

        optionsMenu.SetActive(false);
        // The game-open sound plays only in multiplayer, once the options menu has been set up.
        if (_model.mode == ModelLocator.MULTIPLAYER) SoundUtils.instance.playSound(SoundUtils.OPEN_GAME);

        timeImage = Utils.FindInactiveGameObject(UICanvas, "TimeImage").gameObject;
        timeImage.SetActive(false);

        // The search starts at UICanvas, and the sale, auction and dice panels also contain a
        // child named GreenBarImage. Renaming or moving those panels can change which bar is found
        // here and reports to onGreenBarComplete.
        actFastGreenBar = Utils.FindInactiveGameObject(UICanvas, "GreenBarImage").gameObject;
        greenBarMono = actFastGreenBar.GetComponent<GreenBarMono>();
        greenBarMono.onComplete = () => { onGreenBarComplete(); };
        actFastGreenBar.SetActive(false);

        seatOutPanel = Utils.FindInactiveGameObject(UICanvas, "SeatOut");
        // The rejoin listener is attached before the seat-out panel is hidden, so it is ready
        // whenever other code shows the panel.
        seatOutPanel.transform.Find("Panel/RejoinButton").GetComponent<Button>().onClick.AddListener(() => { onSeatOutRejoin(); });
        seatOutPanel.SetActive(false);
    }
}
