/*
 * Turns named server commands into changes on the game scene: each arrives as a name plus a
 * Message, and the matching switch branch casts the message to its own command type and updates
 * the MonopolyScene in `view` and the shared ModelLocator. handleCommand logs the command, then
 * drops it unless the view is set, players_info has been handled, start has been handled
 * (players_info and start pass the last of these checks), and in multiplayer the room id matches.
 * players_info and start have to come first: players_info builds `view.players` and the local
 * `_model.player`, and start gives each player a panel id (viewID), money, colour and pawn that
 * later branches read. Some branches also leave flags on the view or on players that other
 * branches use later: the last dice values, trap and bed flags, immunity, the end-turn state and
 * the strategy-card intro coroutine. handleAsyncCommand skips all of this and passes the command,
 * as a GamePacket, straight to the view, optionally after a delay.
 */
using UnityEngine;
using System;
using Oblalin.Model;
using Oblalin.server;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace Oblalin.Client
{
    /// <summary>
    /// One handler is shared through getInstance; it owns no game state itself, and every change is
    /// written into `view` or `_model`.
    /// </summary>
    public class CommandHandler
    {
        /// <summary>
        /// Filled on the first getInstance call and returned by every later call.
        /// </summary>
        private static CommandHandler instance;
        /// <summary>
        /// Read once, when the handler is constructed. It supplies the mode, room id, local player,
        /// self info, coin count and other shared values used across the branches.
        /// </summary>
        private ModelLocator _model = ModelLocator.getInstance();
        /// <summary>
        /// Has to be set from outside before commands arrive. handleCommand drops every command
        /// while it is null, but handleAsyncCommand has no such check and calls it directly.
        /// </summary>
        public MonopolyScene view;

        public CommandHandler()
        {

        }

        /// <summary>
        /// Creates the instance on the first call and runs init on it once; later calls return that
        /// same object. An instance made directly with `new` never has init run on it.
        /// </summary>
        public static CommandHandler getInstance()
        {
            if (instance == null)
            {
                instance = new CommandHandler();
                // Only called here, immediately after construction, so it runs once for the shared
                // instance. Its body is currently empty.
                instance.init();

            }

            return instance;
        }

        public void init()
        {

        }

        /// <summary>
        /// Wraps the command in a GamePacket of kind Commands.GAME with 0 as the last argument and
        /// passes it to view.onGameCommand, bypassing every guard in handleCommand. A positive
        /// message.timeout defers delivery through EasyTimer.SetTimeout by that amount, in whatever
        /// unit EasyTimer uses. A timeout of zero or less delivers immediately.
        /// </summary>
        public void handleAsyncCommand(string name, Message message)
        {
            if (message.timeout > 0)
            {
                // The lambda captures name and message, so the packet is only built when the timer
                // fires. Any change made to the message in the meantime is seen at delivery.
                EasyTimer.SetTimeout(() =>
                {
                    view.onGameCommand(new GamePacket(Commands.GAME, name, message, 0));
                }, message.timeout);
            }
            else
            {
                view.onGameCommand(new GamePacket(Commands.GAME, name, message, 0));
            }
        }

        /// <summary>
        /// Logs the command, checks four guards in a fixed order, then runs the switch branch for
        /// name. toRoomID is only compared in multiplayer. A name with no matching case falls out
        /// of the switch and does nothing.
        /// </summary>
        public void handleCommand(string name, Message message, int toRoomID)
        {
            // Names in this array are logged without their payload, so their log line ends in an
            // empty "data:". update_properties is the only entry.
            string[] notPrintingCmds = new string[] { "update_properties" };
            string messageData = string.Empty;
            try
            {
                // Serializing with the runtime type includes the fields of the concrete command
                // subclass. If serialization throws, only a warning is logged and messageData
                // stays empty; the command is still handled.
                messageData = Array.IndexOf(notPrintingCmds, name) > -1 ? string.Empty : WrapSerializer.Serialize(message.GetType(), message);
            }
            catch (Exception ex)
            {
                Utils.trace("[WARNING] not important serialize exception: " + ex.Message);
            }

            // The prefix only tags the log line, so multiplayer and local traffic can be told
            // apart.
            string logPrefix = (_model.mode == ModelLocator.MULTIPLAYER) ? "[MP]" : "[SOLO]";
            Utils.trace(logPrefix + " Receiving: " + name + " data: " + messageData);

            // With no scene there is nothing to update, so the command is logged and dropped. It
            // is not queued for later.
            if (view == null)
            {
                Utils.trace("[ERROR] stopping cmd from crashing game - NO VIEW");
                return;
            }

            // Until players_info has been handled, every other command is discarded. The
            // players_info branch only sets playersInfoReceived as its last step, so if anything
            // in that branch throws, the flag stays false and later commands keep being rejected.
            if (!view.playersInfoReceived && name != "players_info")
            {
                Utils.trace("[ERROR] stopping cmd from crashing game - NO PLAYERS INFO. Cmd:" + name);
                return;
            }

            // gameStarted is set only by the start branch. Example: a current_player_turn that
            // arrives after players_info but before start is logged here and lost.
            if (!view.gameStarted && name != "players_info" && name != "start")
            {
                Utils.trace("[ERROR] stopping cmd from crashing game - NO START CMD. Cmd:" + name);
                return;
            }

            // In multiplayer, a command addressed to any room other than _model.roomID is dropped.
            // In every other mode toRoomID is not compared at all.
            if (_model.mode == ModelLocator.MULTIPLAYER && toRoomID != _model.roomID)
            {
                Utils.trace("[WARNING] stopping cmd from diff. game from crashing game - NO PLAYERS INFO. Cmd:" + name + " for room:" + toRoomID + " thisRoomID:" + _model.roomID);
                return;
            }
            // Branches ending in return leave the method at once. Branches ending in break fall
            // out of the switch, and nothing follows it, so both endings behave the same.
            switch (name)
            {
                //--------------------
                // SYSTEM
                //--------------------
                case "players_info":
                {
                    // Every branch casts message to the command type it expects. A message of
                    // another type throws InvalidCastException, and nothing in this method catches
                    // it.
                    PlayersInfoCmd cmd = (PlayersInfoCmd)message;
                    PlayerInfo[] PlayersInfo = cmd.playersInfo;
                    Debug.Log("Players Info type: " + cmd.gameType);
                    // The player list is rebuilt from scratch on every players_info, so any money,
                    // viewID or flags stored on the previous PlayerVO objects are discarded.
                    view.players = new List<PlayerVO>();
                    AchievementsManager.getInstance().gameStarted(_model.mode, PlayersInfo.Length);
                    PlayerVO p;
                    
                    // Maps each pawn id to the first player seen holding it. It is used below so
                    // that no two players end up showing the same custom pawn.
                    Dictionary<string, PlayerVO> listKeys = new Dictionary<string, PlayerVO>();
                        
                    for (int i = 0; i < PlayersInfo.Length; i++)
                    {
                        p = new PlayerVO();
                        p.playerID = PlayersInfo[i].id;
                        // The prefix is empty when avatar is empty, null or contains "http", so an
                        // absolute address is used as it is. Otherwise Config.WEB_URL is put in
                        // front. Example: "img/a.png" becomes Config.WEB_URL + "img/a.png".
                        string avatarPrefix = ((PlayersInfo[i].avatar == string.Empty) || (PlayersInfo[i].avatar == null) || PlayersInfo[i].avatar.IndexOf("http") != -1) ? string.Empty : Config.WEB_URL;
                        // A null avatar passes the != check, but the prefix is empty for null, and
                        // concatenating an empty string with null yields an empty string. So null
                        // and empty avatars both end up as string.Empty.
                        p.avatar = (PlayersInfo[i].avatar != string.Empty) ? avatarPrefix + PlayersInfo[i].avatar : string.Empty;
                        p.clientType = PlayersInfo[i].client;
                        p.username = PlayersInfo[i].nickname;
                        p.gender = PlayersInfo[i].gender;
                        p.rank = PlayersInfo[i].rank;
                        // If the server sends no language, the client's own current language is
                        // used, upper-cased, so the flag lookup in start always has a code.
                        p.language = ((PlayersInfo[i].language != null) && (PlayersInfo[i].language != string.Empty)) ? PlayersInfo[i].language : Texts.inst.lang.ToUpper();
                        p.externalID = PlayersInfo[i].externalID;
                        p.vip = PlayersInfo[i].vip;
                        // If extras or a field inside it is missing, the pawn and dice ids become
                        // empty. An empty id means the default colour pawn and the default dice
                        // skin are used.
                        p.pawnID = ((PlayersInfo[i].extras == null) || (PlayersInfo[i].extras.pawn == null)) ? string.Empty : PlayersInfo[i].extras.pawn;
                        p.diceID = ((PlayersInfo[i].extras == null) || (PlayersInfo[i].extras.dice == null)) ? string.Empty : PlayersInfo[i].extras.dice;

                        // These three pawn ids are cleared, so their players get the default
                        // colour pawn and its sprite instead.
                        if(p.pawnID == "pirate" || p.pawnID == "pencil" || p.pawnID == "wheel")
                        {
                            p.pawnID = string.Empty;
                        }

                        // Only the entry whose id matches selfPlayerInfo.id replaces
                        // _model.player. If no entry matches, _model.player keeps its previous
                        // value, which may be null or a player from an earlier list.
                        _model.player = ((PlayersInfo[i].id != _model.selfPlayerInfo.id) ? _model.player : p);

                        // Check singles pawn. 2 people can have same pawn and this cause issue in stats/awards tab
                        if (p.pawnID != string.Empty && !listKeys.ContainsKey(p.pawnID))
                        {
                            // The first holder of a pawn id is recorded. The branches below handle
                            // a second player with the same id.
                            listKeys.Add(p.pawnID, p);
                        }
                        else if(p.pawnID != string.Empty)
                        {
                            // When the duplicate is the local player, the earlier holder loses the
                            // pawn and the local player keeps it. Otherwise the later, remote
                            // player loses it. Example: remote A then local B, both with the same
                            // pawn, leaves A with an empty pawn id. Remote A then remote C leaves
                            // C with an empty id.
                            if (PlayersInfo[i].id == _model.selfPlayerInfo.id && listKeys.ContainsKey(p.pawnID))
                            {
                                PlayerVO firstOwner = listKeys[p.pawnID];
                                // firstOwner is the same object already added to view.players, so
                                // clearing it here changes that list entry as well. listKeys still
                                // maps the pawn to it, so a third holder would also be cleared.
                                firstOwner.pawnID = string.Empty;
                            }
                            else if (PlayersInfo[i].id != _model.selfPlayerInfo.id && listKeys.ContainsKey(p.pawnID))
                            {
                                p.pawnID = string.Empty;
                            }
                        }

                        // view.players keeps the order the server sent. The start branch relies on
                        // that order when it hands out spare panel ids.
                        view.players.Add(p);
                    }

                    view.rightPanel.SetActive(true);

                    // _model.player is null when the local id was not in this list and nothing set
                    // it before.
                    if (_model.player != null)
                    {
                        _model.player.isOnline = true;
                    }


                    // Six player views, PlayerA to PlayerF, are expected. The unused ones are
                    // hidden from the end of the list. Example: 3 players hides D, E and F. A
                    // count of 1 or of 6 or more hides nothing.
                    int numPlayers = PlayersInfo.Length;
                    if (numPlayers == 2) {
                        view.playerViews["PlayerC"].SetActive(false);
                        view.playerViews["PlayerD"].SetActive(false);
                        view.playerViews ["PlayerE"].SetActive (false);
                        view.playerViews ["PlayerF"].SetActive (false);
                    }
                    else if (numPlayers == 3) {
                        view.playerViews ["PlayerD"].SetActive (false);
                        view.playerViews ["PlayerE"].SetActive (false);
                        view.playerViews ["PlayerF"].SetActive (false);
                    }
                    else if (numPlayers == 4) {
                        view.playerViews ["PlayerE"].SetActive (false);
                        view.playerViews ["PlayerF"].SetActive (false);
                    }
                    else if (numPlayers == 5) {
                        view.playerViews ["PlayerF"].SetActive (false);
                    }

                    int height = 0;
                    // Screens narrower than 2:1 get taller rows. Example: 1920×1080 gives a ratio
                    // of 1.78, so 4 players get 130. 2400×1080 gives 2.22, so 4 players get 115.
                    // Six players get 75 on either screen.
                    double ratio = (double)Screen.width / (double)Screen.height;
                    if (ratio < 2)
                    {
                        height = (numPlayers == 6) ? 75 : (numPlayers == 5) ? 105 : 130;
                    }
                    else
                    {
                        height = (numPlayers == 6) ? 75 : (numPlayers == 5) ? 90 : 115;
                    }

                    // Every entry, hidden ones included, gets the same preferred height, so the
                    // enumeration order of the dictionary does not matter. Each view needs a
                    // LayoutElement on it.
                    for (int i = 0; i < view.playerViews.Count; i++)
                    {
                        KeyValuePair<string, GameObject> kvp = view.playerViews.ElementAt(i);
                        RectTransform rt = kvp.Value.GetComponent<RectTransform>();
                        rt.GetComponent<LayoutElement>().preferredHeight = height;

                        if (numPlayers == 6)
                        {
                            // The six-player sprite is only applied here. With fewer players the
                            // panel keeps whatever sprite it already has.
                            kvp.Value.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/player/panel_6players");
                        }
                    }
                    // Set last, so the guard in handleCommand only lets other commands through
                    // once the whole setup above has finished.
                    view.playersInfoReceived = true;
                } return;

                case "start":
                {
                    StartCmd cmd = (StartCmd)message;
                    // Set before any of the setup below, so later commands pass the start guard
                    // even if something in this branch throws.
                    view.gameStarted = true;
                    view.timeToThink = cmd.timeToThink;
                    view.isFastGame = cmd.isFastGame;
                    view.isSpeedDice = cmd.speedDice;
                    view.jailRent = cmd.jailRent;
                    view.preboughtLands = cmd.preboughtLands;
                    view.auctionMode = cmd.auctionMode;
                    view.strategyCards = cmd.strategyCards;
                    view.capitalWin = cmd.capitalWin;
                    view.rentalWin = cmd.rentalWin;
                    Utils.trace("isFastGame: " + cmd.isFastGame + " isSpeedDice: " + cmd.speedDice + " jailRent: " + cmd.jailRent + " preboughtLands: " + cmd.preboughtLands + " auctionMode: " + cmd.auctionMode + " strategyCards: " + cmd.strategyCards + " capitalWin: " + cmd.capitalWin + " rentalWin: " + cmd.rentalWin);

                    view.setInfoMenu();
                    // Only a value above zero replaces SPEED_MOVE_AFTER_X; otherwise the model
                    // keeps its current setting. The string is parsed twice with the same helper.
                    if (Utils.parseInt(cmd.speedMoveAfter) > 0)
                    {
                        _model.SPEED_MOVE_AFTER_X = Utils.parseInt(cmd.speedMoveAfter);
                    }

                    // The view keeps a reference to the command's array, and the Array.Reverse
                    // below reverses that same array in place.
                    view.places = cmd.places;
                    PlayerColorCmd[] colors = cmd.playerColors;
                    
                    // Every listed player gets the start money and a colour id. If a player cannot
                    // be found, a popup is shown and break stops the loop, so the remaining
                    // entries get no money or colour.
                    foreach (PlayerColorCmd color in colors)
                    {
						PlayerVO player = view.getPlayerByID(color.playerID);
                        if (player == null)
                        {
                            Utils.trace("CAN NOT FIND PLAYER" + color.playerID);
                            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("CAN NOT FIND PLAYER" + color.playerID);
                            break;
                        }
                            
                        player.money = cmd.startMoney;
                        player.colorID = color.colorID;
                    }

                    // After the reversal, position i in places gets viewIDs[i]. Example: places
                    // [7,3,5] becomes [5,3,7], so player 5 gets PlayerA, player 3 gets PlayerB and
                    // player 7 gets PlayerC.
                    Array.Reverse(view.places);
                    Dictionary<int, string> placeViewIDs = new Dictionary<int, string>();
                    string[] viewIDs = new string[] { "PlayerA", "PlayerB", "PlayerC", "PlayerD", "PlayerE", "PlayerF" };
                    // i is declared outside the loop so that afterwards it equals places.Length.
                    // The next loop keeps counting from there when it hands out spare panel ids.
                    int i;
                    for (i = 0; i < view.places.Length; i++)
                    {
                        placeViewIDs.Add(view.places[i], viewIDs[i]);
                    }

                    // Players not listed in places get the next free panel ids, in view.players
                    // order. Example: places [5,3] and players [3,5,9] give player 9 PlayerC.
                    // Place ids must be unique, since Add throws on a repeat, and the total must
                    // not exceed the six names.
                    for (int j = 0; j < view.players.Count; j++)
                    {
                        if (!placeViewIDs.ContainsKey(view.players[j].playerID))
                        {
                            placeViewIDs.Add(view.players[j].playerID, viewIDs[i++]);
                        }
                    }

                    // Writes viewID onto each player, then fills that panel's name, flag, platform
                    // icon, avatar, money, rental visibility and pawn sprite. The chat branch
                    // later uses viewID to find a player's balloon.
                    for (i = 0; i < view.players.Count; i++)
                    {
                        PlayerVO p = view.getPlayerByID(view.players[i].playerID);
                        p.viewID = placeViewIDs[view.players[i].playerID];

                        GameObject go = view.playerViews[p.viewID];

                        Text nameTxt = go.transform.Find("UsernameText").GetComponent<Text>();
                        nameTxt.text = p.username;
                        // In multiplayer each panel shows the flag for that player's own language.
                        // In other modes every panel shows the client's language.
                        string flag = (_model.mode == ModelLocator.MULTIPLAYER) ? p.language.ToUpper() : Texts.inst.lang.ToUpper();
                        go.transform.Find("FlagImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/flags/" + flag);
                        // The platform icon is only considered on steam and android builds, and
                        // only in multiplayer. A client type outside the known list is logged and
                        // its icon is left as it was.
                        if (Config.OS == "steam" || Config.OS == "android")
                        {
                            GameObject platformImg = Utils.FindInactiveGameObject(go, "PlatformImage");
                            if (platformImg != null && _model.mode == ModelLocator.MULTIPLAYER)
                            {
                                string[] knownPlatforms = new string[] { "android", "apple", "switch", "ps4", "xbox", "steam", "windows", "desktop" };
                                if (Array.IndexOf(knownPlatforms, p.clientType) != -1)
                                {
                                    platformImg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/platforms/" + p.clientType);
                                    platformImg.SetActive(true);
                                }
                                else
                                {
                                    Utils.trace("[ERROR] Unable to load platform icon: " + p.clientType);
                                }
                            }
                        }
                        Image avatarImg = go.transform.Find("MaskImage/AvatarImage").GetComponent<Image>();
                        // An avatar address is downloaded asynchronously. avatarImg is declared
                        // inside the loop, so each callback fills its own player's image. Without
                        // an address, only bot players (negative ids) get the robot sprite; others
                        // keep the panel's existing image.
                        if (p.avatar != string.Empty)
                        {
                            WWWClient www = new WWWClient(view, p.avatar);
                            www.OnDone = (WWW download) =>
                            {
                                // The sprite covers the whole downloaded texture, with its pivot
                                // at the centre.
                                avatarImg.sprite = Sprite.Create(download.texture, new Rect(0, 0, download.texture.width, download.texture.height), new Vector2(0.5f, 0.5f));
                            };
                            www.Request();
                            www.Timeout = 8.0f;
                        }
                        else if (p.playerID < 0)
                        {
                            avatarImg.sprite = Resources.Load<Sprite>("Images/player/robot");
                        }

                        Text moneyTxt = go.transform.Find("MoneyText").GetComponent<Text>();
                        moneyTxt.text = p.money.ToString();

                        // hide show rental based on rules
                        GameObject rentalTxt = Utils.FindInactiveGameObject(go, "RentalsText");
                        GameObject rentalImg = Utils.FindInactiveGameObject(go, "RentalImage");
                        // The rentals counter and icon are visible only when a rental-win target
                        // above zero is set for this game.
                        rentalTxt.SetActive(view.rentalWin > 0);
                        rentalImg.SetActive(view.rentalWin > 0);

                        // A custom pawn loads its own image. Otherwise the image is "default_"
                        // plus the colour id.
                        Sprite pawnSprite = (p.pawnID != string.Empty) ? Resources.Load<Sprite>("Images/pawns/" + p.pawnID) : Resources.Load<Sprite>("Images/pawns/default_" + p.colorID);
                        go.transform.Find("PawnImage").GetComponent<Image>().sprite = pawnSprite;
                    }

                    // Turns on one board pawn per player. Custom pawns are placed on cell 0 at the
                    // colour offset, plus an extra offset when one is registered for that pawn id.
                    // Colour pawns are only activated and not moved here.
                    for (i = 0; i < view.players.Count; i++)
                    {
                        PlayerVO p = view.getPlayerByID(view.players[i].playerID);
                        if (p != null && p.pawnID.Length > 0 && p.pawnID != "pirate" && p.pawnID != "pencil" && p.pawnID != "wheel")
                        {
                            GameObject pawnGO = view.playerPawns[p.pawnID];
                            pawnGO.SetActive(true);
                            Vector3 position = view.cells[0].transform.position + view.pawnOffsets[p.colorID];
                            if (view.pawnOffsets.ContainsKey(p.pawnID))
                            {
                                position += view.pawnOffsets[p.pawnID];
                            }
                            pawnGO.transform.position = position;
                        }
                        else if (p != null)
                        {
                            view.playerPawns[p.colorID].SetActive(true);
                        }
                    }

                    // When the server sends pawn positions, each player's index and pawn are moved
                    // to the given cell, using the colour offset only. Unknown players are logged
                    // and skipped.
                    if (cmd.pawns != null)
                    {
                        PawnCmd[] pawns = cmd.pawns;
                        foreach (PawnCmd pawn in pawns)
                        {
                            PlayerVO p = view.getPlayerByID(pawn.playerID);
                            int placeID = pawn.pawnIndex;
                            if (p == null)
                            {
                                Utils.trace("[ERROR] game start cmd: pawn plr is null " + pawn.playerID);
                                continue;
                            }
                            p.placeIndex = placeID;
                            GameObject pawnGO = view.playerPawns[((p.pawnID.Length > 0) ? p.pawnID : p.colorID)];
                            pawnGO.transform.position = view.cells[placeID].transform.position + view.pawnOffsets[p.colorID];
                        }
                    }
                    // Music starts only if the view is activated. The saved mute preference is
                    // applied whether or not music started.
                    if (view.activated)
                    {
                        SoundUtils.instance.playMusic(SoundUtils.MUSIC);
                    }

                        if (PlayerPrefs.GetInt("disabledMusic") == 1)
                        {
                            SoundUtils.instance.muteMusic(true);
                        }

                        // The roll button sprite depends on speed dice; speed-dice setup only runs
                        // when that rule is on.
                        view.rollButtonImage.GetComponent<Image>().sprite = (!view.isSpeedDice) ? Resources.Load<Sprite>("Images/rollBtn") : Resources.Load<Sprite>("Images/rollBtnSD");
                        if (view.isSpeedDice)
                    {
                        view.setupSpeedDice();
                    }
                        
                    if (view.strategyCards)
                    {
                        // The coroutine is kept on the view. strategy_play_options only sets the
                        // card holder's visibility itself while this field is null.
                        view.showStrategyCardsCoroutine = view.ShowStrategyCardsAfterIntro(1f);
                        view.StartCoroutine(view.showStrategyCardsCoroutine);
                    }
                } return;

                //--------------------
                // CURRENT PLAYER
                //--------------------
                case "current_player_turn":
                {
                    CurrentPlayerCmd currentPlayerTurnData = (CurrentPlayerCmd)message;
                    // The id is stored before the zero check below, so an id of 0 is kept as the
                    // current player too.
                    view.currentPlayerID = currentPlayerTurnData.currentPlayerID;

                    // Any open hit, olympics or lighting selection from the previous turn is
                    // cancelled, and the lands are re-enabled.
                    view.hitOnLands = new string[] { };
                    if (view.hitEnabled || view.olympicsSelectionEnabled || view.lightingSelectionEnabled)
                    {
                        view.hitEnabled = false;
                        view.olympicsSelectionEnabled = false;
                        view.lightingSelectionEnabled = false;
                        view.enableLands();
                    }

                    // A current player id of 0 triggers a server-log report and stops. The
                    // selection reset above has already run, but the dice and buttons below are
                    // left as they were.
                    if (currentPlayerTurnData.currentPlayerID == 0)
                    {
                        Utils.trace("CURRENT PLAYER IS 0 !!!");
                        view.StartCoroutine(view.GetServerLogAndReport("CURRENT PLAYER IS 0 !!!"));
                        return;
                    }

                    PlayerVO p = view.getPlayerByID(currentPlayerTurnData.currentPlayerID);
                    // The roll button is shown only when the server allows a roll and the turn
                    // belongs to the local player. _model.player must not be null here.
                    bool showRollButton = (currentPlayerTurnData.enableRoll && currentPlayerTurnData.currentPlayerID == _model.player.playerID);

                    view.hideDices();
                    view.rollButtonImage.SetActive(showRollButton);
                    // The end button and canFinish are reset every turn; finish_round_please turns
                    // them back on.
                    view.setEndButton(false, false);
                    view.canFinish = false;

                    // An unknown player id stops the branch here, after the roll and end buttons
                    // have already been reset.
                    if (p == null)
                    {
                        Utils.trace("curr plr is null: " + currentPlayerTurnData.currentPlayerID);
                        return;
                    }

                    _model.bidCurrentTimeString = string.Empty;
                    view.setTurn(p);
                    // The trapped and inbed flags come from activate_trap_bed and are used up at
                    // the start of that player's next turn. Trapped wins: a player with both flags
                    // only has the trap cleared.
                    if (p.trapped)
                    {
                        p.trapped = false;
                        view.openRemoveTrap(); 
                    }
                    else if (p.inbed)
                    {
                        p.inbed = false;
                        view.clearTrapBed(false);
                    }


                    if (view.strategyCardsHolder != null)
                    {
                        view.strategyCardsHolder.SetActive(false);
                    }
                    // Any strategy land selection that is still open is closed by re-enabling the
                    // lands and clearing pawn highlights.
                    if (view.strategyCards && view.strategyLandSelectionEnabled)
                    {
                        view.enableLands();
                        view.clearPawnHighlights();
                    }

                    // A stored index of 30 is rewritten to 10 before the jail check below.
                    if (p.placeIndex == 30)
                    {
                        p.placeIndex = 10;
                    }
                    bool isJail = false;
                    // The jail panel only opens for the local player whose turn it is, and only
                    // when the server says they are in jail. Otherwise every panel is closed.
                    if (showRollButton && currentPlayerTurnData.inJail)
                    {
                        isJail = true;
                        p.hasJailCard = currentPlayerTurnData.hasJailCard;
                        view.showJailPanel(p);
                        p.placeIndex = 10;
                    }
                    else
                    {
                        view.removePanels();
                    }
                    if (showRollButton)
                    {
                        SoundUtils.instance.playSound(SoundUtils.MY_TURN);
                        // The fast-game timer does not start for a jail turn or while the local
                        // player is seated out.
                        if (!isJail && !_model.seatedOut)
                        {
                            view.initFastGameTimer();
                        }
                        if (_model.player.hasImmunity)
                        {
                            view.immunityButton.SetActive(true);
                            view.immunityButton.GetComponent<Button>().interactable = true;
                        }
                    }

                    if (view.tutorialMode)
                    {
                        view.tutorial.onCurrentPlayerTurn(p, isJail);
                    }

                    // Immunity only lasts until the next current_player_turn. Here the flag is
                    // cleared and each shielded pawn is cut back to its first material, which
                    // drops the shield that the immunity branch added.
                    foreach (PlayerVO player in view.players)
                    {
                        if (player.immunityActive)
                        {
                            player.immunityActive = false;
                            bool noPawn = (player.pawnID == string.Empty || player.pawnID == null);
                            if (noPawn)
                            {
                                GameObject pawnGO = view.playerPawns[player.colorID];
                                Material defaultMat = pawnGO.GetComponent<Renderer>().materials[0];
                                pawnGO.GetComponent<Renderer>().materials = new Material[] { defaultMat };
                            }
                            else
                            {
                                GameObject pawnGO = view.playerPawns[player.pawnID];
                                Material defaultMat = pawnGO.GetComponentInChildren<Renderer>().materials[0];
                                pawnGO.GetComponentInChildren<Renderer>().materials = new Material[] { defaultMat };
                            }
                        }
                    }

                } return;

                case "player_rolled":
                {
                    PlayerRolledCmd playerRolledData = (PlayerRolledCmd)message;
                    
                    // The immunity button stays visible but cannot be pressed once the dice are
                    // rolled.
                    view.rollButtonImage.SetActive(false);
                    if (view.immunityButton != null && view.immunityButton.activeSelf)
                    {
                        view.immunityButton.GetComponent<Button>().interactable = false;
                    }

                    // These values are kept on the view for choose_dice_please and for the doubles
                    // check in sell_response and mortage_response.
                    view.lastDice1Value = playerRolledData.dice1Value;
                    view.lastDice2Value = playerRolledData.dice2Value;
                    view.lastDice3Value = playerRolledData.dice3Value;

                    PlayerVO p = view.getPlayerByID(playerRolledData.playerID);
                    // The dice skin comes from the roller's dice id; an unknown roller gets the
                    // default skin.
                    view.playDices(playerRolledData.dice1Value, playerRolledData.dice2Value, p == null ? string.Empty : p.diceID, playerRolledData.dice3Value);
                    SoundUtils.instance.playSound(SoundUtils.ROLLING_DICES);

                    if (playerRolledData.moveAlso && (p != null))
                    {
                        // The coroutine receives the old index as an argument; placeIndex is then
                        // updated straight away, so code that reads it during the animation
                        // already sees the destination.
                        view.StartCoroutine(view.PawnMovement(p, p.placeIndex, playerRolledData.moveTo, false, false, 3f));
                        p.placeIndex = playerRolledData.moveTo;
                    }
                    else if (p == null)
                    {
                        Utils.trace("[ERROR] player_rolled player is null plrID:" + playerRolledData.playerID);
                    }

                    // The jail cell animation plays only when the server reports that nobody is in
                    // jail.
                    if (!playerRolledData.hasSomebodyInJail)
                    {
                        view.playJailCellUp();
                    }

                    if (view.strategyCardsHolder != null)
                    {
                        view.strategyCardsHolder.SetActive(false);
                    }

                    if (view.tutorialMode)
                    {
                        view.tutorial.onPlayerRolled(playerRolledData.playerID, playerRolledData.dice1Value, playerRolledData.dice2Value);
                    }
                }
                return;

                // ----------------------
                // PLAY OPTIONS
                // ----------------------

                case "play_options":
                {
                    PlayOptionsCmd playOptionsData = (PlayOptionsCmd)message;

                    // All the permissions and land lists are copied before updateButtons, so the
                    // buttons are redrawn from one complete set.
                    view.canSell = playOptionsData.canSell;
                    view.canBuild = playOptionsData.canBuild;
                    view.canMortage = playOptionsData.canMortage;
                    view.canUnmortage = playOptionsData.canUnmortage;
                    view.canTravel = playOptionsData.canTravel;
                    view.buildOnLands = playOptionsData.buildOnLands;
                    view.sellOnLands = playOptionsData.sellOnLands;
                    view.mortageAvailableLands = playOptionsData.mortageAvailableLands;
                    view.unmortageAvailableLands = playOptionsData.unmortageAvailableLands;
                    view.travelAvailableLands = playOptionsData.travelAvailableLands;
                    view.updateButtons();
                } return;
                    
                // Strategy cards
                case "strategy_play_options":
                {
                        StrategyPlayOptions strategyPlayOptions = (StrategyPlayOptions)message;
                        if (_model.player == null)
                        {
                            Utils.trace("[ERROR] Player is null");
                            return;
                        }

                        // The card list is replaced each time. If cards is null, the list stays
                        // empty and the branch returns before setMyStrategyCards, so the cards on
                        // screen are not redrawn.
                        _model.player.strategyCards = new List<StrategyCard>();
                    if (strategyPlayOptions.cards == null)
                    {
                        return;
                    }

                    foreach (StrategyCardCmd scData in strategyPlayOptions.cards)
                    {
                        _model.player.strategyCards.Add(new StrategyCard(scData.id, scData.canUse, scData.options, scData.selType));
                    }

                    view.setMyStrategyCards();
                    // While the intro coroutine field is set, the holder's visibility is left
                    // alone here. When it is null, the holder is shown only if at least one card
                    // exists.
                    if (view.showStrategyCardsCoroutine == null)
                    {
                        view.strategyCardsHolder.SetActive(_model.player.strategyCards.Count > 0);
                    }
                } return;

                case "strategy_card_played":
                {
                        StrategyCardPlayedCmd strategyCardPlayedData = (StrategyCardPlayedCmd)message;
                        // An unknown player is logged, and no panel is shown.
                        PlayerVO p = view.getPlayerByID(strategyCardPlayedData.playerID);
                        if (p == null)
                        {
                            Utils.trace("[ERROR]Strategy player not found: " + strategyCardPlayedData.playerID);
                            return;
                        }

                        view.showStrategyCardPlayedPanel(p, strategyCardPlayedData.cardID);
                } return;

                // --------------------
                // ANSWERS
                // --------------------

                case "roll_dices_response":
                // These response names are accepted but cause no action here.
                break;

                case "complete_round_response":
                break;

                case "buy_land_response":   // { land: id }
                    // Error code 5 is shown to the user as a not-enough-money popup. The monopoly
                    // achievement check runs whatever the error code.
                    if (message.errorCode == 5)
                    {
                        ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Unable to buy - not enough money");
                    }
                    AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);

                    if (view.tutorialMode)
                    {
                        view.tutorial.onLandBoughtResponse();
                    }
                break;

                // --------------------
                // GOOD NEWS
                // --------------------

                case "buy_auction_please": // { land: id }
                {
                        BuyAuctionCmd buyData = (BuyAuctionCmd)message;
                        // Opens the for-sale panel for that land.
                        int landID = buyData.landID;
                        
                        view.showForSalePanel(landID);
                } return;

                case "pay_rent": // { winnerID: id , loserID: id, rent: int }
                {
                        PayRentCmd payRentData = (PayRentCmd)message;
                        PlayerVO winner = view.getPlayerByID(payRentData.winnerID);

                        PlayerVO loser = view.getPlayerByID(payRentData.loserID);

                        CardVO land = null;
                        // Looks up the land's card in propertyCards to see whether it is
                        // mortgaged.
                        foreach (var c in view.propertyCards)
                            if (c.getLandID() == payRentData.landID)
                            {
                                land = c;
                                break;
                            }

                        // The rent panel is skipped only for a known card that is mortgaged. A
                        // land id with no card still shows the panel.
                        if ((land == null) || (!land.isMortaged))
                            view.showRentPanel(payRentData.rent, loser, winner);
                        
                        // The rent achievement only counts rent received by the local player.
                        if ((winner != null) && (winner.playerID == _model.selfPlayerInfo.id)) // me
                        {
                            AchievementsManager.getInstance().rentReceived(payRentData.rent);
                        }
                       

                        // Rent paid on an olympics or lighting land removes that marker.
                        if (payRentData.isOlympic)
                        {
                            view.clearOlympics();
                        }
                        if (payRentData.isLighting)
                        {
                            view.clearLighting();
                        }
                } return;

                case "update_money": // { players: [ { playerID: id, money: int }, ... ], freeParkingMoney: int }
                {
                        UpdateMoneyCmd updateMoneyData = (UpdateMoneyCmd)message;
                        PlayerMoneyCmd[] playersArr = updateMoneyData.players;
                    // For each player the money change is animated first, a missed bankruptcy is
                    // applied next, and the stored value is written last. Example: 1500 stored and
                    // 1300 received animates -200, then stores 1300.
                    foreach (PlayerMoneyCmd playerData in playersArr)
                        {
                            PlayerVO p = view.getPlayerByID(playerData.playerID);
                            // Unknown players are skipped so the rest of the list is still
                            // updated.
                            if (p == null)
                            {
                                Utils.trace("[ERROR] NO PLAYER TO UPDATE MONEY!!!");
                                continue;
                            }

                            if ((p.money != playerData.money) && ((playerData.money - p.money) != 0)) // detect if same and dont animate
                            {
                                view.animateMoney(p, (int)(playerData.money - p.money));
                            }

                            if ((!p.bancrpted) && playerData.bancrpted)
                            {
                                // Calls bankruptPlayer when the server marks a player bankrupt
                                // whom the client has not yet marked that way.
                                view.bankruptPlayer(p); // fake bancrupt cmd incase it wasnt sent
                            }

                            view.setPlayerMoney(p, (int)playerData.money, playerData.rents);
                            // Must come after animateMoney, which computes the difference from the
                            // old p.money.
                            p.setMoney((int)playerData.money);
                    }

                    view.setParkingMoney(updateMoneyData.freeParkingMoney);
                } return;

                case "player_owned_land" :       // (land_id: int, player_id: int, price: int)
                {
                        PlayerOwnedLandCmd ownData = (PlayerOwnedLandCmd)message;
                        // The buyer is not null-checked, so this branch needs the player id to be
                        // known.
                        PlayerVO p = view.getPlayerByID(ownData.playerID);
                        view.showLandBoughtPanel(p, ownData.landID, ownData.price);
                        CardVO card = view.getPropertyCardByID("land" + ownData.landID);
                        view.ownLand(p.pawnID, p.colorID, card);
                        SoundUtils.instance.playSound(SoundUtils.CASH_IN);
                        // A finished purchase clears the auction state: the current bidder, the
                        // highest bidder and the bid history.
                        view.currentBidderID           = 0;
                        view.currentBidderUsername     = string.Empty;
                        view.highestBidderID           = 0;
                        view.bidHistory                = new List<BidItem>();
                        AchievementsManager.getInstance().checkStations(view.propertyCards);

                        if(ownData.playerID == _model.selfPlayerInfo.id)
                        {
                            // The cheap-auction achievement is only checked for purchases made by
                            // the local player.
                            AchievementsManager.getInstance().checkCheapAuctionLand(card, ownData.price);
                        }

                        AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);
                } return;

                case "update_properties":
                {
                        UpdatePropertiesCmd updatePropertiesData = (UpdatePropertiesCmd)message;
                        PlayerPropertiesCmd[] playerProperties = updatePropertiesData.players;
                        PropertyCmd[] bankProperties = updatePropertiesData.bankProperties;

                        // propertyCards is rebuilt on every update, so any flags stored on the old
                        // cards, such as tradeSelected, are lost.
                        view.propertyCards = new List<CardVO>();
                        foreach (PlayerPropertiesCmd playerProps in playerProperties)
                        {
                            PlayerVO owner = view.getPlayerByID(playerProps.playerID);
                            // A missing owner's properties are skipped entirely, so those lands
                            // are absent from propertyCards until the next update.
                            if (owner == null)
                            {
                                Utils.trace("[ERROR] update_properties missing player " + playerProps.playerID);
                                continue;
                            }

                            foreach (PropertyCmd property in playerProps.properties)
                            {
                                view.propertyCards.Add(property.toCardVO());
                            }
                        }

                        foreach (PropertyCmd property in bankProperties)
                        {
                            view.propertyCards.Add(property.toCardVO());
                        }

                        // Cards with owner id 0 are drawn as bank land. Every other card is drawn
                        // in its owner's pawn and colour, with houses for land cards. The mortgage
                        // state is set for every card.
                        foreach (CardVO card in view.propertyCards)
                        {
                            if (card.ownerID == 0)
                            {
                                view.ownBankLand(card);
                            }
                            else
                            {
                                // The owner is looked up again from the card's own ownerID and is
                                // not null-checked.
                                PlayerVO owner = view.getPlayerByID(card.ownerID);
                                view.ownLand(owner.pawnID, owner.colorID, card);
                                LandVO land = card as LandVO;
                                if (land != null)
                                {
                                    if (land.numHouses > 0 || land.hasHotel)
                                    {
                                        Utils.trace("[INFO] setHouses " + card.getLandID() + " | " + land.numHouses + " | " + land.hasHotel);
                                    }
                                    view.setHouses(card.getLandID(), land.numHouses, land.hasHotel);
                                }
                            }
                            view.setMortage(card.getLandID(), card.isMortaged);
                        }
                } return;

                case "player_chest_card": // { playerID: id, cardID: id }
                {
                        PlayerChestCardCmd chestData = (PlayerChestCardCmd)message;
                        SoundUtils.instance.playSound(SoundUtils.FLIP_CARD, 0.498f);
                        Dictionary<string, string> replacements = new Dictionary<string, string>();
                        // Text keys get the board-name prefix unless the name type is empty or
                        // "world". Example: name type "x" looks up "x_red2".
                        string prefix = (_model.nameType != string.Empty && _model.nameType != "world") ? _model.nameType + "_" : string.Empty;
                        replacements.Add("red2", Texts.inst.get(prefix + "red2"));
                        // Two placeholders read a different key: pink3 is filled from
                        // prefix+"yellow3", and green3 from prefix+"blue1".
                        replacements.Add("pink3", Texts.inst.get(prefix + "yellow3"));
                        replacements.Add("green3", Texts.inst.get(prefix + "blue1"));
                        replacements.Add("train1", Texts.inst.get(prefix + "train1"));
                        string text = Texts.inst.get(chestData.cardID, replacements);
                        view.playChestCard(text);
                } return;

                case "player_chance_card": // { playerID: id, cardID: id }
                {
                        PlayerChanceCardCmd chanceData = (PlayerChanceCardCmd)message;
                        SoundUtils.instance.playSound(SoundUtils.FLIP_CARD, 0.68f);
                        Dictionary<string, string> replacements = new Dictionary<string, string>();
                        string prefix = (_model.nameType != string.Empty && _model.nameType != "world") ? _model.nameType + "_" : string.Empty;
                        replacements.Add("red2", Texts.inst.get(prefix + "red2"));
                        replacements.Add("pink3", Texts.inst.get(prefix + "yellow3"));
                        replacements.Add("green3", Texts.inst.get(prefix + "blue1"));
                        replacements.Add("train1", Texts.inst.get(prefix + "train1"));

                        // The shield effect is scheduled only when the immunity card goes to the
                        // local player and it is that player's turn.
                        if (chanceData.cardID == "chance_immunity" && _model.player != null && view.currentPlayerID == _model.player.playerID)
                        {
                            view.StartCoroutine(view.ShowShieldAfter(2f));
                        }

                        string text = Texts.inst.get(chanceData.cardID, replacements);
                        view.playLuckCard(text);
                } return;

                case "player_passed_start":
                break;

                // --------------------
                // COMMAND
                // --------------------

                case "finish_round_please":
                {
                        
                        FinishTurnCmd finishTurnData = (FinishTurnCmd)message;
                        // finishSuccess holds whether ending the turn is allowed right now.
                        // sell_response, mortage_response and trade_over recheck it while it is
                        // false.
                        view.canFinish = true;
                        view.finishSuccess = finishTurnData.canEnd;
                        view.setEndButton(true, finishTurnData.canEnd);
                } return;

                case "goto_land":    // { playerID: int, landID: int }
                {
                        GoToLandCmd goToLandData = (GoToLandCmd)message;
                        PlayerVO p = view.getPlayerByID(goToLandData.playerID);
                        if (p == null)
                        {
                            Utils.trace("[ERROR] goto_land player " + goToLandData.playerID + " not exist");
                            return;
                        }

                        // ignoreGo is true only when moving to land 10 from an index above 10.
                        // Example: from 25 it is true; from 5 it is false.
                        bool ignoreGo = (goToLandData.landID == 10 && p.placeIndex > 10);
                        
                        view.StartCoroutine(view.PawnMovement(p, p.placeIndex, goToLandData.landID, ignoreGo, goToLandData.isJail));
                        
                        // The previous land is read before placeIndex is updated below. The subway
                        // sound plays only when both the old land and the new land are stations.
                        CardVO prevLand = view.getPropertyCardByID("land" + p.placeIndex);
                        CardVO newLand = view.getPropertyCardByID("land" + goToLandData.landID);
                        if (newLand != null && newLand.type == "station" && prevLand != null && prevLand.type == "station")
                        {
                            SoundUtils.instance.playSound(SoundUtils.SUBWAY);
                        }
                        p.placeIndex = goToLandData.landID;
                } return;

                case "goto_prison":     // { playerID: int, landID: int }
                {
                        GoToLandCmd goToLandData = (GoToLandCmd)message;
                        PlayerVO p = view.getPlayerByID(goToLandData.playerID);
                        if (p == null)
                        {
                            Utils.trace("[ERROR] goto_jail player " + goToLandData.playerID + " not exist");
                            return;
                        }

                        // Same movement as goto_land, but true is always passed as the last
                        // argument, and no subway check is made.
                        bool ignoreGo = (goToLandData.landID == 10 && p.placeIndex > 10);
                        view.StartCoroutine(view.PawnMovement(p, p.placeIndex, goToLandData.landID, ignoreGo, true));
                        p.placeIndex = goToLandData.landID;
                } return;

                case "go_back":      // { playerID: int, landID: int }
                {
                        GoBackCmd goBack = (GoBackCmd)message;
                        PlayerVO p = view.getPlayerByID(goBack.playerID);
                        if (p == null)
                        {
                            Utils.trace("[ERROR] goto_land player " + goBack.playerID + " not exist");
                            return;
                        }

                        // The reverse move passes true as the fourth argument, which goto_land
                        // fills with ignoreGo.
                        view.StartCoroutine(view.PawnMovement(p, p.placeIndex, goBack.landID, true));
                        p.placeIndex = goBack.landID;
                } return;

                case "player_bid":     // { currentBidderID: int, landID: int , playerID: int, bid: int ,isFirstBid: boolean }
                {
                        PlayerBidCmd playerBidData = (PlayerBidCmd)message;
                        PlayerVO player = view.getPlayerByID(playerBidData.playerID);
                        // Only the entry added below keeps isLast set to true.
                        for (int i = 0; i < view.bidHistory.Count; i++)
                        {
                            view.bidHistory[i].isLast = false;
                        }
                        view.currentBidderID = playerBidData.currentBidderID;
                        // The next bidder must be a known player, or this lookup throws.
                        view.currentBidderUsername = view.getPlayerByID(playerBidData.currentBidderID).username; 

                        // A bid of 0 is recorded in the history but does not change the highest
                        // bid.
                        if (playerBidData.bid > 0)
                        {
                            view.highestBid = playerBidData.bid;
                            view.highestBidderID = playerBidData.playerID;
                        }

                        view.bidHistory.Add(new BidItem(player.username, playerBidData.bid, true, DateTime.Now));
                        // Sorted newest first by local receive time.
                        view.bidHistory.Sort((x, y) => DateTime.Compare(y.bidTime, x.bidTime));

                        view.showBidPanel(playerBidData.landID);
                        
                        // Show pass port panel
                        if (_model.mode == ModelLocator.PASS_TO_PLAYER)
                        {
                            // In pass-to-player mode, the hand-over panel names the next bidder.
                            view.showPassToPlayerPanel(view.getPlayerByID(playerBidData.currentBidderID));
                        }
                } return;

                case "bid_land_response":
                break;

                case "give_land_response":
                break;

                case "offer":
                {
                        OfferCmd tradeData = (OfferCmd)message;
                        PlayerVO fromPlayer = view.getPlayerByID(tradeData.fromPlayer);
                        PlayerVO toPlayer = view.getPlayerByID(tradeData.toPlayer);

                        // Each side's tradeMoney is set from the offer: the receiver gets pay, and
                        // the offerer gets receive. Both players must be known.
                        toPlayer.tradeMoney = tradeData.pay;
                        fromPlayer.tradeMoney = tradeData.receive;

                        // Every card is first unmarked, then marked if its land id is in either
                        // give or get, so only lands from this offer are highlighted.
                        foreach (CardVO c in view.propertyCards)
                        {
                            c.tradeSelected = false;
                            foreach (int id in tradeData.give)
                            {
                                if (c.getLandID() == id)
                                {
                                    c.tradeSelected = true;
                                    break;
                                }
                            }
                            foreach (int id in tradeData.get)
                            {
                                if (c.getLandID() == id)
                                {
                                    c.tradeSelected = true;
                                    break;
                                }
                            }
                        }

                        view.showTradePanel(fromPlayer, toPlayer, true, false);

                        // Show pass port panel
                        if (_model.mode == ModelLocator.PASS_TO_PLAYER)
                        {
                            // In pass-to-player mode, the hand-over panel names the local player.
                            view.showPassToPlayerPanel(_model.player);
                        }
                } return;

                case "trade_over":
                {
                        TradeOverCmd tradeOverData = (TradeOverCmd)message;
                        PlayerVO offererPlayer = view.getPlayerByID(tradeOverData.offererID);
                        PlayerVO offeredPlayer = view.getPlayerByID(tradeOverData.offeredID);
                        
                        // If either party is unknown, the branch logs and stops.
                        if ((offererPlayer == null) || (offeredPlayer == null))
                        {
                            Utils.trace("No offerer or orrered. " + tradeOverData.offererID + " | " + tradeOverData.offeredID);
                            return;
                        }

                        offererPlayer.tradeMoney = tradeOverData.offererPay;
                        offeredPlayer.tradeMoney = tradeOverData.offeredPay;

                        // The result panel gets copies of the traded cards, each still owned by its giver so
                        // that it stands on the giver's side. The board's own cards already have their new
                        // owners: the server sends update_properties before trade_over.
                        List<CardVO> changedCards = new List<CardVO>();
                        // Land ids with no card are logged and left out of the panel.
                        foreach (int landID in tradeOverData.offererGive)
                        {
                            CardVO c = view.getPropertyCardByID("land" + landID, true);
                            if (c == null) {
                                Utils.trace("No card #0 " + landID);
                                continue;
                            }
                            c.tradeSelected = true;
                            c.ownerID = tradeOverData.offererID;
                            changedCards.Add(c);
                        }

                        foreach (int landID in tradeOverData.offeredGive)
                        {
                            CardVO c = view.getPropertyCardByID("land" + landID, true);
                            if (c == null) {
                                Utils.trace("No card #1 " + landID);
                                continue;
                            }
                            c.tradeSelected = true;
                            c.ownerID = tradeOverData.offeredID;
                            changedCards.Add(c);
                        }

                        SoundUtils.instance.playSound(SoundUtils.CASH_IN);
                        
                        // The end button is only re-evaluated for the local player whose turn it
                        // is, who holds positive money, and who was offered a finish that is not
                        // yet allowed.
                        if ((_model.player != null)&& (_model.player.money > 0) && view.canFinish && !view.finishSuccess && view.currentPlayerID == _model.player.playerID)
                        {
                            view.finishSuccess = _model.player.money >= 0;
                            view.setEndButton(true, view.finishSuccess);
                        }
                        view.showTradePanel(offererPlayer, offeredPlayer, true, true, changedCards);
                        // Station and monopoly achievements are checked against the board's cards,
                        // which already have their new owners.
                        AchievementsManager.getInstance().checkStations(view.propertyCards);
                        AchievementsManager.getInstance().checkColorMonopoly(view.propertyCards);
                } return;

                case "offer_response":     // { playerID: id, accept: bool }
                {
                        OfferResponseCmd offerData = (OfferResponseCmd)message;
                        PlayerVO p = view.getPlayerByID(offerData.playerID);
                        // An accepted offer closes the panels. A declined one shows who declined
                        // and re-enables the trade panel's controls.
                        if (offerData.accept)
                        {
                            view.removePanels();
                        }
                        else
                        {
                            if (p == null)
                            {
                                Utils.trace("[ERROR]offer response plr not found: " + offerData.playerID);
                                return;
                            }
                            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(p.username + ' ' + Texts.inst.get("denied your offer"));
                            if (view.tradePanel != null)
                            {
                                view.tradePanel.GetComponent<TradePanel>().enableControls();
                            }
                        }
                } return;

                case "offer_response_others":     // { offererID: id, offeredID: id }
                {
                        OfferOthersCmd offerOthersData = (OfferOthersCmd)message;
                        // The panels are closed for players outside the trade, or when there is no
                        // local player. The two traders keep their panels.
                        if ((_model.player == null) || ((_model.player.playerID != offerOthersData.offererID) && (_model.player.playerID != offerOthersData.offeredID)))
                        {
                            view.removePanels();
                        }
                } return;

                case "offer_trade_response":
                {
                    // Any non-zero error code closes the panels.
                    if (message.errorCode != 0)
                    {
                        view.removePanels();
                    }
                } return;

                case "build_response":
                {
                        // Error code 5 replaces any open popup with a not-enough-money popup.
                        if (message.errorCode == 5)
                        {
                            ElnovexSingleton<Elnovex.PopupManager>.instance.HidePopup();
                            ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Not enough money"));
                        }

                        // The tutorial only advances on a successful build.
                        if ((message.errorCode == 0) && view.tutorialMode)
                        {
                            if (view.tutorial != null)
                            {
                                view.tutorial.houseBuilt();
                            }
                        }
                } break;

                case "sell_response":
                {
                    // This runs only when the local player holds positive money and a finish is
                    // pending but not yet allowed. Without doubles, ending becomes possible. With
                    // doubles the player rolls again. Example: dice 3 and 3 bring back the roll
                    // button and reset canFinish.
                    if ((_model.player.money > 0) && view.canFinish && !view.finishSuccess)
                    {
                        if (view.lastDice1Value != view.lastDice2Value)
                        {
                            view.finishSuccess = _model.player.money >= 0;
                            view.setEndButton(view.canFinish, view.finishSuccess);
                        }
                        else
                        {
                            view.hideDices();
                            view.rollButtonImage.SetActive(true);
                            view.canFinish = false;
                            view.setEndButton(false, false);
                        }
                    }
                } return;

                case "mortage_response":
                {
                        MortageResponseCmd mortageResponse = (MortageResponseCmd)message;
                        // The for-sale and auction panels are refreshed before the end-turn check,
                        // which follows the same rules as sell_response.
                        view.updateForSaleAndAuctionPanels();

                        if ((_model.player.money > 0) && view.canFinish && !view.finishSuccess)
                        {
                            if (view.lastDice1Value != view.lastDice2Value)
                            {
                                view.finishSuccess = _model.player.money >= 0;
                                view.setEndButton(view.canFinish, view.finishSuccess);
                            }
                            else
                            {
                                view.hideDices();
                                view.rollButtonImage.SetActive(true);
                                view.canFinish = false;
                                view.setEndButton(false, false);
                            }
                        }

                        // The mortgage or unmortgage sound plays only on success.
                        if (message.errorCode == 0)
                        {
                            bool mortaging = mortageResponse.mortaging;
                            if (mortaging)
                            {
                                SoundUtils.instance.playSound(SoundUtils.MORTGAGE);
                            }
                            else
                            {
                                SoundUtils.instance.playSound(SoundUtils.UNMORTGAGE);
                            }
                        }
                } return;

                //--------------------
                // COMMAND ANSWERS
                //--------------------

                case "player_built":
                {
                        PlayerBuiltCmd playerBuiltData = (PlayerBuiltCmd)message;
                        PlayerVO p = view.getPlayerByID(playerBuiltData.playerID);
                        string username = ((p == null)) ? string.Empty : p.username;
                        SoundUtils.instance.playSound(SoundUtils.BUILD);
                        // These chat lines are wrapped in "***". The chat branch discards any
                        // incoming message that contains "***", so players cannot send lines that
                        // look like them.
                        view.chatMessages.Add("***" + username + ' ' + Texts.inst.get("just build house") + "***");
                } return;

                case "player_sold":
                {
                        PlayerSoldCmd playerSoldData = (PlayerSoldCmd)message;
                        PlayerVO p = view.getPlayerByID(playerSoldData.playerID);
                        string username = ((p == null)) ? string.Empty : p.username;
                        SoundUtils.instance.playSound(SoundUtils.SELL);
                        view.chatMessages.Add("***" + username + ' ' + Texts.inst.get("just sold house") + "***");
                } return;

                case "player_mortaged":
                {
                        PlayerMortagedCmd playerMortagedData = (PlayerMortagedCmd)message;
                        PlayerVO p = view.getPlayerByID(playerMortagedData.playerID);
                        bool mortaging = playerMortagedData.mortaging;
                        if (p == null)
                        {
                            Utils.trace("[ERROR] mortgage player not found: " + playerMortagedData.playerID);
                            return;
                        }
                        // The mortgage panel is not opened while the auction panel is showing; the
                        // sound still plays.
                        if (!view.auctionPanel.activeSelf)
                        {
                            view.showMortagePanel(p, playerMortagedData.landID, mortaging);
                        }

                        if (mortaging)
                        {
                            SoundUtils.instance.playSound(SoundUtils.MORTGAGE);
                        }
                        else
                        {
                            SoundUtils.instance.playSound(SoundUtils.UNMORTGAGE);
                        }
                } return;

                case "player_bankrupcy":
                {
                        PlayerBankrupcyCmd playerBankruptData = (PlayerBankrupcyCmd)message;
                        // The bankrupt player is passed on without a null check.
                        PlayerVO p = view.getPlayerByID(playerBankruptData.playerID);
                    
                        view.bankruptPlayer(p);
                } return;

                case "chat room msg":
                {
                        ChatRoomCmd chatRoomData = (ChatRoomCmd)message;
                    int sender = chatRoomData.sender;

                    string msg = chatRoomData.message;
                    // Any message containing "***" is dropped before it is stored, as described at
                    // the player_built branch.
                    if (msg.IndexOf("***") > -1)
                    {
                        return;
                    }
                    PlayerVO p = view.getPlayerByID(sender);
                    string username = ((p == null)) ? string.Empty : p.username;
                    // Example of a stored line: "name (timestamp): text". An unknown sender gets
                    // an empty name.
                    string m = username + " (" + Utils.getTimeStampString() + "): " + msg;
                    view.chatMessages.Add(m);
                    try
                    {
                        // An open and enabled chat panel gets the line appended to it and is
                        // scrolled. Otherwise the message fades in on the sender's balloon, if
                        // chat is enabled. An unknown sender fails at p.viewID inside the try, and
                        // that is only logged.
                        if (view.chatPanel.activeSelf && view.chatEnabled)
                        {
                            Text chatText = view.chatPanel.transform.Find("YellowPanel/AreaInputField/Text").GetComponent<Text>();
                            chatText.text = chatText.text + m + "\n";
                            view.updateChatScroll();
                        }
                        else
                        {
                            GameObject go = view.playerViews[p.viewID];
                            if ((go != null) && view.chatEnabled)
                            {
                                GameObject balloon = Utils.FindInactiveGameObject(go, "ChatBaloon").gameObject;
                                ChatBaloonMono balloonMono = balloon.GetComponent<ChatBaloonMono>();
                                balloonMono.FadeIn(msg);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Utils.trace("ChatException: " + e.Message + "|" + e.StackTrace);
                    }
                } return;

                case "choose_dice_please":
                {
                    GameObject diceGO = view.chooseDicePanel.transform.Find("Panel/Dice2").gameObject;
                    diceGO.SetActive(true);
                    // The second die is shown only when the two values differ. The sum images put
                    // die 2 on the left and die 1 on the right.
                    diceGO.SetActive(view.lastDice2Value != view.lastDice1Value);
                    view.chooseDicePanel.transform.Find("Panel/Dice1/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice1Value);
                    view.chooseDicePanel.transform.Find("Panel/Dice2/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice2Value);
                    view.chooseDicePanel.transform.Find("Panel/DiceSum/Left").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice2Value);
                    view.chooseDicePanel.transform.Find("Panel/DiceSum/Right").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/dices/dice" + view.lastDice1Value);
                    view.chooseDicePanel.SetActive(true);
                    // The 11.5 timer bar only runs in multiplayer and bluetooth modes.
                    if (_model.mode == ModelLocator.MULTIPLAYER || _model.mode == ModelLocator.BLUETOOTH)
                    {
                        GameObject go = view.chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;
                        GreenBarMono scr = go.GetComponent<GreenBarMono>();
                        scr.start(11.5f);
                    }
                } return;

                case "choose_dice_response":
                {
                    // The panel is hidden only when its timer bar component is found.
                    if (view.chooseDicePanel != null && view.chooseDicePanel.activeSelf)
                    {
                        GameObject go = view.chooseDicePanel.transform.Find("Panel/GreenBarImage").gameObject;
                        if (go != null && go.GetComponent<GreenBarMono>() != null)
                        {
                            GreenBarMono scr = go.GetComponent<GreenBarMono>();
                            scr.clear();
                            view.chooseDicePanel.SetActive(false);
                        }
                    }
                } return;

                // items

                case "wheel_please":
                {
                        view.showWheel();
                } return;

                case "shoot_please":
                {
                        view.showShoot();
                } return;

                case "wheel_response":
                {
                        Utils.trace("[INFO] wheel resp: " + message.errorCode);
                } return;

                case "player_wheeled":
                {
                        PlayerWheeled playerWheeled = (PlayerWheeled)message;
                        int index = playerWheeled.index;
                        int pawnPercentage = playerWheeled.percentage;
                        Utils.trace("[INFO] player wheeled: " + index);
                        // Passes the wheel result index and the pawn percentage on to the view.
                        view.playerWheeled(index, pawnPercentage);
                } return;

                case "player_shooted":
                {
                        PlayerShooted playerShooted = (PlayerShooted)message;
                        // Passes whether the player survived and the bullet count on to the view.
                        view.playerShooted(playerShooted.isAlive, playerShooted.numBullets);
                } return;

                case "tornado_please":
                {
                        TornadoPlease tornadoPleaseData = (TornadoPlease)message;
                        // Opens tornado target selection on the lands the server lists.
                        view.selectTornadoHit(tornadoPleaseData.lands);
                } return;

                case "hit_response":
                {
                } return;

                case "tornado":
                {
                    Tornado tornadoData = (Tornado)message;
                    SoundUtils.instance.playSound(SoundUtils.TORNADO);
                    // Plays the tornado on the one land the server names.
                    view.playTornado(tornadoData.landID);
                } return;

                case "immunity":
                {
                        ImmunityCmd immunityData = (ImmunityCmd)message;
                    int playerID = immunityData.playerID;
                    PlayerVO p = view.getPlayerByID(playerID);
                    // Needs a shield material on the view; without one, nothing changes for that
                    // player.
                    if ((p != null)&& (view.shieldMaterial != null))
                    {
                        bool noPawn = (p.pawnID == string.Empty || p.pawnID == null);
                        if (noPawn)
                        {
                            GameObject pawnGO = view.playerPawns[p.colorID];
                            Material defaultMat = pawnGO.GetComponent<Renderer>().materials[0];
                            // The shield is added as a second material. current_player_turn later
                            // cuts the array back to the first material.
                            pawnGO.GetComponent<Renderer>().materials = new Material[] { defaultMat, view.shieldMaterial };
                        }
                        else
                        {
                            GameObject pawnGO = view.playerPawns[p.pawnID];
                            Material defaultMat = pawnGO.GetComponentInChildren<Renderer>().materials[0];
                            pawnGO.GetComponentInChildren<Renderer>().materials = new Material[] { defaultMat, view.shieldMaterial };
                        }
                        // This flag tells current_player_turn which pawns to strip at the start of
                        // the next turn.
                        p.immunityActive = true;
                        SoundUtils.instance.playSound(SoundUtils.IMMUNITY);
                    }
                } return;

            case "immune_response":
            break;

            case "olympics_select":
            {
                        OlympicSelectCmd olympicSelectData = (OlympicSelectCmd)message;
                    // Opens olympics land selection on the lands the server lists.
                    view.selectOlympics(olympicSelectData.lands);
                } return;

            case "olympics_response":
            break;

            case "olympics":
            {
                        OlympicsCmd olympicsData = (OlympicsCmd)message;
                        // Clearing before setting leaves at most one olympics land marked;
                        // lighting below works the same way.
                        view.clearOlympics();
                        view.setOlympics(olympicsData.landID);
                } return;

            case "lighting_select":
            {
                        LightingSelectCmd lightingSelectCmd = (LightingSelectCmd)message;
                        // Opens lighting land selection on the lands the server lists.
                        view.selectLighting(lightingSelectCmd.lands);
                } return;

            case "lighting_response":
            break;

            case "lighting":
            {
                        LightingCmd lightingCmd = (LightingCmd)message;
                        view.clearLighting();
                        view.setLighting(lightingCmd.landID);
                } return;

            case "trap_bed_select":
            {
                        TrapBedSelectCmd trapBedSelectCmd = (TrapBedSelectCmd)message;
                        // Selection covers traps and beds alike; isTrap tells the two apart.
                        view.selectTrapBed(trapBedSelectCmd.lands, trapBedSelectCmd.isTrap);
                } return;

            case "trap_bed_response":
            break;

                case "trap_bed":
                {
                        TrapBedCmd trapBedCmd = (TrapBedCmd)message;
                        // Only markers of the same kind, trap or bed, are cleared before the new
                        // one is placed.
                        view.clearTrapBed(trapBedCmd.isTrap);
                        view.setTrapBed(trapBedCmd.landID, trapBedCmd.isTrap);
                } return;

                case "activate_trap_bed":
                {
                        Utils.trace("RECEIVING CLEAR");
                        ActivateTrapBedCmd activateTrapBedCmd = (ActivateTrapBedCmd)message;
                        // The marker is closed, and the player is flagged trapped or in bed.
                        // current_player_turn acts on that flag at the start of the player's next
                        // turn.
                        view.closeTrapBed(activateTrapBedCmd.isTrap);
                        PlayerVO p = view.getPlayerByID(activateTrapBedCmd.playerID);
                        if (p != null)
                        {
                            if (activateTrapBedCmd.isTrap)
                                p.trapped = true;
                            else
                                p.inbed = true;
                        }
                } return;
                case "game_over":
                {
                    Utils.trace("HANDLE GameOver!");
                        GameOverCmd gameOverData = (GameOverCmd)message;

                        int[] orders = gameOverData.gameOverOrder;

                        int[] moneys = gameOverData.moneys;

                        int[] worths = gameOverData.worths;

                        int[] doubles = gameOverData.doublesrolled;

                        int[] jailVisits = gameOverData.jailvisits;

                        int[] rentsPaid = gameOverData.rentspaid;

                        int[] rentsReceived = gameOverData.rentsreceived;

                        int playTimeSecs = gameOverData.playTimeSecs;

                        // The current player is reset to 0, and panels and dice are cleared,
                        // before the result panel opens.
                        view.currentPlayerID = 0;

                        view.removePanels();
                        view.hideDices();

                        // Each array is reversed in place. Example: orders [4,7,2] becomes
                        // [2,7,4], so player 2 is passed to the achievement at index 0.
                        Array.Reverse(orders);
                        Array.Reverse(moneys);
                        Array.Reverse(worths);
                        Array.Reverse(doubles);
                        Array.Reverse(jailVisits);
                        Array.Reverse(rentsPaid);
                        Array.Reverse(rentsReceived);

                        Utils.trace("GameOver Showing panel!");
                        view.showGameOverPanel(orders, moneys, worths, doubles, jailVisits, rentsPaid, rentsReceived, playTimeSecs, gameOverData.isCapitalWin, gameOverData.isRentalWin);
                        SoundUtils.instance.playSound(SoundUtils.GAME_OVER);
                        view.gameOver = true;

                        // The achievement is only reported when there are at least two entries in
                        // the order and the first player is known.
                        if (orders != null && orders.Length > 1)
                        {
                            PlayerVO plr = view.getPlayerByID(orders[0]);
                            if (plr != null)
                            {
                                Utils.trace("GameOver Showing Achievement!");
                                AchievementsManager.getInstance().gameOver(orders[0] == _model.selfPlayerInfo.id, plr.money);
                            }
                        }
                } return;

            case "restore_player":
                {
                        RestorePlayerCmd restorePlayer = (RestorePlayerCmd)message;
                        int currentTime = (int)restorePlayer.time;
                        // Relies on currentPlayerID from an earlier current_player_turn; without
                        // one, the branch logs and stops.
                        PlayerVO p = view.getPlayerByID(view.currentPlayerID);
                        if (p == null)
                        {
                            Utils.trace("[ERROR] Restore can't set turn - current player cmd was not received");
                            return;
                        }

                        // The server's time value is cast to int and passed to setTurn with the
                        // player.
                        view.setTurn(p, currentTime);

                        if (restorePlayer.hasImmunity)
                        {
                            if ((_model.player != null))
                            {
                                _model.player.hasImmunity = true;
                            }

                            view.immunityButton.SetActive(true);
                            // The button can only be pressed while the roll button is visible and
                            // it is the local player's turn.
                            view.immunityButton.GetComponent<Button>().interactable = view.rollButtonImage.activeSelf && _model.player != null && view.currentPlayerID == _model.player.playerID;
                        }
                } return;
            case "user_left":
                {
                        UserLeftCmd userLeft = (UserLeftCmd)message;
                        int userLeftPlrID = userLeft.playerID;

                        string reason = userLeft.reason;

                        // A status line is shown only before game over, and never for the local
                        // player. The reason "socket end" reads as disconnected, and any other
                        // reason reads as left. _model.player must be set when the leaver is
                        // known.
                        if (!view.gameOver)
                        {
                            PlayerVO leaver = view.getPlayerByID(userLeftPlrID);
                            if ((leaver != null) && (!view.gameOver) && (leaver.playerID != _model.player.playerID))
                            {
                                string tmpReason = (reason == "socket end") ? "was disconnected" : "left";
                                string txt = leaver.username + ' ' + Texts.inst.get(tmpReason);
                                view.SetStatus(txt);
                            }
                        }
                        
                        PlayerVO p = view.getPlayerByID(userLeftPlrID);
                        string username = ((p == null)) ? "X" : p.username;
                        // The chat note is always added, with "X" in place of the name for an
                        // unknown player.
                        view.chatMessages.Add("System: (" + Utils.getTimeStampString() + "): " + username + ' ' + Texts.inst.get("left"));
                    } return;

            case "user_joined":
                {
                        UserJoinedCmd userJoined = (UserJoinedCmd)message;
                        int userJoinedPlrID = userJoined.playerID;
                        PlayerVO p = view.getPlayerByID(userJoinedPlrID);

                        // The status line is shown only before game over and for a known player.
                        // The chat note is always added.
                        if (!view.gameOver)
                        {
                            if (p != null)
                            {
                                string txt = p.username + ' ' + Texts.inst.get("entered");
                                view.SetStatus(txt);
                            }
                        }
                        view.chatMessages.Add("System: (" + Utils.getTimeStampString() + "): " + ((p == null) ? "X" : p.username) + ' ' + Texts.inst.get("entered"));
                    } return;

            case "joke_sound":
                {
                    JokeCmd jokeCmd = (JokeCmd)message;
                    SoundUtils.instance.playSound(jokeCmd.soundID);

                    // Coins are only taken off for jokes the local player sent, and only when
                    // in-app purchases are enabled. An open extras panel refreshes its coin count.
                    if (jokeCmd.sender == _model.selfPlayerInfo.id && Config.ENABLE_IAP)
                    {
                        _model.numCoins -= jokeCmd.cost;

                        if (view.extrasPanel.activeSelf)
                        {
                            var extrasScr = view.extrasPanel.transform.Find("YellowPanel").GetComponent<ExtrasPanelMono>();
                            extrasScr.updateCoins();
                        }
                    }

                    // This break sits inside the case block and leaves the switch, which ends the
                    // method.
                    break;
                }
            }
        }
    }
}
