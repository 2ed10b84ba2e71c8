/*
 * Drives a two-sided trade panel: the offering player's cash and properties on the left, the other
 * player's on the right. show() must come first; its first call runs init() to find child objects
 * and wire button and calculator listeners. Each call then picks one of three modes from isOffer
 * and isResult (composing an offer, showing a sent offer, or showing the outcome) and rebuilds
 * both card lists. Selection flags live on the shared CardVO objects, and onOfferClick reads them
 * with the slider values to build the request passed to sendGameCallback. The static panelIsOffer
 * and panelIsResult set by show() switch the slider handlers between rounding and display-only.
 */
using UnityEngine;
using System.Collections.Generic;
using Oblalin.Model;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using FireSocket.Packets;

public class TradePanel : MonoBehaviour {
	/// <summary>
	/// Shared model; it supplies the local player compared in show(), the land color table and the
	/// tutorial view.
	/// </summary>
	private ModelLocator _model = ModelLocator.getInstance();

	public PlayerVO offererPlayer;
	public PlayerVO offeredPlayer;
	public Slider leftTradeSlider;
	private Text leftTradeSliderText;

	public Slider rightTradeSlider;
	private Text rightTradeSliderText;

	/// <summary>
	/// Set by show() to the caller's list; the same CardVO objects carry the tradeSelected flags
	/// that getTradeSelectedProps and getSelectedTotalAmount read.
	/// </summary>
	private List<CardVO> propertyCards;

	/// <summary>
	/// Keeps init() to one run, so each listener is added once rather than on every show().
	/// </summary>
	private bool inited = false;

	/// <summary>
	/// canFinish and finishSuccess are read only in onOfferClick, where canFinish &amp;&amp;
	/// !finishSuccess lets a one-sided request through.
	/// </summary>
	private bool canFinish;

	private bool finishSuccess;

	/// <summary>
	/// Receives a command name ("offer_trade" or "trade_response") and its packet.
	/// </summary>
	private Action<string, OutPacketMessage> sendGameCallback;

	/// <summary>
	/// Turned on by disableControls while a reply is pending; turned off by enableControls and for
	/// results.
	/// </summary>
	private GameObject rightSpinner;

	private Button offerButton;
	public Button cancelButton;

	private Button rejectButton;

	private Button acceptButton;

	private Button okButton;

	public Image leftCalcBtn;

	public Image rightCalcBtn;

	private GameObject leftCalc;

	private GameObject rightCalc;

	private Button minimizeButton;

	public GameObject leftHolder;

	public GameObject rightHolder;

	private GameObject tradeButtons;

	void Start () {
	}

	/// <summary>
	/// Looks up every child by a fixed path under "Panel"; transform.Find returns null for a
	/// missing path, so the next GetComponent call throws and the prefab must contain each of them.
	/// </summary>
	private void init() 
	{
		inited = true;

		leftTradeSlider = transform.Find("Panel/LeftSlider").GetComponent<Slider>();
		rightTradeSlider = transform.Find("Panel/RightSlider").GetComponent<Slider>();
		
		leftTradeSliderText = transform.Find("Panel/LeftCash/ValueText").GetComponent<Text>();
		rightTradeSliderText = transform.Find("Panel/RightCash/ValueText").GetComponent<Text>();

		rightSpinner = transform.Find("Panel/RightThinkingSpinner1").gameObject;
		// leftCash and rightCash wrap the cash labels; show() hides a side whose amount is zero.
		leftCash = transform.Find("Panel/LeftCash").gameObject;
		rightCash = transform.Find("Panel/RightCash").gameObject;
		transform.Find("Panel/LeftCash/Text").GetComponent<Text>().text = Texts.inst.get("Cash Transfer");
		transform.Find("Panel/RightCash/Text").GetComponent<Text>().text = Texts.inst.get("Cash Transfer");

		offerButton = transform.Find ("Panel/OfferButton").GetComponent<Button>();
		offerButton.GetComponentInChildren<Text>().text = Texts.inst.get("OFFER");
		offerButton.onClick.AddListener (() => { this.onOfferClick (); });

		acceptButton = transform.Find ("Panel/AcceptButton").GetComponent<Button>();
		acceptButton.GetComponentInChildren<Text>().text = Texts.inst.get("ACCEPT");
		acceptButton.onClick.AddListener (() => { this.onAcceptClick (); });

		rejectButton = transform.Find ("Panel/RejectButton").GetComponent<Button>();
		rejectButton.GetComponentInChildren<Text>().text = Texts.inst.get("DENY");
		rejectButton.onClick.AddListener (() => { this.onRejectClick (); });

		cancelButton = transform.Find ("Panel/CancelButton").GetComponent<Button>();
		cancelButton.GetComponentInChildren<Text>().text = Texts.inst.get("CANCEL");
		cancelButton.onClick.AddListener (() => { this.onOfferCancelClick (); });

		
		okButton = transform.Find ("Panel/OKButton").GetComponent<Button>();
		okButton.onClick.AddListener (() => { this.onOKClick (); });

		leftCalcBtn = transform.Find("Panel/LeftCash/CalcImage").GetComponent<Image>();
		rightCalcBtn = transform.Find("Panel/RightCash/CalcImage").GetComponent<Image>();
		
		minimizeButton = transform.Find("Panel/MinimizeToggleButton").GetComponent<Button>();
		Utils.addEventListener(minimizeButton, onMinimizeMaximize, EventTriggerType.PointerClick);

		GameObject panel = transform.Find("Panel").gameObject;
		leftCalc = Utils.FindInactiveGameObject(panel, "LeftCalc");
		rightCalc = Utils.FindInactiveGameObject(panel, "RightCalc");
		
		// Calculator results are capped at the slider's maxValue. The value is set while the
		// calculator is still active, and LeftTradeSliderChange skips rounding while leftCalc is
		// active, so a typed 137 stays 137 instead of snapping to 100.
		leftCalc.GetComponent<Calculator>().onComplete = 
			(result) => {
				leftTradeSlider.value = Math.Min(result, leftTradeSlider.maxValue);
				leftCalc.SetActive(false);
			};
		rightCalc.GetComponent<Calculator>().onComplete = 
			(result) => {
				rightTradeSlider.value = Math.Min(result, rightTradeSlider.maxValue);
				rightCalc.SetActive(false);
			};
		leftCalc.SetActive(false);
		rightCalc.SetActive(false);
		
		Utils.addEventListener(
			leftCalcBtn, 
			(img) => {
				leftCalc.SetActive(true);
			},
			EventTriggerType.PointerUp
		);
		// The right calculator opens only while the right slider is enabled, which disableControls
		// and offer mode switch off.
		Utils.addEventListener(
			rightCalcBtn, 
			(img) => {
				if (rightTradeSlider.enabled) {
					rightCalc.SetActive(true);
				}
			},
			EventTriggerType.PointerUp
		);
	}

	/// <summary>
	/// A selected toggle slides the panel 825 units along local x; otherwise it returns to the
	/// origin. show() resets both the position and the toggle.
	/// </summary>
	private void onMinimizeMaximize(Button btn) {
		var selected =  btn.gameObject.GetComponent<ToggleButtonMono>().selected;
		transform.Find("Panel").transform.localPosition = 
			selected ? new Vector3(825, 0, 0) : new Vector3(0, 0, 0);
	}


    /// <summary>
    /// Neither flag means composing an offer; isOffer alone shows a sent offer; isResult shows the
    /// finished trade.
    /// </summary>
    public void show(
        bool isOffer, 
        bool isResult, 
        List<CardVO> propertyCards, 
        PlayerVO offererPlayer, 
        PlayerVO offeredPlayer,
        bool canFinish, 
        bool finishSuccess, 
        Action<string, OutPacketMessage> sendGameCallback)
    { 
        // Lazy setup keeps child lookups and listener wiring to the first call.
        if (!inited) this.init();
        if (isResult) {
            // disableControls also turns the spinner on; the result branch further down turns it
            // off again.
            disableControls();
        } else {
            enableControls();
        }
        transform.Find("Panel").transform.localPosition = new Vector3(0, 0, 0);
        minimizeButton.GetComponent<ToggleButtonMono>().selected = false;
        // The static mode flags must be set before the slider handlers are called below, since
        // they decide whether the values get rounded.
        panelIsOffer = isOffer;
        panelIsResult = isResult;
        this.offererPlayer = offererPlayer;
        this.offeredPlayer = offeredPlayer;
        this.propertyCards = propertyCards;
        this.canFinish = canFinish;
        this.finishSuccess = finishSuccess;
        this.sendGameCallback = sendGameCallback;

        leftCalc.SetActive(false);
        rightCalc.SetActive(false);
        leftCalcBtn.raycastTarget = true;

        // A player in debt has negative money; the limit is clamped to 0 so the slider never gets
        // a negative range. A result's limit also takes in the amount paid, which the money left
        // after the trade may no longer hold.
        leftTradeSlider.maxValue = Math.Max(offererPlayer.money, isResult ? offererPlayer.tradeMoney : 0);
        rightTradeSlider.maxValue = Math.Max(offeredPlayer.money, isResult ? offeredPlayer.tradeMoney : 0);

        // Composing starts both amounts at zero; offers and results show each player's tradeMoney.
        leftTradeSlider.value = (!isOffer && !isResult ? 0 : offererPlayer.tradeMoney);
        rightTradeSlider.value = (!isOffer && !isResult ? 0 : offeredPlayer.tradeMoney);
        // Refreshes both amount labels, rounding the values only while composing.
        LeftTradeSliderChange();
        RightTradeSliderChange();

        leftTradeSlider.enabled = !isOffer;
        rightTradeSlider.enabled = !isOffer;

        // Sliders are visible only while composing; the other modes show the amount text alone.
        leftTradeSlider.transform.gameObject.SetActive(!isResult && !isOffer);
        rightTradeSlider.transform.gameObject.SetActive(!isResult && !isOffer);

        Text titleText = transform.Find("Panel/TitleText").GetComponent<Text>();
        titleText.text = Texts.inst.get("TRADE");

        Text offerText = transform.Find("Panel/OfferButton").GetComponentInChildren<Text>();
        offerText.text = Texts.inst.get("OFFER");

        Text cancelText = transform.Find("Panel/CancelButton").GetComponentInChildren<Text>();
        cancelText.text = Texts.inst.get("CANCEL");

        Image leftPawn = transform.Find("Panel/LeftPawnImage").GetComponent<Image>();
		// An empty pawnID falls back to a color default, e.g. colorID "red" loads
		// "Images/pawns/default_red".
		if (offererPlayer.pawnID == string.Empty)
			leftPawn.sprite = Resources.Load<Sprite>("Images/pawns/default_" + offererPlayer.colorID);
		else
            leftPawn.sprite = Resources.Load<Sprite>("Images/pawns/" + offererPlayer.pawnID); 

        Image rightPawn = transform.Find("Panel/RightPawnImage").GetComponent<Image>();
		if (offeredPlayer.pawnID == string.Empty)
			rightPawn.sprite = Resources.Load<Sprite>("Images/pawns/default_" + offeredPlayer.colorID);
        else
            rightPawn.sprite = Resources.Load<Sprite>("Images/pawns/" + offeredPlayer.pawnID);

        Text leftUsernameText = transform.Find("Panel/LeftUsernameHolder").GetComponentInChildren<Text>();
        leftUsernameText.text = offererPlayer.username;

        Text rightUsernameText = transform.Find("Panel/RightUsernameHolder").GetComponentInChildren<Text>();
        rightUsernameText.text = offeredPlayer.username;

        leftHolder = transform.Find("Panel/LeftHolderImage/ContentImage").gameObject;
        rightHolder = transform.Find("Panel/RightHolderImage/ContentImage").gameObject;
        
        
        // Destroy takes effect at the end of the frame, so the old cards disappear after this call
        // while the new ones are added below.
        foreach (Transform child in leftHolder.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach (Transform child in rightHolder.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        // All action buttons start hidden; the mode checks below turn on one set.
        acceptButton.transform.gameObject.SetActive(false);
        rejectButton.transform.gameObject.SetActive(false);
        offerButton.transform.gameObject.SetActive(false);
        cancelButton.transform.gameObject.SetActive(false);
        okButton.transform.gameObject.SetActive(false);
        
        Utils.FindInactiveGameObject(gameObject, "HelpTutorial").SetActive(false);

        leftCash.SetActive(true);
        rightCash.SetActive(true);

        // In offer and result modes a side with no cash hides its cash block; composing shows
        // both.
        if(isResult || isOffer)
        {
            if(leftTradeSlider.value == 0)
            {
                
                leftCash.SetActive(false);
            }
            if (rightTradeSlider.value == 0)
            {
                rightCash.SetActive(false);	
            }
        }

        // Accept and reject appear only when the offered player is the model's local player,
        // compared by reference; anyone else viewing an offer gets no action button.
        if (isOffer && !isResult && offeredPlayer == _model.player) 
        {                            
            acceptButton.transform.gameObject.SetActive(true);
            rejectButton.transform.gameObject.SetActive(true);
        } 
        else if (!isOffer && !isResult) 
        {
            offerButton.transform.gameObject.SetActive(true);
            cancelButton.transform.gameObject.SetActive(true);
        } 
        else if (isResult) 
        {
            okButton.transform.gameObject.SetActive(true);
            rightSpinner.SetActive(false);
        }

        foreach (CardVO card in propertyCards) 
        {
            // Unless an offer is shown, selection flags on the shared cards are cleared so picks
            // from an earlier trade do not carry over.
            if (!isOffer) card.tradeSelected = false;

            // Only properties owned by either party are listed; the owner decides which side a
            // card goes to.
            if (card.ownerID == offererPlayer.playerID || card.ownerID == offeredPlayer.playerID) 
            {
                // Results list only the cards that changed hands.
                if (isResult && !card.tradeSelected) continue;

                string prefabName;

                // "land" and "station" have their own prefabs; any other type, including
                // "company", uses the company prefab.
                if (card.type == "land") prefabName = "TradeLandCard";
                else if (card.type == "station") prefabName = "TradeStationCard";
                else prefabName = "TradeCompanyCard";

                GameObject cardObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/" + prefabName));
                var mono = cardObj.GetComponent<PropertyMono>();
                mono.tutorialDisabled = false;
                mono.card = card;
                mono.isLeft = (card.ownerID == offererPlayer.playerID);
								Image bg = cardObj.GetComponent<Image>();

                if (card.isMortaged) bg.sprite = Resources.Load<Sprite>("Images/panels/card_bg_small_mortgaged");

                GameObject tradeSelectedObj = cardObj.transform.Find("SelectedImage").gameObject;
                tradeSelectedObj.SetActive(false);
                // The selection mark shows only for an offer; while composing every flag has just
                // been cleared.
                if (isOffer && !isResult)
                    tradeSelectedObj.SetActive(card.tradeSelected);

                if (card.type == "land") 
                {
                    LandVO landCard = (LandVO)card;
                    GameObject housesObj = cardObj.transform.Find("HousesImage").gameObject;
                    Image housesImage = housesObj.GetComponent<Image>();

                    // The overlay shows when there are houses or a hotel; the hotel sprite is
                    // assigned last, so it wins over a house count. For numHouses 3 the sprite is
                    // "Images/panels/houses3".
                    housesObj.SetActive(landCard.numHouses > 0 || landCard.hasHotel);
                    if (landCard.numHouses > 0) 
                    {
                        housesImage.sprite = Resources.Load<Sprite>("Images/panels/houses" + landCard.numHouses);
                    }
                    if (landCard.hasHotel) 
                    {
                        housesImage.sprite = Resources.Load<Sprite>("Images/panels/hotel");
                    }

                    Text price = cardObj.transform.Find("PriceText").GetComponent<Text>();
                    // Price is twice the mortgage value, e.g. mortage 60 shows "$120";
                    // getSelectedTotalAmount uses the same figure.
                    price.text = "$" + (card.mortage * 2);
                    price.color = landCard.colorID == "yellow"
                        ? new Color32(0, 0, 0, 255)
                        : new Color32(255, 255, 255, 255);

                    Image colorImage = cardObj.transform.Find("ColorImage").GetComponent<Image>();
                    if (!_model.colors.ContainsKey(landCard.colorID)) Utils.trace("[ERROR] color not exist " + landCard.colorID);

                    // A missing color is logged and falls back to default Color32, which is fully
                    // transparent.
                    colorImage.color = _model.colors.ContainsKey(landCard.colorID) ? _model.colors[landCard.colorID] : default(UnityEngine.Color32);

                    GameObject nameObj = cardObj.transform.Find("NameText").gameObject;
                    Text nameText = nameObj.GetComponent<Text>();
                    // Names not in boardConsts get the current name type as a key prefix: name
                    // type "x" and name "Park" look up "x_Park".
                    string namePrefix = (System.Array.IndexOf(MonopolyScene.boardConsts, card.name) == -1 && MonopolyScene.getNameType() != String.Empty)? MonopolyScene.getNameType() + "_" : string.Empty;
                    string textToSet = Texts.inst.get(namePrefix + card.name);

                    // Only the first letter is shown, uppercased, and it is hidden when houses or
                    // a hotel cover the card.
                    nameText.text = string.Empty + textToSet[0];
                    nameText.text = nameText.text.ToUpper();

                    nameObj.SetActive(landCard.numHouses == 0 && !landCard.hasHotel);
                } 
                else if (card.type == "company") 
                {
                    CompanyVO companyCard = (CompanyVO)card;
                    Image icon = cardObj.transform.Find("IconImage").GetComponent<Image>();
                    icon.sprite = companyCard.isLamp
                        ? Resources.Load<Sprite>("Images/panels/lamp")
                        : Resources.Load<Sprite>("Images/panels/water");
                } 
                else if (card.type == "station") 
                {
                    GameObject nameObj = cardObj.transform.Find("NameText").gameObject;
                    string namePrefix = (System.Array.IndexOf(MonopolyScene.boardConsts, card.name) == -1 && MonopolyScene.getNameType() != String.Empty)? MonopolyScene.getNameType() + "_" : string.Empty;
                    string textToSet = Texts.inst.get(namePrefix + card.name);
                    Text nameText = nameObj.GetComponent<Text>();
                    // Station labels use the two characters after the first space, else the first
                    // character: "North Station" gives "ST", "Depot" gives "D".
                    int spaceIndex = textToSet.IndexOf(" ");
                    if (spaceIndex != -1 && spaceIndex > 0 && spaceIndex < Mathf.Clamp(textToSet.Length - 1, 0, 50)) {
                        nameText.text = string.Empty + textToSet.Substring(spaceIndex + 1, 2);
                    } else {
                        nameText.text = string.Empty + textToSet[0];
                    }
                    nameText.text = nameText.text.ToUpper();
                }

                // worldPositionStays false keeps the prefab's local layout inside the holder.
                cardObj.transform.SetParent((card.ownerID == offererPlayer.playerID)
                    ? leftHolder.transform
                    : rightHolder.transform, false);
            }
        }
    }

    public void LeftTradeSliderChange()
    {
        // While an incoming offer or a result is shown, the amount is only displayed and never
        // rounded.
        if (panelIsOffer || panelIsResult)
        {
            leftTradeSliderText.text = "  $" + leftTradeSlider.value;
			return;
        }
        // While composing, amounts snap down to multiples of 50 once the limit reaches 50: with
        // max 300, 137 becomes 100; with max 40 the step is 1, so any whole amount stands. An open
        // calculator skips the snap and only truncates to an int.
        int step;
		if (leftTradeSlider.maxValue < 50) step = 1; else step = 50;
        int newVal = leftCalc.activeSelf ? (int)leftTradeSlider.value : (int)leftTradeSlider.value - (int)leftTradeSlider.value % step;
        leftTradeSlider.value = newVal;

        leftTradeSliderText.text = "  $" + leftTradeSlider.value;
    }
    /// <summary>
    /// Mirrors LeftTradeSliderChange for the right slider and rightCalc.
    /// </summary>
    public void RightTradeSliderChange()
    {
        if (panelIsOffer || panelIsResult) {
            rightTradeSliderText.text = "  $" + rightTradeSlider.value;
			return;
        }
        
        int step;
		if (rightTradeSlider.maxValue < 50) step = 1; else step = 50;
        int newVal = rightCalc.activeSelf ? (int)rightTradeSlider.value : (int)rightTradeSlider.value - (int)rightTradeSlider.value % step;
        rightTradeSlider.value = newVal;

        rightTradeSliderText.text = "  $" + rightTradeSlider.value;
    }

    /// <summary>
    /// Returns getLandID of each selected card owned by the player, in propertyCards order.
    /// </summary>
    List<int> getTradeSelectedProps(PlayerVO player) 
    {
        List<int> landprops = new List<int>();
        foreach (CardVO card in propertyCards) {
            if (card.ownerID == player.playerID && card.tradeSelected) 
            {
                landprops.Add(card.getLandID());
            }
        }

        return landprops;
    }

    /// <summary>
    /// Sums twice the mortgage value of each selected card owned by the player, the same price the
    /// cards display.
    /// </summary>
    private int getSelectedTotalAmount(PlayerVO player) 
    {
        int amount = 0;
        foreach (CardVO card in propertyCards) 
        {
            if (card.tradeSelected && card.ownerID == player.playerID) 
            {
                amount += card.mortage * 2;
            }
        }
        return amount;
    }

    /// <summary>
    /// Checks run in order and any failure returns without sending; after a send the controls stay
    /// locked until show() or enableControls runs.
    /// </summary>
    public void onOfferClick() 
    {
        // A pending finish (canFinish set, finishSuccess not) is the only case that lets a
        // one-sided request pass.
        bool finish = (canFinish && !finishSuccess);

        int leftTotalAmount = getSelectedTotalAmount(offererPlayer);
        int rightTotalAmount = getSelectedTotalAmount(offeredPlayer);
        
		List<int> giveLandIds = getTradeSelectedProps(offererPlayer);
		List<int> getLandIds = getTradeSelectedProps(offeredPlayer);
		// One-sided means asking for cash or cards while giving neither.
		bool nonFinishOffer = ((rightTradeSlider.value > 0 || getLandIds.Count > 0) && giveLandIds.Count == 0 && leftTradeSlider.value == 0);

		if (giveLandIds.Count == 0 && getLandIds.Count == 0 && leftTradeSlider.value == 0 && rightTradeSlider.value == 0) return; //allowed to not trade anything

        // The right side's value (card prices plus cash) must reach one twentieth of the left
        // side's: giving 400 in total requires asking at least 20. One-sided requests also fail
        // here unless finish holds.
        if (rightTotalAmount + rightTradeSlider.value < (leftTradeSlider.value + leftTotalAmount) / 20 || (!finish && nonFinishOffer)) 
        {
            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("This trade is not allowed"));
            return;
        }

		// Trades whose selected cards total zero on both sides, such as cash for cash, are
		// refused.
		if (rightTotalAmount == 0 && leftTotalAmount == 0) {
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("This trade is not allowed"));
			return;
		}
		
		// An offerer in debt may not give card value above 2.2 times what they receive: giving 500
		// against 200 fails, since 500 > 440.
		if (offererPlayer.money < 0 && leftTotalAmount > (rightTotalAmount + rightTradeSlider.value)*2.2) {
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("This trade is not allowed"));
			return;
		}

		// In tutorial mode the tutorial can veto the requested cards.
		if (_model.view != null && _model.view.tutorial != null && _model.view.tutorialMode && !_model.view.tutorial.allowOfferSend(getLandIds)) {
			return;
		}
		// Arguments: target player ID, left and right cash truncated to int, then the given and
		// requested land IDs.
		sendGameCallback("offer_trade", new TradeOfferRequestCmd(offeredPlayer.playerID, (int)leftTradeSlider.value, (int)rightTradeSlider.value, giveLandIds.ToArray(), getLandIds.ToArray()));
		disableControls();
	}

    /// <summary>
    /// Sends acceptance and hides the panel at once.
    /// </summary>
    private void onAcceptClick() 
    {	
		sendGameCallback("trade_response", new TradeAnswerRequestCmd(true));
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends a rejection and hides the panel.
    /// </summary>
    private void onRejectClick() 
    {
		sendGameCallback("trade_response", new TradeAnswerRequestCmd(false));
        if (this.gameObject != null) this.gameObject.SetActive(false);
    }


	/// <summary>
	/// Shows the spinner, locks both sliders and the buttons, and clears the static panelEnabled.
	/// </summary>
	private void disableControls() 
	{
		rightSpinner.SetActive(true);
		leftTradeSlider.enabled = false;
		rightTradeSlider.enabled = false;
		panelEnabled = false;

		if (offerButton != null) offerButton.interactable = false;
		if (cancelButton != null) cancelButton.interactable = false;
		if (acceptButton != null) acceptButton.interactable = false;
		if (rejectButton != null) rejectButton.interactable = false;
	}

	/// <summary>
	/// Static, so one flag covers every TradePanel instance and can be read without a reference to
	/// one.
	/// </summary>
	public static bool panelEnabled = true;

	/// <summary>
	/// The null checks let this run before init() has found the children.
	/// </summary>
	public void enableControls() 
	{
		if (rightSpinner != null) rightSpinner.SetActive(false);
		if (leftTradeSlider != null) leftTradeSlider.enabled = true;
		if (rightTradeSlider != null) rightTradeSlider.enabled = true;
		panelEnabled = true;

		if (offerButton != null) offerButton.interactable = true;
		if (cancelButton != null) cancelButton.interactable = true;
		if (acceptButton != null) acceptButton.interactable = true;
		if (rejectButton != null) rejectButton.interactable = true;
	}

    /// <summary>
    /// Closes without sending any packet.
    /// </summary>
    private void onOfferCancelClick() 
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the panel and, in tutorial mode, tells the tutorial the trade window closed.
    /// </summary>
    private void onOKClick() 
    {
        this.gameObject.SetActive(false);
		if (_model.view != null && _model.view.tutorial != null && _model.view.tutorialMode) {
			_model.view.tutorial.onTradeCompleteClose();
		}
    }

	// Update is called once per frame
	void Update () 
	{

    }

	/// <summary>
	/// Static and overwritten by every show(), so they reflect the latest call on any instance.
	/// </summary>
	public static bool panelIsOffer = false;
	public static bool panelIsResult = false;

	private GameObject leftCash;
	private GameObject rightCash;
}
