/*
 * Drives the property sale, auction, land-info and jail panels of the board scene, and routes
 * player actions to the game logic. Each panel method builds a "land"+ID key to look up the
 * property card, shows one of three card layouts and fills it through setCardTexts. The bid, fold
 * and jail handlers send commands through sendGame. sendGame passes them to the local controller
 * in single-player, pass-to-player or hosting Bluetooth mode, and otherwise to the Bluetooth link
 * or the network connection. Incoming packets are only queued by onGameCommand. The auction code
 * shares fields such as highestBid, highestBidderID, currentBidderID and biddingForLandID.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using FireSocket;
using FireSocket.Packets;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine.EventSystems;
using System.Linq;
using Elnovex;
using Oblalin.Client;
using Oblalin.Server;
using Oblalin.Model;

/**
 * This is the Monopoly controller script. It handles events like button clicks 
 * from various panels which are instantiated at runtime as well as events the are
 * sent by the server.
 */
public partial class MonopolyScene : OblalinMonoBehaviour {

    /// <summary>
    /// Called when the auction countdown runs out. If no bid is recorded locally, the player can
    /// afford more than the view's highest bid and it is their turn, it bids the slider's current
    /// value through onBidClick, subject to that method's one-second repeat guard. Otherwise the
    /// current bidder folds.
    /// </summary>
    private void onAuctionTimeout()
        {
            if (highestBid == 0 && _model.player != null && _model.player.money > _model.view.highestBid && _model.view.currentBidderID == _model.player.playerID)
            {
                this.onBidClick();
            }
            else
            {
                // Only the client whose turn it is folds. A player whose turn it isn't does
                // nothing here.
                if (_model.player != null && currentBidderID == _model.player.playerID)
                    this.onFoldClick();
            }
        }

        /// <summary>
        /// Stops the multiplayer countdown bar on the sale panel, then hides every panel. In other
        /// modes showForSalePanel leaves the bar inactive, so there is nothing to clear.
        /// </summary>
        private void closeForSalePanel()
        {
            if (_model.mode == ModelLocator.MULTIPLAYER)
            {
                GreenBarMono greenBar = forSalePanel.transform.Find("Panel/GreenBarImage").GetComponent<GreenBarMono>();
                greenBar.clear();
            }
            Utils.trace("[INFO]closeForSalePanel -> removePanels()");
            removePanels();
        }

	private void onBidClick() {				

		// Ignores a press within one second of the previous bid, so a double tap cannot send two
		// bid_land commands. bidLastPressTime is updated only when a bid is actually sent.
		if(Time.time - bidLastPressTime <= 1){
			Utils.trace("[WARNING] Stopping potential bid double click");
			return;
		}
		
		// Without a card for the auctioned land the bid is abandoned before the countdown is
		// touched or anything is sent.
		CardVO card = getPropertyCardByID("land" +biddingForLandID, false);
		
		if(card == null){
			ElnovexSingleton<PopupManager>.instance.ShowPopup("Unable to find card to bid. Please report to support@gamehost.example");
			return;
		}

		if(tutorialMode && tutorial != null){
			tutorial.onAuctionAction();	
		}

		GameObject greenBarImage= this.auctionPanel.transform.Find("Panel/GreenBarImage").gameObject;
		GreenBarMono greenBar = greenBarImage.GetComponent<GreenBarMono>();
		// Clearing the countdown here stops it from running out after the player has already
		// acted.
		greenBar.clear();						
		// Marks this player as leader locally right away. While highestBidderID names this player,
		// showBidPanel and updateForSaleAndAuctionPanels keep the bid button disabled, and
		// showBidPanel also disables fold.
		highestBidderID = _model.player.playerID;
		
		this.bidLastPressTime = Time.time;
		// The slider value is truncated to int and sent with the land ID. For example, a slider at
		// 151 bids 151.
		sendGame("bid_land", new BidLandRequestCmd((int)auctionSlider.value, biddingForLandID));
	}	
	
	private void onFoldClick() {
		// Fold keeps its own timestamp, so a bid followed quickly by a fold is not blocked by the
		// bid guard.
		if(Time.time - foldLastPressTime <= 1){
			Utils.trace("[WARNING] Stopping potential bid double click");
			return;
		}
		
		GameObject greenBarImage= this.auctionPanel.transform.Find("Panel/GreenBarImage").gameObject;
		GreenBarMono greenBar = greenBarImage.GetComponent<GreenBarMono>();
		greenBar.clear();			
		highestBidderID = _model.player.playerID;
		
		CardVO card = getPropertyCardByID("land" +biddingForLandID, false);
		
		if(card == null){
			ElnovexSingleton<PopupManager>.instance.ShowPopup("Unable to find card to bid. Please report to support@gamehost.example");
			return;
		}
		
		if(tutorialMode && tutorial != null){
			tutorial.onAuctionAction();	
		}		
		
		foldLastPressTime = Time.time;
		// give_land carries only the land ID, so folding sends no amount.
		sendGame("give_land",new GiveLandRequestCmd(biddingForLandID));		
		// If no bid has been recorded yet, the panels close immediately. Otherwise they stay open.
		if(this.highestBid == 0) {
			Utils.trace("[INFO]onFoldClick -> removePanels()");
			this.removePanels();
		}
    }

    /// <summary>
    /// Refreshes the buttons on whichever of the sale and auction panels is visible. Buying needs
    /// money of at least twice the mortgage value: with a mortgage value of 100 the price is 200,
    /// and 200 money is enough. Bidding needs money strictly above highestBid, the player must not
    /// already lead, and it must be their turn.
    /// </summary>
    public void updateForSaleAndAuctionPanels()
    {
        // Skipped while the panel is hidden or forSaleLandID is 0.
        if (this.forSalePanel != null && this.forSalePanel.activeSelf && this.forSaleLandID != 0)
        {
            CardVO card = getPropertyCardByID("land" + forSaleLandID, false);
            if (card != null)
            {
                int price = card.mortage * 2;
                GameObject BuyButton = this.forSalePanel.transform.Find("Panel/BuyButton").gameObject;
                BuyButton.GetComponent<Button>().interactable = _model.player.money >= price;
            }
        }
        if (this.auctionPanel != null && this.auctionPanel.activeSelf && this.biddingForLandID != 0)
        {
            CardVO card = getPropertyCardByID("land" + biddingForLandID, false);
            if (card != null)
            {
                int price = card.mortage * 2;
                Button BidButton = this.auctionPanel.transform.Find("Panel/BidButton").GetComponent<Button>();
                BidButton.interactable = (_model.player.money > highestBid && highestBidderID != _model.player.playerID && currentBidderID == _model.player.playerID);

                if (auctionSlider)
                {
                    // The slider starts one above the highest bid, and its maximum never falls
                    // below that minimum. For example, with highestBid 300 and money 250 the range
                    // collapses to 301..301, and the bid button above is disabled because 250 is
                    // not above 300.
                    int minVal = highestBid + 1;
                    auctionSlider.maxValue = Math.Max(_model.player.money, minVal);
                    auctionSlider.minValue = minVal;
                }

            }
        }
    }	                
	
	/// <summary>
	/// Offers a property for purchase or goes straight to auction. Grey lands always go to auction.
	/// In auctionMode, lands, stations and companies also go to auction. Any other card type
	/// reaches the sale panel even in auctionMode.
	/// </summary>
	public void showForSalePanel(int landID) {
		
		Utils.trace("[INFO]forSale " + landID );		
		// Stored before the lookup, so onAuctionClick and updateForSaleAndAuctionPanels see which
		// land is being offered.
		forSaleLandID = landID;				
		
		
		CardVO card = getPropertyCardByID("land" +landID, false);
				
		if(card == null){
			ElnovexSingleton<PopupManager>.instance.ShowPopup("Cant find card. Please report this error to support@gamehost.example");
			return;
		}				
		// The LandVO cast is reached only after the type check succeeds, so non-land cards are
		// never cast.
		if(card.type == "land" && ((LandVO)card).colorID == "grey"){
			forSaleLandID = landID;
			this.onAuctionClick();	
			return;
		}		
		if(card.type == "land" || card.type == "station" || card.type == "company")			
		{
			if(auctionMode){	
				forSaleLandID = landID;
				this.onAuctionClick();
				return;
			}
		}
		
		forSalePanel.SetActive(true);				
		// The price is twice the mortgage value. For example, a mortgage value of 60 shows $120 in
		// both the title and the buy button.
		int price = card.mortage * 2;
		GameObject BuyButton = this.forSalePanel.transform.Find("Panel/BuyButton").gameObject;
		Text BuyText = BuyButton.GetComponentInChildren<Text>();
		
		Button AuctionButton = this.forSalePanel.transform.Find("Panel/AuctionButton").GetComponent<Button>();
		AuctionButton.interactable = true;
        Text AuctionText = this.forSalePanel.transform.Find("Panel/AuctionButton").GetComponentInChildren<Text>();
		Text TitleText = this.forSalePanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		

		TitleText.text = (Texts.inst.get("FOR SALE") + " - $" + price);
		BuyText.text = (Texts.inst.get("BUY FOR") + " $" + price);
		AuctionText.text = Texts.inst.get("AUCTION");
		
		
		// Uses the same money >= price rule as updateForSaleAndAuctionPanels.
		BuyButton.GetComponent<Button>().interactable = (_model.player.money >= price);		
		
		//Card panels
		GameObject landCard = this.forSalePanel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCard = this.forSalePanel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCard = this.forSalePanel.transform.Find("Panel/StationCard").gameObject;
		
		// Only the layout that matches the card type is shown. The chained conditional below picks
		// the same layout for setCardTexts, falling back to the station layout.
		landCard.SetActive(card.type == "land");
		companyCard.SetActive(card.type == "company");
		stationCard.SetActive(card.type == "station");
        GameObject forSaleCard = (card.type == "land") ? landCard : (card.type == "company") ? companyCard : stationCard;

        setCardTexts(forSaleCard, card);

        //Greenbar image
        GameObject greenBarImage = this.forSalePanel.transform.Find("Panel/GreenBarImage").gameObject;
		// Only multiplayer runs a countdown on the sale panel. closeForSalePanel clears it under
		// the same mode check.
		if(_model.mode == ModelLocator.MULTIPLAYER){
			greenBarImage.SetActive(true);
			GreenBarMono greenBar = greenBarImage.GetComponent<GreenBarMono>();
			greenBar.start(Config.FOR_SALE_PANEL_TIMEOUT);			
		}else{
			greenBarImage.SetActive(false);
		}

		if(tutorialMode){
			tutorial.onLandBuyAuction(forSalePanel);
		}
	}

	/// <summary>
	/// Shows read-only details of a tapped property. It does nothing for some land IDs while trade
	/// buttons are visible, for one ID on one board type, while other panels are active, or while
	/// the roulette or wheel of fortune panel is open.
	/// </summary>
	public void showLandInfoPanel(int landID){

		Utils.trace("showLandInfoPanel: " + landID);
		if(tradeButtons.activeSelf && landID >= 9 && landID <= 17){
			return;
		}
		if(landID == 14 && _model.gameType == "HelloweenBoard"){
			return;
		}
		if(hasActivePanels(true))
			return;
		if(russianRoulettePanel.activeSelf || wheelOfFortunePanel.activeSelf)
			return;
		
		

		CardVO card = getPropertyCardByID("land" +landID, false);
		
		// A missing card shows nothing and raises no popup, unlike the sale and auction panels.
		if(card == null)
			return;

		landInfoPanel.SetActive(true);		
		// Positions the panel for the current 2D or 3D view before it is filled.
		Utils.FindInactiveGameObject(landInfoPanel,"Panel").GetComponent<Position2D>().setView(is3DView);
		int price = card.mortage * 2;
		
		Text TitleText = this.landInfoPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
		TitleText.text = Texts.inst.get("Regular price is") + " $" + price;
		
		//Card panels
		GameObject landCard = this.landInfoPanel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCard = this.landInfoPanel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCard = this.landInfoPanel.transform.Find("Panel/StationCard").gameObject;
		
		landCard.SetActive(card.type == "land");
		companyCard.SetActive(card.type == "company");
		stationCard.SetActive(card.type == "station");							

		if (card.type == "land")
		{
			Image previewImage = landCard.transform.Find("CardBG").GetComponent<Image>();
			// Land cards switch to the mortgaged background when the card is mortgaged. Company
			// and station layouts keep their backgrounds.
			previewImage.sprite = !card.isMortaged ? Resources.Load<Sprite>("Images/panels/card_bg") : Resources.Load<Sprite>("Images/panels/card_bg_mort");
		}
		GameObject activeCard = (card.type == "land") ? landCard : (card.type == "company") ? companyCard : stationCard;

		setCardTexts(activeCard, card);

	}

    /// <summary>
    /// Fills a card layout by looking up child objects by name: CardNameText and MortgageValueText
    /// on every layout, plus type-specific children. A missing child makes Find return null, and
    /// the GetComponent call that follows throws.
    /// </summary>
    public void setCardTexts(GameObject go, CardVO card)
    {
        Text cardNameText = go.transform.Find("CardNameText").GetComponent<Text>();
        // Names listed in boardConsts are looked up as they are, as are all names when getNameType
        // returns String.Empty. Other names get the name type and an underscore in front: type X
        // and name Y give the key X_Y.
        String namePrefix = (Array.IndexOf(boardConsts, card.name) != -1 || getNameType() == String.Empty) ? String.Empty : getNameType() + "_";
        String nameText = Texts.inst.get(namePrefix + card.name);
        cardNameText.text = Texts.inst.get(nameText);
        // The name starts black. For land cards it is recoloured below according to the colour
        // group.
        cardNameText.color = new Color(0f, 0f, 0f);

        Text MortgageValueText = go.transform.Find("MortgageValueText").GetComponent<Text>();
        MortgageValueText.text = Texts.inst.get("Mortage value") + " $" + card.mortage;

        if (card.type == "company")
        {
            Text Text1 = go.transform.Find("Text1").GetComponent<Text>();
            Text1.text = Texts.inst.get("If you have one company, the rent is dice sum multiplied by 4");

            Text Text2 = go.transform.Find("Text2").GetComponent<Text>();
            Text2.text = Texts.inst.get("If you have both companies, the rent is dice sum multiplied by 10");

            Image TitleImage = go.transform.Find("TitleImage").GetComponent<Image>();
            // The isLamp flag chooses between the lamp and water icons.
            TitleImage.sprite = !((CompanyVO)card).isLamp ? Resources.Load<Sprite>("Images/water") : Resources.Load<Sprite>("Images/lamp");
        }
        else if (card.type == "station")
        {
            Text RentText = go.transform.Find("RentText").GetComponent<Text>();
            RentText.text = Texts.inst.get("RENT");
            Text Rent2Text = go.transform.Find("Rent2Text").GetComponent<Text>();
            Rent2Text.text = Texts.inst.get("If you have 2 Stations");
            Text Rent3Text = go.transform.Find("Rent3Text").GetComponent<Text>();
            Rent3Text.text = Texts.inst.get("If you have 3 Stations");
            Text Rent4Text = go.transform.Find("Rent4Text").GetComponent<Text>();
            Rent4Text.text = Texts.inst.get("If you have 4 Stations");
        }
        else if (card.type == "land")
        {
            LandVO theLand = (LandVO)card;
            Text RentText = go.transform.Find("RentText").GetComponent<Text>();
            // rents[0] is the base rent and indexes 1 to 5 fill the five rows below, so a land
            // needs at least six rent entries.
            RentText.text = Texts.inst.get("RENT") + " $" + theLand.rents[0];
            Text Rent1Text = go.transform.Find("Rent1Text").GetComponent<Text>();
            Rent1Text.text = "$" + theLand.rents[1];
            Text Rent2Text = go.transform.Find("Rent2Text").GetComponent<Text>();
            Rent2Text.text = "$" + theLand.rents[2];
            Text Rent3Text = go.transform.Find("Rent3Text").GetComponent<Text>();
            Rent3Text.text = "$" + theLand.rents[3];
            Text Rent4Text = go.transform.Find("Rent4Text").GetComponent<Text>();
            Rent4Text.text = "$" + theLand.rents[4];
            Text Rent5Text = go.transform.Find("Rent5Text").GetComponent<Text>();
            Rent5Text.text = "$" + theLand.rents[5];


            Text HousesCostText = go.transform.Find("HousesCostText").GetComponent<Text>();
            HousesCostText.text = Texts.inst.get("Houses cost") + " $" + theLand.houseCost + " " + Texts.inst.get("each");

            Text HotelCostText = go.transform.Find("HotelCostText").GetComponent<Text>();
            HotelCostText.text = Texts.inst.get("Hotels cost") + " $" + theLand.houseCost + " " + Texts.inst.get("each plus 4 houses");

            Text DoubleRentText = go.transform.Find("DoubleRentText").GetComponent<Text>();
            DoubleRentText.text = Texts.inst.get("If player has all lands from same color and no houses, the rent is double");

            Image TitleColorImage = go.transform.Find("TitleColorImage").GetComponent<Image>();

            // The colour strip sprite is loaded from Images/panels using the colorID value as the
            // file name.
            TitleColorImage.sprite = Resources.Load<Sprite>("Images/panels/" + theLand.colorID);

            // Yellow strips keep the black name. Every other colour switches the name to white.
            cardNameText.color = (theLand.colorID == "yellow") ? new Color(0f, 0f, 0f) : new Color(255f, 255f, 255f);
        }

    }
	
	/// <summary>
	/// Builds or refreshes the auction panel for a land. It reads highestBid, highestBidderID,
	/// currentBidderID, currentBidderUsername and bidHistory, so these must hold the latest auction
	/// state. It can run while the panel is already open and resets texts, buttons, slider and bid
	/// list each time.
	/// </summary>
	public void showBidPanel(int landID) {
		
		biddingForLandID = landID;
		Utils.trace("[INFO]forBid " + landID );									
				
		CardVO card = getPropertyCardByID("land" +landID, false);
		
		if(card == null){
			ElnovexSingleton<PopupManager>.instance.ShowPopup("Cant find card. Please report this error to support@gamehost.example");
			return;
		}				
		
		
		//Greenbar image
		GameObject greenBarImage= this.auctionPanel.transform.Find("Panel/GreenBarImage").gameObject;
		
		GreenBarMono greenBar = greenBarImage.GetComponent<GreenBarMono>();
		
		// Activated only when hidden, so repeated calls during an auction leave it as it is.
		if(!auctionPanel.activeSelf)
			auctionPanel.SetActive(true);
		
		greenBarImage.SetActive(_model.mode == ModelLocator.MULTIPLAYER);
		// The countdown starts only on the client whose turn it is to bid, and only in
		// multiplayer.
		if(_model.player != null && currentBidderID == _model.player.playerID && _model.mode == ModelLocator.MULTIPLAYER) {
			greenBar.start(Config.AUCTION_TIMEOUT_SECONDS);			
		}
	
		Text BidText = this.auctionPanel.transform.Find("Panel/BidButton").GetComponentInChildren<Text>();
		Text CancelText = this.auctionPanel.transform.Find("Panel/CancelButton").GetComponentInChildren<Text>();
		Text TitleText = this.auctionPanel.transform.Find("Panel/TitleText").GetComponent<Text>();
									
		TitleText.text = Texts.inst.get("AUCTION");		
		BidText.text = Texts.inst.get("BID");
		CancelText.text = Texts.inst.get("FOLD");
		
		Button bidButton = this.auctionPanel.transform.Find("Panel/BidButton").GetComponent<Button>();
		Button cancelButton = this.auctionPanel.transform.Find("Panel/CancelButton").GetComponent<Button>();
		Image calcImage = this.auctionPanel.transform.Find("Panel/CalcImage").GetComponent<Image>();
		GameObject panel = this.auctionPanel.transform.Find("Panel").gameObject;

		GameObject calc = Utils.FindInactiveGameObject(panel, "Calc");					                                                 
		calc.SetActive(false);

		// Tapping the calculator icon opens the calculator with its input cleared.
		Utils.addEventListener(calcImage, (img) =>
		{
		    calc.SetActive(true);
		    calc.GetComponent<Calculator>().clear();
		}, EventTriggerType.PointerClick);

		// The calculator result is clamped into the slider range, then the calculator hides. For
		// example, with range 101..500 an entry of 900 becomes 500 and an entry of 20 becomes 101.
		calc.GetComponent<Calculator>().onComplete = ((result) =>
		{
		    auctionSlider.value = Math.Max(Math.Min(result, auctionSlider.maxValue), auctionSlider.minValue);
		    calc.SetActive(false);
		});

        bidButton.interactable = (_model.player.money > highestBid && highestBidderID != _model.player.playerID && currentBidderID == _model.player.playerID);
		// Fold is allowed only for the current bidder who is not leading. It also needs a bid to
		// exist (highestBid + 1 > 1 means highestBid > 0) or the player to have no money. With
		// highestBid 0 and money 500, fold stays disabled.
		cancelButton.interactable = (currentBidderID == _model.player.playerID) && 
		                            highestBidderID != _model.player.playerID
		                            && (highestBid + 1 > 1 || !(_model.player.money > 0)); //This check if player has money
		
		
		//Card panels
		GameObject landCard = this.auctionPanel.transform.Find("Panel/LandCard").gameObject;
		GameObject companyCard = this.auctionPanel.transform.Find("Panel/CompanyCard").gameObject;
		GameObject stationCard = this.auctionPanel.transform.Find("Panel/StationCard").gameObject;
		
		landCard.SetActive(card.type == "land");
		companyCard.SetActive(card.type == "company");
		stationCard.SetActive(card.type == "station");
        GameObject activeCard = (card.type == "land") ? landCard : (card.type == "company") ? companyCard : stationCard;
		
		setCardTexts(activeCard, card);
		
		//Sliders
		
		int highestBidVal = highestBid + 1;
		// Uses the same range rule as updateForSaleAndAuctionPanels, and starts the slider and its
		// label at the minimum: highestBid 150 shows $151.
		auctionSlider.maxValue = Math.Max(_model.player.money, highestBidVal);
		auctionSlider.minValue = highestBidVal;
		auctionSlider.value = highestBidVal;
		auctionBidValue.text = "$" + highestBidVal;
		
		
		//BidList				
		
		GameObject listContainer = this.auctionPanel.transform.Find("Panel/ListCanvas").gameObject;
		// All three rows are hidden first, so rows left over from a longer earlier history do not
		// stay visible.
		GameObject listItem = listContainer.transform.Find("BidListItem1").gameObject;
		listItem.SetActive(false);
		listItem = listContainer.transform.Find("BidListItem2").gameObject;
		listItem.SetActive(false);
		listItem = listContainer.transform.Find("BidListItem3").gameObject;
		listItem.SetActive(false);
				
		GameObject bidderLabel = this.auctionPanel.transform.Find("Panel/BiddingPlayerItem/LabelText").gameObject;
		bidderLabel.GetComponent<Text>().text = (currentBidderUsername + " " + Texts.inst.get("is bidding"));
				
		// Only the first three bidHistory entries are shown, in list order.
		int len = Math.Min(3, bidHistory.Count);
		
		for(int i = 0; i < len; i++){
			BidItem bidItem =  bidHistory[i];
			
			GameObject item = listContainer.transform.Find("BidListItem" + (i + 1)).gameObject;
			item.SetActive(true);
			Text LabelText = item.transform.Find("LabelText").GetComponent<Text>();
			// A bid of -1 marks a player who gave up: the row reads Give up and turns red. The
			// entry flagged isLast is green and the others are white.
			LabelText.text = (bidItem.username +" - " + (bidItem.bid == -1 ? Texts.inst.get("Give up") : "$" + bidItem.bid));
			
			Image image = item.GetComponent<Image>();									
			image.color = new Color();
			image.color = bidItem.bid == -1 ? new Color32(255,0,0,255) : bidItem.isLast ? new Color32(1,234,108,255) : new Color32(255,255,255,255);			
		}
		
		if(tutorialMode && tutorial != null){
			tutorial.onAuction();
		}
	}
	
	/// <summary>
	/// Shows the slider value, truncated to int, in the bid label. Any exception is logged instead
	/// of propagated.
	/// </summary>
	public void BidSliderChange() {
		try{
		int bidVal = (int)auctionSlider.value;
		auctionBidValue.text = "$" + bidVal;
		}catch(Exception e){
			Utils.trace("[ERROR] slider crash " + e.Message + "|" + e.StackTrace);
		}		
	}
	
	/// <summary>
	/// The card option is enabled only for a holder of a jail card. Paying needs at least 100
	/// money, so 99 disables it.
	/// </summary>
	public void showJailPanel(PlayerVO player) {

		jailPanel.SetActive(true);
		Utils.FindInactiveGameObject(jailPanel, "Panel").GetComponent<Position2D>().setView(is3DView);
		this.useCardButton.interactable = (player.hasJailCard);		
		this.pay100Button.interactable = (player.money >= 100);		
	}
	
	/// <summary>
	/// Choosing to roll for doubles only closes the panel; nothing is sent from here.
	/// </summary>
	private void onRollDoublesClick() {
		closeJailPanel();
	}
	
	/// <summary>
	/// Each escape option closes the panel first, then sends escape_jail with its method.
	/// </summary>
	private void onPay100Click() {
		closeJailPanel();
		sendGame("escape_jail", new JailEscapeRequestCmd("pay"));
	}
	
	private void onUseCardClick() {
		closeJailPanel();
		sendGame("escape_jail", new JailEscapeRequestCmd("card"));
	}
	
	/// <summary>
	/// Every jail option passes through here, so the tutorial is told that the panel closed.
	/// </summary>
	private void closeJailPanel() {
		this.jailPanel.SetActive(false);		
		if(tutorialMode && tutorial != null){
			tutorial.jailClosed();	
		}
	}		
	
	/// <summary>
	/// Hides each panel that exists. The build/sell and mortgage/redeem panels close through their
	/// own close handlers instead of SetActive. wheelOfFortunePanel is hidden without a null check,
	/// so it must be assigned.
	/// </summary>
	public void removePanels() {
		if(landInfoPanel != null)
			landInfoPanel.SetActive(false);	
		if(forSalePanel != null)
			forSalePanel.SetActive(false);	
		if(auctionPanel != null)
			auctionPanel.SetActive(false);
		if(landBoughtPanel != null)
			landBoughtPanel.SetActive(false);
		if(strategyPanel != null)	
			strategyPanel.SetActive(false);
		if(rentPanel != null)
			rentPanel.SetActive(false);	
		if(tradePanel != null)
			tradePanel.SetActive(false);
		if(jailPanel != null)
			jailPanel.SetActive(false);	
		if(buildSellPanel != null)
			onBuildSellCloseClick(null);
		if(mortgageRedeemPanel != null)
			onMortRedeemCloseClick(null);
		if(playerMortgagedPanel != null)
			playerMortgagedPanel.SetActive(false);
		if(extrasPanel != null)
			extrasPanel.SetActive(false);
		if(inventoryPanel != null)
			inventoryPanel.SetActive(false);
		if(travelPanel != null)
			travelPanel.SetActive(false);
		wheelOfFortunePanel.SetActive(false);
	}	

	/// <summary>
	/// Starts the roll countdown only in fast multiplayer games.
	/// </summary>
	public void initFastGameTimer() {
		if(isFastGame && _model.mode == ModelLocator.MULTIPLAYER){
			greenBarMono.start(Config.ROLL_TIMEOUT);
		}
	}
	
	/// <summary>
	/// Automatic roll: clears the countdown, then takes the same path as a roll click.
	/// </summary>
	private void onGreenBarComplete() {
		Utils.trace("[INFO]#onGreenBarComplete");
		cancelFastPlay();
		onRollClick();
	}
	
	/// <summary>
	/// Makes the given player the local one by updating both the self id and _model.player. Later
	/// turn checks compare against that player.
	/// </summary>
	private void passTo(int playerID){		
		_model.selfPlayerInfo.id = playerID;
		_model.player = getPlayerByID(playerID);
	}	

	//Joker used
	private void onImmunityClick() {
		
		// Immunity works only on the player's own turn while they still hold it. The flag is
		// cleared and the button hidden before the request is sent, so a second tap does nothing.
		if(_model.player != null && _model.player.hasImmunity && currentPlayerID == _model.player.playerID) {
		    this.immunityButton.SetActive(false);
			_model.player.hasImmunity = false;
			sendGame("immune_request");	
		}
		
	}	
	
	/// <summary>
	/// Clears the pre-roll UI for any caller: countdown, strategy cards, roll button and dice. It
	/// sends roll_dices_request only when it is this player's turn.
	/// </summary>
	private void onRollClick(UnityEngine.UI.Image target = null) {				
		Utils.trace("ROLL curPlr:"+currentPlayerID + " me:" + _model.player.playerID);		
		cancelFastPlay();

		if(strategyCards){
			// Stops the pending strategy-card coroutine and forgets it, then hides the holder.
			if(this.showStrategyCardsCoroutine != null){				
				StopCoroutine(this.showStrategyCardsCoroutine);				
			}			
			this.showStrategyCardsCoroutine = null;
			this.strategyCardsHolder.SetActive(false);
			
			if(strategyLandSelectionEnabled){ //If active, then enable all lands, inactive land buttons an clear pawn highlights if any			
				this.enableLands();
				this.clearPawnHighlights();
			}

		}
		rollButtonImage.SetActive(false);
		hideDices();
		if(tutorialMode){
			this.tutorial.onRoll();
		}

		// A player who still holds immunity sees the button again, but disabled during the roll.
		if(_model.player.hasImmunity) {
		    this.immunityButton.SetActive(true);
		    this.immunityButton.GetComponent<Button>().interactable = false;
		}

		if(currentPlayerID == _model.player.playerID){
			sendGame("roll_dices_request");
		}
	}

	public void cancelFastPlay() {
		greenBarMono.clear();
	}	

	
	//Server responses
	public void onGameCommand(Packet packet) {
		// Packets are only queued here; they are handled wherever _commandsQueue is drained. A
		// packet of another type makes the cast throw. A null packet is logged and dropped.
		// lastAddedPacket keeps a text summary of the latest packet.
		GamePacket gamePacket= (GamePacket)packet;

		if(gamePacket == null) {
			Utils.trace("[ERROR] avoiding null packet to be added. Raw Packet? " + packet);
			return;
		}

		lastAddedPacket = ((gamePacket == null) ? "PACK NULL" : gamePacket.gamename + " ")  + (gamePacket == null || gamePacket.message == null ? "PACK NULL 2": gamePacket.message.ToString());

		_commandsQueue.Add(gamePacket);
	}
	
	public void sendGame(string cmdName, OutPacketMessage dataMsg = null){
				
		// Single-player and pass-to-player modes hand the command straight to the local controller
		// under its own self id.
		if(_model.mode == ModelLocator.SINGLE_PLAYER || _model.mode == ModelLocator.PASS_TO_PLAYER){
			_singlePlayerController.handleCommand(_singlePlayerController.self.id, cmdName, dataMsg);
			return;
		}
				
		if (_model.mode == ModelLocator.BLUETOOTH) {
			// In Bluetooth play the host (scene parameter iHost equal to "true") runs the game
			// logic locally. Other devices send the command to the host.
			if (Scenes.getParam("iHost") == "true") {
				_singlePlayerController.handleCommand(_singlePlayerController.self.id, cmdName, dataMsg);
			} else {
				_model.bluetoothManager.sendToServer(cmdName, dataMsg);
			}
		} else {
			// Without a connection the command is only logged and dropped, with no retry.
			if (_model.connection != null) {
					_model.connection.SendGame(cmdName, _model.roomID, dataMsg);					
			}
			else {
				Utils.trace("[CONNECTION] unable to send " + cmdName);
			}
		}		
	}
		
	public void OnSceneExit()
	{
		Debug.Log("GAME:: ON SCENE EXIT !!!");
		if(_model.connection != null) {
			// Deregistering the GAME handler stops game packets from reaching this scene after it
			// exits.
			_model.connection.DeregisterPacketHandler(Commands.GAME);
		}
	}	
	//Multitasking
	void OnApplicationPause(bool pause){		
		// Unity calls this on pause and resume. The activated flag and the sound state follow it.
		if(pause){
			Utils.trace("[INFO] GAME PAUSED");
			activated = false;
			SoundUtils.instance.deactivate();
		}else{
			Utils.trace("[INFO] GAME REACTIVATED");
			activated = true;
			SoundUtils.instance.activate();
		}
	}

	/// <summary>
	/// Shows the timer icon if it is hidden and writes nextTime seconds as formatted by
	/// Utils.secondsToMinutes. Without the icon it only logs an error.
	/// </summary>
	private void setTimerTime(int nextTime) {
		if(timeImage == null){
			Utils.trace("[ERROR] Timer icon is null");
			return;
		}
		if(!timeImage.activeSelf){
			timeImage.SetActive(true);
		}
		timeImage.GetComponentInChildren<Text>().text = Utils.secondsToMinutes(nextTime);
	}	
	
	protected override void Awake() {
		base.Awake();
	}
}
