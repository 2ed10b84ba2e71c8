/*
 * Runs a scripted tutorial for the local player by showing and hiding named help panels under this
 * object. The game calls its hooks at turns, rolls, trades, builds, auctions and jail. The current
 * step is the player's entry in RollGenerator.tutorialDiceIndexes. Turn 0 chains the Welcome,
 * Players and RollDice panels through OK buttons. Turn 1 walks through two trades, a build and a
 * second roll. The model.view.tutorialEnabled flags gate menu actions, and one-shot bools keep the
 * jail, mortgage, build and auction hints from repeating.
 */
using UnityEngine;
using System.Collections.Generic;
using Oblalin.Model;
using Oblalin.Server;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tutorial : MonoBehaviour {

    /// <summary>
    /// showHelp sets this and hideHelp clears it. It is one bool, not a count, so hiding any panel
    /// clears it even while another is still shown.
    /// </summary>
    public bool hasVisibleHelp = false;
    private ModelLocator model = ModelLocator.getInstance();
    /// <summary>
    /// Dimming overlay. Start finds and hides it, and every showHelp call turns it on or off.
    /// </summary>
    private GameObject black;

    /// <summary>
    /// Set in order by tradeCompleted: robot 1 first, then robot 2. onTradeClick, tradeOpened and
    /// onTradeCompleteClose pick their step from this pair.
    /// </summary>
    private bool tradedRobot1 = false;
    private bool tradedRobot2 = false;
    private bool buildHelped = false;
    private bool jailExplained = false;
    private bool mortgageExplained = false;
    private bool auctionHelped = false;

    public static int firstPlayerID = 9;

    void Start() {
        // This must run before any showHelp call, because showHelp uses black.
        black = Utils.FindInactiveGameObject(this.gameObject, "DarkImage");
        black.SetActive(false);
    }


    /// <summary>
    /// Turn 0 and turn 1 prompts for the local player come first. After those, the jail hint is
    /// shown once. Last, the mortgage hint is shown once when money is below 250: 240 shows it, 250
    /// does not.
    /// </summary>
    public void onCurrentPlayerTurn(PlayerVO player, bool inJail) {
        int turn = RollGenerator.tutorialDiceIndexes[player.playerID];
        if (player.playerID == SinglePlayerServer.PLAYER_ID && turn == 0) {
            model.view.rollButtonImage.SetActive(false);
            showHelp("Welcome", "Welcome to oblalin. To win the game you have to bancrupt the other players by buying properties, build houses on them and collect rents", true, true, 0.5f, onWelcomeClose);
            // On turn 0, this closes every menu action so only the roll path is open. onRoll
            // reopens them after the turn 1 roll.
            model.view.tutorialEnabledTrade = model.view.tutorialEnabledBuild = model.view.tutorialEnabledMortgage = model.view.tutorialEnabledRedeem = model.view.tutorialEnabledSell = false;
        }
        else if (player.playerID == SinglePlayerServer.PLAYER_ID && turn == 1) {
            model.view.rollButtonImage.SetActive(false);
            // On turn 1, only trading is opened, because the script starts there.
            model.view.tutorialEnabledTrade = true;
            showHelp("TradeOpen", "It is your turn again. Lets trade with the robots and buy their brown cards. Tap on \"TRADE->Robot 1\" button", false, false, 0.5f);
        }
        // inJail is true only on the local player's own turn: CommandHandler sets it with the roll button.
        else if (inJail && !jailExplained) {
            jailExplained = true;
            showHelp("JailHelp", "You are in jail. This means you will skip 3 turns. But you can get out of jail (and not skip 3 turns) by paying 100$, or if you roll doubles or if you have a jail escape card", false, false, 0.5f);
        }
        else if (player.playerID == SinglePlayerServer.PLAYER_ID && player.money < 250 && !mortgageExplained && !inJail) {
            showHelp("MortgageHelp", "It seems you don't have a lot of money now. To get some - mortgage the less important cards you have", false, false, 0.5f);
            mortgageExplained = true;
        }
    }

    /// <summary>
    /// Hides the roll prompt for the current step. On turn 0 that is RollDice, from onPlayersClose.
    /// On turn 1 it is RollDice2, from onBuildFinished, and that roll also restores every action
    /// and the options button.
    /// </summary>
    public void onRoll() {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 0) {
                hideHelp("RollDice");
            }
            else if (turn == 1) {
                hideHelp("RollDice2");
                model.view.tutorialEnabledTrade = model.view.tutorialEnabledBuild = model.view.tutorialEnabledMortgage = model.view.tutorialEnabledRedeem = model.view.tutorialEnabledSell = true;
                model.view.optionsButton.SetActive(true);
            }
        }

        // The activeSelf check keeps an unshown panel from clearing hasVisibleHelp or starting a
        // fade-out.
        GameObject mortgageHelp = Utils.FindInactiveGameObject(gameObject, "MortgageHelp");
        if (mortgageHelp.activeSelf) {
            hideHelp("MortgageHelp");
        }
    }

    public void onLandBuyAuction(GameObject forSalePanel) {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 1) {
                showHelp("BuyLand", "Good. This land is not owned. Tap on \"BUY\" button to buy it for 100$", false, false, 0.5f);
                // The auction button is disabled so the scripted step can only continue by buying.
                forSalePanel.transform.Find("Panel/AuctionButton").GetComponent<Button>().interactable = false;
            }
        }
    }

    public void onLandBoughtResponse() {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 1) {
                hideHelp("BuyLand");
                // The panel turns active at once but stays at zero alpha for 3.5 seconds, giving
                // the BuyLand fade-out time to finish first.
                showHelp("TurnOver", "Now after you finished your turn, tap on \"Done\" button and let others play", false, false, 3.5f);
            }
        }
    }

    public void onDoneClick() {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 1) {
                hideHelp("TurnOver");
            }
        }

        GameObject mortgageHelp = Utils.FindInactiveGameObject(gameObject, "MortgageHelp");
        if (mortgageHelp.activeSelf) {
            hideHelp("MortgageHelp");
        }
    }

    /// <summary>
    /// Before any trade, only robot 1's button stays usable. After the first trade, only robot 2's
    /// is. After both, both are. The first branch does not re-enable robot 1, so it keeps whatever
    /// state it had.
    /// </summary>
    public void onTradeClick(GameObject tradeButtons) {
        var tradeRobot1Btn = tradeButtons.transform.Find("Player1Button");
        var tradeRobot2Btn = tradeButtons.transform.Find("Player2Button");

        if (!tradedRobot1) {
            tradeRobot2Btn.GetComponent<Button>().interactable = false;
        }
        else if (!tradedRobot2) {
            tradeRobot1Btn.GetComponent<Button>().interactable = false;
            tradeRobot2Btn.GetComponent<Button>().interactable = true;
        }
        else {
            tradeRobot1Btn.GetComponent<Button>().interactable = true;
            tradeRobot2Btn.GetComponent<Button>().interactable = true;
        }

        GameObject mortgageHelp = Utils.FindInactiveGameObject(gameObject, "MortgageHelp");
        if (mortgageHelp.activeSelf) {
            hideHelp("MortgageHelp");
        }
    }

    public void tradeOpened(TradePanel panel) {
        if (!tradedRobot1) {
            hideHelp("TradeOpen");
        }
        else if (!tradedRobot2) {
            hideHelp("TradeOpen2");
            // Turns trading off in the menu once the second scripted trade opens.
            model.view.tutorialEnabledTrade = false;
        }

        // During either scripted trade, the panel is restricted: the right slider and the
        // calculator stop responding, cancel is hidden, the left slider is capped at 500, the
        // left-side property cards are disabled, and the in-panel help is shown.
        if (!tradedRobot1 || !tradedRobot2) {
            panel.rightTradeSlider.enabled = false;
            panel.cancelButton.gameObject.SetActive(false);
            panel.leftTradeSlider.maxValue = 500;
            panel.leftCalcBtn.raycastTarget = false;

            var props = panel.leftHolder.GetComponentsInChildren<PropertyMono>();
            foreach (var p in props) {
                p.tutorialDisabled = true;
            }

            Utils.FindInactiveGameObject(panel.transform.gameObject, "HelpTutorial").SetActive(true);
        }
    }

    /// <summary>
    /// Each call marks the next robot in order. From the third call on, nothing changes.
    /// </summary>
    public void tradeCompleted() {
        if (!tradedRobot1)
            tradedRobot1 = true;
        else if (!tradedRobot2)
            tradedRobot2 = true;
    }

    public void onTradeCompleteClose() {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 1) {
                // After the first trade, tradedRobot2 is still false, so this prompts the second
                // trade. After the second, it moves on to building.
                if (!tradedRobot2) {
                    showHelp("TradeOpen2", "Great. Now we need to buy the last brown card and make a set. Tap on \"TRADE->Robot 2\" button", false, false, 0.5f);
                }
                else {
                    showHelp("BuildPlease", "Well done. Now you have a full set of brown cards and you can build houses on them. Tap on \"BUILD\" button", false, false, 0f);
                    model.view.tutorialEnabledBuild = true;
                }
            }
        }
    }

    /// <summary>
    /// On turn 1, an offer is refused unless its list contains 9 or 7. For example, [9] returns
    /// true and [3] returns false. On other turns, or with no player, every offer passes.
    /// </summary>
    public bool allowOfferSend(List<int> getProps) {
        if (model.player != null && RollGenerator.tutorialDiceIndexes.ContainsKey (model.player.playerID)) {
            int turn = RollGenerator.tutorialDiceIndexes[model.player.playerID];
            if (turn == 1) {
                if (!getProps.Contains(9) && !getProps.Contains(7))
                    return false;
            }
        }

        return true;
    }

    public void onBuild(GameObject panel) {
        // Stored for houseBuilt, so onBuild must run before any house is counted.
        buildSellPanel = panel;
        var buildPlease = Utils.FindInactiveGameObject(gameObject, "BuildPlease");
        if (buildPlease.activeSelf) {
            hideHelp("BuildPlease");
            model.view.tutorialEnabledBuild = false;
        }
            
        if (!buildHelped) {
            // The close button stays hidden until houseBuilt has counted enough houses.
            panel.transform.Find("Panel/CloseImage").gameObject.SetActive(false);
        }

        GameObject mortgageHelp = Utils.FindInactiveGameObject(gameObject, "MortgageHelp");
        if (mortgageHelp.activeSelf) {
            hideHelp("MortgageHelp");
        }
    }

    int numHouses = 0;
    GameObject buildSellPanel;
    /// <summary>
    /// The count is never reset. The fourth call (numHouses 4 &gt; 3) and every later one show the
    /// close button and its pointer while the build hint is still pending.
    /// </summary>
    public void houseBuilt() {
        numHouses++;
        if (!buildHelped && numHouses > 3) {
            var buildPanel = buildSellPanel;

            buildPanel.transform.Find("Panel/CloseImage").gameObject.SetActive(true);
            buildPanel.transform.Find("Panel/ClosePointerHelp").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs once. It brings back the roll button and shows RollDice2, which the turn 1 branch of
    /// onRoll hides.
    /// </summary>
    public void onBuildFinished() {
        if (buildHelped)
            return;

        model.view.rollButtonImage.SetActive(true);
        buildHelped = true;

        showHelp("RollDice2", "Congrats. Now you have a full set of brown cards and when somebody land you will get high rent. Now lets continue by rolling the dice", false);
    }

    public void jailClosed() {
        GameObject jailHelp = Utils.FindInactiveGameObject(gameObject, "JailHelp");
        if (jailHelp.activeSelf) {
            hideHelp("JailHelp");
        }
    }

    public void onSellMortRedeemClick() {
        GameObject mortgageHelp = Utils.FindInactiveGameObject(gameObject, "MortgageHelp");
        if (mortgageHelp.activeSelf) {
            hideHelp("MortgageHelp");
        }
    }

    public void onAuction() {
        if (!auctionHelped) {
            auctionHelped = true;

            showHelp("AuctionHelp", "In auction you can buy a card much cheaper than it costs. But you can lose it if fome of the other players offers more money for it. Select the amount of money you want to bid and tap the \"BID\" button. Use \"FOLD\" button when the price gets too high and you want to cancel", false);
        }
    }

    public void onAuctionAction() {
        GameObject auctionHelp = Utils.FindInactiveGameObject(gameObject, "AuctionHelp");
        if (auctionHelp.activeSelf) {
            hideHelp("AuctionHelp");
        }
    }

    /// <summary>
    /// Second link of the turn 0 chain, reached from the Welcome panel's OK button.
    /// </summary>
    private void onWelcomeClose() {
        showHelp("Players", "This on the right is the list of players. Right now you play against two robots. Yellow mark shows who's turn is now. It is yours", false, true, 0f, onPlayersClose);
    }

    /// <summary>
    /// End of the chain. The roll button returns here, and the RollDice prompt waits for onRoll to
    /// hide it.
    /// </summary>
    private void onPlayersClose() {
        model.view.rollButtonImage.SetActive(true);
        showHelp("RollDice", "It is your turn now so tap the dices to roll them");
    }

    /// <summary>
    /// Activates the panel with the given name and fades it in over 0.5 seconds after delaySecs.
    /// The text shown is Texts.inst.get applied to the given English string. Each call sets the
    /// overlay from showBlack, so a later call without it removes the dimming. Each caller that
    /// passes showOK also passes onOK.
    /// </summary>
    private void showHelp(string id, string text, bool showBlack = false, bool showOK = false, float delaySecs = 0f, System.Action onOK = null) {
        black.SetActive(showBlack);
        var panel = Utils.FindInactiveGameObject(gameObject, id);
        panel.SetActive(true);
        panel.GetComponent<TutorialFadeMono>().FadeIn(0.5f, delaySecs);
        panel.GetComponentInChildren<Text>().text = Texts.inst.get(text);
        hasVisibleHelp = true;

        if (showOK) {
            var button = Utils.FindInactiveGameObject(panel, "Button").GetComponent<Button>();
            // The OK handler hides the panel and the overlay at once, with no fade, and then
            // continues the chain.
            Utils.addEventListener(button, (btn) => {
                panel.SetActive(false);
                black.SetActive(false);
                onOK();
            }, EventTriggerType.PointerClick);
        }
    }

    private void hideHelp(string id, float delaySecs = 0f) {
        GameObject panel = Utils.FindInactiveGameObject(gameObject, id);
        TutorialFadeMono mono = panel.GetComponent<TutorialFadeMono>();
        // Stops any running tween on the panel, such as a delayed fade-in, before the fade-out
        // starts. FadeOutComplete then deactivates the panel.
        mono.Cancel();
        mono.FadeOut(0.3f, delaySecs);
        hasVisibleHelp = false;
    }

    public void onPlayerRolled(int playerID, int dice1, int dice2) {
        int turn = RollGenerator.tutorialDiceIndexes[playerID];
    }

    void Update() {
    }
}
