/*
 * Runs a whole board game locally. The constructor parses BOARD into properties, shuffles the two
 * card decks and seats the humans before the robots; startGame, or restoreGame with a saved
 * GameState, sends the opening messages and starts a turn. A turn goes from beginTurn through
 * handleRoll to resolveLanding, which settles rent, cards, taxes and special cells and then asks
 * for a decision or ends in proceedNext and sendFinishTurnCmd. handleComplete hands the turn to
 * the next id in places, or takes out a bankrupt player. Every message goes through post, which
 * records pawn moves, passes the message to deliver for humans, and lets robotSees schedule a
 * robot's answer through SinglePlayerController.handleCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Oblalin.Client;
using Oblalin.server;
using UnityEngine;

namespace Oblalin.Server
{
    /// <summary>
    /// The local game server of solo, pass-to-play and Bluetooth-host games: the board, the rules,
    /// the robots and the turn flow. SinglePlayerController.handleCommand answers the players'
    /// commands on top of it; every message leaves through deliver().
    /// </summary>
    public class SinglePlayerServer
    {
        /// <summary>
        /// The first human seat and, in Bluetooth, this device's own player. Other humans get
        /// PLAYER_ID plus their seat index, and robots get -1, -2 and so on.
        /// </summary>
        public const int PLAYER_ID = 1;
        /// <summary>
        /// Levels by robot order. A robot without an entry gets level 2, and restoreGame rebuilds
        /// this array from the saved robots.
        /// </summary>
        public static int[] robotLevels = new int[] { 0 };
        public static string soloPlayerName = "Player";
        /// <summary>
        /// Used only in pass-to-play, to name the first seats.
        /// </summary>
        public static string[] playerNames = new string[0];
        public static readonly int[] ROULETTE_WIN_AMOUNTS = { 100, 200, 400, 700, 1000 };

        public const int ERRCODE_NOT_YOUR_TURN = 1;
        public const int ERRCODE_ALREADY_ROLLED = 2;
        public const int ERRCODE_FINISH_NOT_ALLOWED = 3;
        public const int ERRCODE_FINISH_SUCCESS_NOT_ALLOWED = 4;
        public const int ERRCODE_NOT_ENOUGH_MONEY = 5;
        public const int ERRCODE_LAND_OWNED = 6;
        public const int ERRCODE_INVALID_BID = 7;
        public const int ERRCODE_BUILD_IMPOSSIBLE = 8;
        public const int ERRCODE_SELL_IMPOSSIBLE = 9;
        public const int ERRCODE_MORTAGE_IMPOSSIBLE = 10;
        public const int ERRCODE_HIT_IMPOSSIBLE = 11;
        public const int ERRCODE_HIT_MISSING = 12;
        public const int ERRCODE_MISSING_IMMUNITY = 13;
        public const int ERRCODE_ROLLED = 14;
        public const int ERRCODE_OLYMPICS_IMPOSSIBLE = 15;
        public const int ERRCODE_OLYMPICS_MISSING = 16;
        public const int ERRCODE_STRATEGY_CARD_NO_SELECTION = 17;
        public const int ERRCODE_STRATEGY_CARD_MISSING = 18;
        public const int ERRCODE_STRATEGY_CARD_WRONG_OPTION = 19;
        public const int ERRCODE_STRATEGY_CARD_CANNOT_USE = 20;

        /// <summary>
        /// These delays are in milliseconds and travel as message timeouts. A bus choice falls back
        /// to the sum after DICE_DELAY + CHOOSE_DICE_TIME = 15000 ms.
        /// </summary>
        const int DICE_DELAY = 3000;
        const int CARD_DELAY = 2500;
        const int ROBOT_DELAY = 1200;
        const int CHOOSE_DICE_TIME = 12000;
        /// <summary>
        /// A move of more than 7 squares animates at 150 ms a square instead of 220; the value is
        /// also sent to clients in "start".
        /// </summary>
        const int SPEED_MOVE_AFTER = 7;
        const int START_SALARY = 200;
        static readonly string[] COLORS = { "blue", "pink", "green", "yellow", "grey", "orange" };
        /// <summary>
        /// The cash a robot keeps back, indexed by its level clamped to 0-2. A level-2 robot keeps
        /// only 100, so it spends more freely than a level-0 one, which keeps 350.
        /// </summary>
        static readonly int[] ROBOT_RESERVE = { 350, 200, 100 };
        /// <summary>
        /// Robots react only to these commands; robotSees ignores the rest.
        /// </summary>
        protected static readonly string[] ROBOT_CMDS = { "current_player_turn", "buy_auction_please", "player_bid", "offer", "finish_round_please", "choose_dice_please", "wheel_please", "shoot_please" };

        // One cell a line: kind, then for a land its name, colour, mortgage, house cost and rents 0-5.
        static readonly string[] BOARD = {
            "start", "land red1 red 30 50 2 10 30 90 160 250", "chest", "land red2 red 30 50 4 20 60 180 320 450",
            "tax1", "station train1", "land brown1 brown 40 50 4 20 60 180 320 450", "land brown2 brown 40 50 4 20 60 180 320 450",
            "chance", "land brown3 brown 50 50 6 30 90 270 400 550", "prison",
            "land pink1 pink 50 100 6 30 90 270 400 550", "company lamp", "land pink2 pink 50 100 6 30 90 270 400 550",
            "land pink3 pink 60 100 8 40 100 300 450 600", "station train2", "land orange1 orange 70 100 10 50 150 450 625 750",
            "chest", "land orange2 orange 70 100 10 50 150 450 625 750", "land orange3 orange 80 100 12 60 180 500 700 900",
            "parking", "land yellow1 yellow 90 150 14 70 200 550 750 950", "chance", "land yellow2 yellow 90 150 14 70 200 550 750 950",
            "land yellow3 yellow 100 150 16 80 220 600 800 1000", "station train3", "land blue1 blue 110 150 18 90 250 700 875 1050",
            "land blue2 blue 110 150 18 90 250 700 875 1050", "company water", "land blue3 blue 120 150 20 100 300 750 925 1100",
            "gotojail", "land green1 green 130 200 22 110 330 800 975 1150", "land green2 green 130 200 22 110 330 800 975 1150",
            "wheel", "land green3 green 140 200 24 120 360 850 1025 1200", "station train4", "roulette",
            "land darkblue1 darkblue 160 200 35 175 500 1100 1300 1500", "tax2", "land darkblue2 darkblue 200 200 50 200 600 1400 1700 2000"
        };
        /// <summary>
        /// Keyed by cell kind: the tax1 cell at index 4 costs 200 and tax2 at index 38 costs 100.
        /// </summary>
        static readonly Dictionary<string, int> TAXES = new Dictionary<string, int>() { { "tax1", 200 }, { "tax2", 100 } };

        // Card id (a Texts key) -> effect and value.
        static readonly Dictionary<string, string> CARDS = new Dictionary<string, string>() {
            { "chance_start", "move 0" }, { "chance_red2", "move 3" }, { "chance_pink3", "move 24" }, { "chance_green3", "move 26" },
            { "chance_train1", "move 5" }, { "chance_back3", "back 3" }, { "chance_jail", "jail 0" }, { "chance_jail_card", "card 0" },
            { "chance_immunity", "immunity 0" }, { "chance_dividend", "money 50" }, { "chance_speeding", "money -15" },
            { "chance_chairman", "each -50" }, { "chance_tornado", "tornado 0" }, { "chance_olympics", "olympics 0" },
            { "chance_lighting", "lighting 0" }, { "chance_trap", "trap 0" }, { "chance_bed", "bed 0" },
            { "chest_start", "move 0" }, { "chest_bank_error", "money 200" }, { "chest_doctor", "money -50" }, { "chest_stock", "money 50" },
            { "chest_jail_card", "card 0" }, { "chest_jail", "jail 0" }, { "chest_holiday", "money 100" }, { "chest_tax_refund", "money 20" },
            { "chest_birthday", "each 10" }, { "chest_insurance", "money 100" }, { "chest_hospital", "money -100" },
            { "chest_school", "money -50" }, { "chest_inherit", "money 100" }
        };
        /// <summary>
        /// At the start of a strategy-card game, each player is dealt 3 of these at random.
        /// </summary>
        static readonly string[] STRATEGY_CARDS = {
            "blue_avoidbankruptcy", "blue_wheeloffortune", "brown_goback3", "brown_goforward3", "brown_gotolocofanotherplayer",
            "brown_swap_place_with_other_player", "green_house_upgrade_minus50", "green_house_upgrade_plus50", "grey_auction",
            "purple_100_per_house", "purple_steal", "red_put_plr_in_jail", "red_put_plr_start", "red_put_plr_in_parking",
            "red_put_plr_toyou", "yellow_immunity", "yellow_lightning", "yellow_olympics", "yellow_trap"
        };

        /// <summary>
        /// The player this device currently shows; passToPlayer moves it in pass-to-play.
        /// </summary>
        public ServerPlayer self;
        public bool tutorialMode;
        /// <summary>
        /// Called with the player id whenever pass-to-play hands the device to another human.
        /// </summary>
        public Action<int> passClientHandler;

        protected CommandHandler handler;
        protected List<ServerPlayer> players = new List<ServerPlayer>();
        protected ServerProperty[] properties;
        /// <summary>
        /// The turn order of the ids still playing. A bankrupt player is removed from it, and the
        /// game ends when fewer than two remain.
        /// </summary>
        protected List<int> places = new List<int>();
        /// <summary>
        /// Bankrupt ids in the order they went out; they head the game-over ranking.
        /// </summary>
        protected List<int> gameOverOrder = new List<int>();
        protected int currentPlayerID;
        protected int currentBidderID;
        protected int highestBidderID;
        protected int biddingForLandID;
        /// <summary>
        /// The bid per property id. Every property starts at 0 and is reset to 0 when it returns to
        /// the bank.
        /// </summary>
        protected Dictionary<string, int> bids = new Dictionary<string, int>();
        protected List<int> bidOrder = new List<int>();
        protected CurrentPlayerOffer currentPlayerOffer;
        protected RobotFinishTurn robotFinishTurnPending;
        protected bool isPassToPlayer, isBluetooth, receiveRentInJail, profitFreeParking, preboughtLands, fastMode, speedDice, auctionMode, strategyCards;
        protected int startMoney, numRobots, capitalWin, rentalWin, freeParkingMoney;
        /// <summary>
        /// Reset to 1 at each turn start; robotBuild multiplies house costs by it.
        /// </summary>
        protected float housePriceMultiplier = 1f;
        /// <summary>
        /// chosenDiceIndex 0 means a fresh roll. After a bus choice, 1 or 2 moves by that single
        /// die and 3 by the sum, on a second pass through handleRoll.
        /// </summary>
        protected int dice1Value, dice2Value, dice3Value, chosenDiceIndex;
        protected IDisposable chooseDiceTimeout, wheelTimeout, gotoPlaceTimer;
        /// <summary>
        /// Board indexes of the one-shot effects. 0 means none, because cell 0 is the start and
        /// never a property; each is cleared when it triggers.
        /// </summary>
        protected int olympicsLandID, lightingLandID, trapLandID, bedLandID;
        protected string[] chanceCards, communityCards;
        protected string mapName, startTime;
        protected bool stopped, gameIsOver;
        Dictionary<int, BTDevice> btDevices;
        /// <summary>
        /// The cell each pawn was last shown moving to. movePlayerOnBoard counts its steps from
        /// here, and post keeps it current for every goto_land, goto_prison and go_back.
        /// </summary>
        readonly Dictionary<int, int> pawnPlaces = new Dictionary<int, int>();

        public SinglePlayerServer(bool isPassToPlayer, bool isBluetooth, CommandHandler handler, int numPlayers, int numRobots, int startMoney,
            bool rentInJail, bool parkingPays, bool preboughtLands, bool fastMode, bool speedDice, bool auctionMode, bool strategyCards,
            int capitalWin, int rentalWin)
        {
            this.isPassToPlayer = isPassToPlayer;
            this.isBluetooth = isBluetooth;
            this.handler = handler;
            this.numRobots = numRobots;
            this.startMoney = startMoney;
            this.receiveRentInJail = rentInJail;
            this.profitFreeParking = parkingPays;
            this.preboughtLands = preboughtLands;
            this.fastMode = fastMode;
            this.speedDice = speedDice;
            this.auctionMode = auctionMode;
            this.strategyCards = strategyCards;
            this.capitalWin = capitalWin;
            this.rentalWin = rentalWin;
            mapName = ModelLocator.getInstance().gameType;

            List<ServerProperty> props = new List<ServerProperty>();
            // "start" and the other single-word cells are skipped, so only lands, stations and
            // companies become properties. "station train1" at index 5 becomes land5, named
            // train1, with mortgage 100.
            for (int i = 0; i < BOARD.Length; i++)
            {
                string[] c = BOARD[i].Split(' ');
                if (c.Length < 2)
                    continue;
                ServerProperty p = new ServerProperty();
                p.id = "land" + i;
                p.type = c[0];
                p.name = c[1];
                p.isLamp = c[1] == "lamp";
                // Stations get a mortgage of 100 and companies 75; lands overwrite it with their
                // own value below.
                p.mortage = c[0] == "station" ? 100 : 75;
                if (c[0] == "land")
                {
                    p.colorID = c[2];
                    p.mortage = int.Parse(c[3]);
                    // A hotel costs the same as a house.
                    p.houseCost = p.hotelCost = int.Parse(c[4]);
                    // The six numbers after the first five fields are the rents for levels 0-5:
                    // red1 gives 2, 10, 30, 90, 160 and 250.
                    p.rents = c.Skip(5).Select(int.Parse).ToArray();
                }
                props.Add(p);
                bids[p.id] = 0;
            }
            properties = props.ToArray();
            // The decks are split by key prefix and shuffled; resolveLanding always draws the
            // first entry.
            chanceCards = CARDS.Keys.Where(k => k.StartsWith("chance")).ToArray();
            communityCards = CARDS.Keys.Where(k => k.StartsWith("chest")).ToArray();
            Utils.Shuffle(RollGenerator.random, chanceCards);
            Utils.Shuffle(RollGenerator.random, communityCards);

            // In Bluetooth numPlayers counts only humans; otherwise it includes the robots. For a
            // solo game with numPlayers 4 and numRobots 2, the humans get ids 1 and 2 and the
            // robots -1 and -2.
            int humans = isBluetooth ? numPlayers : numPlayers - numRobots;
            for (int i = 0; i < humans + numRobots; i++)
            {
                bool robot = i >= humans;
                int r = i - humans;
                // Pass-to-play names come first, robots are called "Robot 1", "Robot 2" and so on,
                // and any other human gets soloPlayerName.
                string name = isPassToPlayer && i < playerNames.Length ? playerNames[i] : robot ? Texts.inst.get("Robot") + " " + (r + 1) : soloPlayerName;
                // Colours cycle after six seats. Humans get level 0, and robots take their level
                // from robotLevels or 2.
                players.Add(new ServerPlayer(robot ? -(r + 1) : PLAYER_ID + i, name, COLORS[i % COLORS.Length],
                    !robot ? 0 : r < robotLevels.Length ? robotLevels[r] : 2, startMoney));
            }
            self = players.Count > 0 ? players[0] : null;
        }

        //---------------------------------------------------------------------
        // Set-up, save and restore
        //---------------------------------------------------------------------

        public void setPlayerPawns(List<string> pawns)
        {
            // Pawns go to the leading seats and stop at the first robot seat, so a robot never
            // receives one.
            for (int i = 0; pawns != null && i < pawns.Count && i < players.Count && players[i].id > 0; i++)
                players[i].extras.pawn = pawns[i];
        }

        public void setBluetoothPlayers(Dictionary<int, BTDevice> devices)
        {
            btDevices = devices;
            List<ServerPlayer> humans = players.Where(p => p.id > 0).ToList();
            int n = 0;
            // The human seats take the device keys in ascending order: with keys 1, 2 and 4, the
            // seats become players 1, 2 and 4.
            foreach (KeyValuePair<int, BTDevice> d in devices.OrderBy(d => d.Key))
            {
                if (n < humans.Count)
                    humans[n++].id = d.Key;
            }
            applyDevices();
        }

        void applyDevices()
        {
            foreach (ServerPlayer p in players)
            {
                if (btDevices == null || !btDevices.ContainsKey(p.id))
                    continue;
                BTDevice d = btDevices[p.id];
                p.nickname = d.name;
                p.extras.pawn = d.pawnID;
                p.extras.dice = d.diceID;
            }
            // Points self back at the host's own seat, PLAYER_ID.
            self = _getPlayerByID(PLAYER_ID);
        }

        public void startGame()
        {
            if (stopped)
                return;
            // Stored as a round-trip string, so gameOver can parse it back to count the game's
            // seconds.
            startTime = DateTime.Now.ToString("o");
            // Seat order, humans before robots, so the first human seat starts.
            places = players.Select(p => p.id).ToList();
            initPlaces();
            if (preboughtLands)
            {
                // The array copy holds the same property objects, so dealing from it changes the
                // real ones. With 3 players the first 6 shuffled properties are dealt in turn:
                // seat 0 gets deal[0] and deal[3].
                ServerProperty[] deal = (ServerProperty[])properties.Clone();
                Utils.Shuffle(RollGenerator.random, deal);
                for (int i = 0; i < players.Count * 2 && i < deal.Length; i++)
                    deal[i].ownerID = players[i % players.Count].id;
            }
            if (strategyCards)
            {
                foreach (ServerPlayer p in players)
                    p.data.strategyCards = Utils.getNRandomObjectsFromArray(STRATEGY_CARDS, 3).ToArray();
            }
            // A null pawn list marks a fresh game; restoreGame passes each saved place instead.
            sendOpening(null);
            beginTurn(places[0]);
        }

        public string save()
        {
            GameState state = new GameState(players.ToArray(), self != null ? self.id : PLAYER_ID, mapName, properties, robotFinishTurnPending,
                places, currentPlayerID, 0, communityCards, chanceCards, dice1Value, dice2Value, dice3Value, currentPlayerOffer,
                gameOverOrder, startMoney, currentBidderID, highestBidderID, biddingForLandID, bidOrder, bids, isPassToPlayer,
                receiveRentInJail, profitFreeParking, freeParkingMoney, numRobots, fastMode, speedDice, auctionMode, strategyCards,
                capitalWin, rentalWin, startTime);
            return WrapSerializer.Serialize(typeof(GameState), state);
        }

        public void restoreGame(GameState state)
        {
            if (state == null || stopped)
                return;
            // The pawn and dice chosen on this device before restoring are kept and applied over
            // the saved ones, except in pass-to-play.
            Extras chosen = self != null ? self.extras : null;
            players = state.players.ToList();
            // Rebuilt from the saved robots in seat order, so later code sees the saved levels.
            robotLevels = players.Where(p => p.id < 0).Select(p => p.level).ToArray();
            properties = state.properties;
            places = state.places;
            gameOverOrder = state.gameOverOrder ?? new List<int>();
            currentPlayerID = state.currentPlayerID;
            communityCards = state.communityCards;
            chanceCards = state.chanceCards;
            dice1Value = state.dice1Value;
            dice2Value = state.dice2Value;
            dice3Value = state.dice3Value;
            // A save without bids keeps the current map, which holds 0 for every property.
            bids = state.bids ?? bids;
            bidOrder = state.bidOrder ?? new List<int>();
            robotFinishTurnPending = state.robotFinishTurnPending;
            isPassToPlayer = state.isPassToPlayer;
            receiveRentInJail = state.receiveRentInJail;
            profitFreeParking = state.profitFreeParking;
            freeParkingMoney = state.freeParkingMoney;
            numRobots = state.numRobots;
            startMoney = state.startMoney;
            fastMode = state.fastMode;
            speedDice = state.speedDice;
            auctionMode = state.auctionMode;
            strategyCards = state.strategyCards;
            capitalWin = state.capitalWin;
            rentalWin = state.rentalWin;
            mapName = state.mapName;
            startTime = state.startTime;
            // An auction or a trade cut off by the save is dropped.
            if (state.biddingForLandID > 0)
                bids["land" + state.biddingForLandID] = 0;
            // Falls back to the first human when the saved self id is no longer seated.
            self = _getPlayerByID(state.selfID) ?? players.FirstOrDefault(p => p.id > 0);
            if (!isPassToPlayer && chosen != null && self != null)
            {
                if (!string.IsNullOrEmpty(chosen.pawn)) self.extras.pawn = chosen.pawn;
                if (!string.IsNullOrEmpty(chosen.dice)) self.extras.dice = chosen.dice;
            }
            applyDevices();
            // Must follow the restore of the players, so pawnPlaces starts from the saved cells.
            initPlaces();

            sendOpening(players.Select(p => new PawnCmd(p.id, p.data.placeIndex)).ToArray());
            PlrData d = getPlrData(currentPlayerID);
            if (d == null)
                return;
            if (isPassToPlayer)
                passToPlayer(currentPlayerID);
            // Roll is enabled, and jail marked, only if the current player had not yet rolled when
            // the game was saved.
            sendToParticipants("current_player_turn", new CurrentPlayerCmd(currentPlayerID, !d.rolled, !d.rolled && d.jailNumTurnsSkip > 0, d.hasJailCard));
            if (self != null)
                sendTo(self.id, "restore_player", new RestorePlayerCmd(0, self.data.hasImmunity, somebodyInJail()));
            sendStrategyCards(currentPlayerID);
            if (!d.rolled)
            {
                sendPlayOptions(currentPlayerID, getPlayOptions(currentPlayerID));
                return;
            }
            // A player who had rolled onto an unowned property, with no robot offer pending, is
            // asked to buy again; otherwise the turn moves on. A pending robot offer is dropped
            // either way.
            ServerProperty land = getLandByID(getPropertyNameByIndex(d.placeIndex));
            if (land != null && land.ownerID == 0 && robotFinishTurnPending == null)
                sendTo(currentPlayerID, "buy_auction_please", new BuyAuctionCmd(d.placeIndex));
            else
                proceedNext();
            robotFinishTurnPending = null;
        }

        public void leave()
        {
            // Once stopped, post sends nothing and every timer callback returns early; the stored
            // timers are also cancelled.
            stopped = true;
            if (chooseDiceTimeout != null) chooseDiceTimeout.Dispose();
            if (wheelTimeout != null) wheelTimeout.Dispose();
            disposeOldGOTOTimer();
        }

        void initPlaces()
        {
            foreach (ServerPlayer p in players)
            {
                pawnPlaces[p.id] = p.data.placeIndex;
                // In the tutorial, each new player's scripted dice start at index 0.
                if (tutorialMode && !RollGenerator.tutorialDiceIndexes.ContainsKey(p.id))
                    RollGenerator.tutorialDiceIndexes[p.id] = 0;
            }
        }

        protected void sendOpening(PawnCmd[] pawns)
        {
            PlayerInfo[] infos = players.Select(p => new PlayerInfo(p.id, p.nickname, string.Empty, string.Empty, false, string.Empty, string.Empty, p.extras, 0)).ToArray();
            sendToParticipants("players_info", new PlayersInfoCmd(infos, mapName));
            sendToParticipants("start", new StartCmd(30, pawns, players.Select(p => new PlayerColorCmd(p.id, p.colorID)).ToArray(),
                places.ToArray(), startMoney, SPEED_MOVE_AFTER, fastMode, speedDice, receiveRentInJail, preboughtLands, auctionMode,
                strategyCards, capitalWin, rentalWin));
            sendPlayersMoney();
            sendPlayersProperties();
        }

        //---------------------------------------------------------------------
        // Delivery
        //---------------------------------------------------------------------

        protected void sendTo(int playerID, string cmd, Message msg)
        {
            // toID 0 means everyone; an exceptID of 0 leaves nobody out, since no player has id 0.
            post(playerID, 0, cmd, msg);
        }

        protected void sendToParticipants(string cmd, Message msg)
        {
            post(0, 0, cmd, msg);
        }

        protected void sendToOtherParticipants(string cmd, int exceptPlayerID, Message msg)
        {
            post(0, exceptPlayerID, cmd, msg);
        }

        void post(int toID, int exceptID, string cmd, Message msg)
        {
            if (stopped)
                return;
            // The command name is checked before each cast, so only the three move commands update
            // pawnPlaces.
            int movedTo = cmd == "goto_land" || cmd == "goto_prison" ? ((GoToLandCmd)msg).landID : cmd == "go_back" ? ((GoBackCmd)msg).landID : -1;
            if (movedTo >= 0)
                pawnPlaces[cmd == "go_back" ? ((GoBackCmd)msg).playerID : ((GoToLandCmd)msg).playerID] = movedTo;
            deliver(toID, exceptID, cmd, msg);
            // Robots see each message after the humans have been handed it.
            robotSees(toID, cmd, msg);
        }

        /// <summary>
        /// Hands one message to the humans it is for: player toID, or with toID 0 everyone except
        /// exceptID. The players on this device get it through the CommandHandler, which waits
        /// msg.timeout ms; Bluetooth guests through the BluetoothManager. Robots are not sent to.
        /// </summary>
        protected virtual void deliver(int toID, int exceptID, string cmd, Message msg)
        {
            // All players on this device share one handler, so a message reaches it at most once.
            // When a local player is excepted, the whole device misses the message: in
            // pass-to-play, excepting player 2 means the handler is not called.
            if (handler != null && (toID == 0 ? !isLocal(exceptID) : isLocal(toID)))
                handler.handleAsyncCommand(cmd, msg);
            if (!isBluetooth)
                return;
            foreach (ServerPlayer p in players)
            {
                // Each remote Bluetooth human, meaning any human other than PLAYER_ID, gets a
                // separate send.
                if (p.id > 0 && !isLocal(p.id) && p.id != exceptID && (toID == 0 || toID == p.id))
                    ModelLocator.getInstance().bluetoothManager.sendTo(p.id, cmd, msg);
            }
        }

        bool isLocal(int playerID)
        {
            // Robots are never local. Without Bluetooth every human is local; with it, only
            // PLAYER_ID is.
            return playerID > 0 && (!isBluetooth || playerID == PLAYER_ID);
        }

        protected void passToPlayer(int playerID)
        {
            ServerPlayer p = _getPlayerByID(playerID);
            // Robot turns keep self on the last human.
            if (playerID < 0 || p == null)
                return;
            self = p;
            if (passClientHandler != null)
                passClientHandler(playerID);
        }

        protected void log(string text)
        {
            Utils.trace("[SERVER] " + text);
        }

        protected void sendPlayersMoney(int timeout = 0)
        {
            // Carries each player's money, bankruptcy and rent received, plus the free-parking
            // pot.
            UpdateMoneyCmd cmd = new UpdateMoneyCmd(players.Select(p => new PlayerMoneyCmd(p.id, p.data.money, p.data.bankrupt, p.data.rentsReceived)).ToArray(), freeParkingMoney);
            cmd.timeout = timeout;
            sendToParticipants("update_money", cmd);
        }

        protected void sendPlayersProperties(int timeout = 0)
        {
            // Each player's properties, plus the bank's list of properties with owner 0.
            UpdatePropertiesCmd cmd = new UpdatePropertiesCmd(
                players.Select(p => new PlayerPropertiesCmd(p.id, getPlayerProperties(p.id).Select(l => l.toCmd()).ToArray())).ToArray(),
                getPlayerProperties(0).Select(l => l.toCmd()).ToArray());
            cmd.timeout = timeout;
            sendToParticipants("update_properties", cmd);
        }

        protected void sendPlayOptions(int playerID, PlayOptionsCmd opts)
        {
            sendTo(playerID, "play_options", opts);
        }

        void sendStrategyCards(int playerID)
        {
            PlrData d = getPlrData(playerID);
            if (!strategyCards || d == null)
                return;
            // Unknown card ids give null options, which are filtered out here.
            sendTo(playerID, "strategy_play_options", new StrategyPlayOptions(d.strategyCards.Select(c => getStrategyCardOptions(c, playerID)).Where(c => c != null).ToArray()));
        }

        //---------------------------------------------------------------------
        // Lookups
        //---------------------------------------------------------------------

        protected ServerPlayer _getPlayerByID(int playerID)
        {
            return players.FirstOrDefault(p => p.id == playerID);
        }

        protected PlrData getPlrData(int playerID)
        {
            ServerPlayer p = _getPlayerByID(playerID);
            return p == null ? null : p.data;
        }

        protected string getPropertyNameByIndex(int boardIndex)
        {
            return "land" + boardIndex;
        }

        protected int getPropertyIndexByName(string key)
        {
            // Strips the four-letter "land" prefix: "land12" gives 12.
            return int.Parse(key.Substring(4));
        }

        protected ServerProperty getLandByID(string key)
        {
            return properties.FirstOrDefault(p => p.id == key);
        }

        protected List<ServerProperty> getPlayerProperties(int playerID)
        {
            return properties.Where(p => p.ownerID == playerID).ToList();
        }

        bool ownsGroup(int playerID, string colorID)
        {
            return properties.Where(p => p.type == "land" && p.colorID == colorID).All(p => p.ownerID == playerID);
        }

        static int level(ServerProperty p)
        {
            // A hotel counts as level 5, and houses as 0-4; the level indexes rents.
            return p.hasHotel ? 5 : p.numHouses;
        }

        protected bool somebodyInJail()
        {
            return places.Any(id => getPlrData(id).jailNumTurnsSkip > 0);
        }

        int worth(int playerID)
        {
            // Counts cash, plus each property at its price (twice the mortgage) or its mortgage
            // value if mortgaged, plus buildings at house cost. red1 with 2 houses is worth 60 +
            // 100 = 160.
            return getPlrData(playerID).money + getPlayerProperties(playerID).Sum(p => (p.isMortaged ? p.mortage : p.mortage * 2) + level(p) * p.houseCost);
        }

        protected int getDelayByNumMoves(int squares)
        {
            // 5 squares take 1100 ms, and 8 squares, at the faster pace, 1200 ms.
            return squares * (squares > SPEED_MOVE_AFTER ? 150 : 220);
        }

        protected int getLandsDifference(int from, int to, bool backwards)
        {
            // Distances wrap around the 40 cells: forward from 38 to 2 is 4, and backward from 2
            // to 38 is also 4.
            return backwards ? (from - to + 40) % 40 : (to - from + 40) % 40;
        }

        protected void disposeOldGOTOTimer()
        {
            if (gotoPlaceTimer != null)
                gotoPlaceTimer.Dispose();
        }

        //---------------------------------------------------------------------
        // Turns
        //---------------------------------------------------------------------

        void beginTurn(int playerID)
        {
            currentPlayerID = playerID;
            // One-turn state is cleared for every player, so a pending selection from a card does
            // not outlive the turn.
            housePriceMultiplier = 1f;
            foreach (ServerPlayer p in players)
            {
                PlrData pd = p.data;
                pd.immunityActive = pd.hitEnabled = pd.olympicSelection = pd.lightingSelection = pd.trapSelection = pd.bedSelection = false;
            }
            PlrData d = getPlrData(playerID);
            d.rolled = d.canFinish = d.traveled = d.rollAgain = false;
            d.doublesInRow = 0;
            // skipTurn, set by a trap or bed, is used up here. The turn is announced with rolling
            // disabled, and the finish request follows after 1000 ms.
            bool skip = d.skipTurn;
            d.skipTurn = false;
            if (isPassToPlayer)
                passToPlayer(playerID);
            sendToParticipants("current_player_turn", new CurrentPlayerCmd(playerID, !skip, d.jailNumTurnsSkip > 0, d.hasJailCard));
            sendPlayOptions(playerID, getPlayOptions(playerID));
            sendStrategyCards(playerID);
            if (skip)
                sendFinishTurnCmd(playerID, d.money >= 0, 1000);
        }

        protected void handleRoll(int playerID)
        {
            PlrData d = getPlrData(playerID);
            if (d == null || gameIsOver)
                return;
            // On the second pass after a bus choice, the stored dice are reused instead of rolling
            // again.
            bool chosen = chosenDiceIndex > 0;
            if (!chosen)
            {
                int[] dice = RollGenerator.roll(playerID, tutorialMode);
                dice1Value = dice[0];
                dice2Value = dice[1];
                dice3Value = speedDice ? RollGenerator.random.Next(1, 7) : 0;
            }
            bool inJail = d.jailNumTurnsSkip > 0;
            // Outside jail, the dice are shown without moving, and the default choice of the sum
            // fires after 15000 ms unless the player has chosen by then.
            if (!chosen && speedDice && !inJail && dice3Value == 6)
            {
                // The bus: the player moves by one die or by the sum.
                sendToParticipants("player_rolled", new PlayerRolledCmd(playerID, dice1Value, dice2Value, dice3Value, d.placeIndex, false, somebodyInJail()));
                ChooseDicePleaseCmd ask = new ChooseDicePleaseCmd();
                ask.timeout = DICE_DELAY;
                sendTo(playerID, "choose_dice_please", ask);
                chooseDiceTimeout = EasyTimer.SetTimeout(() => {
                    // The default is skipped if the game stopped, the turn changed or the player's
                    // choice already completed the roll.
                    if (stopped || currentPlayerID != playerID || d.rolled)
                        return;
                    sendTo(playerID, "choose_dice_response", new ChooseDiceResponseCmd());
                    chosenDiceIndex = 3;
                    handleRoll(playerID);
                }, DICE_DELAY + CHOOSE_DICE_TIME, true);
                return;
            }
            // The speed die adds its 1-3 only on a fresh roll, adds nothing on 4 or 5, and a 6
            // went to the bus above. Rolling 3 and 4 with a speed die of 2 moves 9.
            int steps = chosenDiceIndex == 1 ? dice1Value : chosenDiceIndex == 2 ? dice2Value : dice1Value + dice2Value;
            if (!chosen && speedDice && dice3Value <= 3)
                steps += dice3Value;
            // Reset so the next roll is fresh.
            chosenDiceIndex = 0;
            bool isDouble = dice1Value == dice2Value;
            d.rolled = true;
            d.rollAgain = false;
            if (isDouble)
                d.doublesRolled++;
            // In jail, a non-double uses up one of the 3 waiting turns and ends the turn. A double
            // frees the player and moves them, but gives no extra roll.
            if (inJail)
            {
                if (!isDouble)
                {
                    d.jailNumTurnsSkip--;
                    sendToParticipants("player_rolled", new PlayerRolledCmd(playerID, dice1Value, dice2Value, dice3Value, d.placeIndex, false, somebodyInJail()));
                    sendFinishTurnCmd(playerID, d.money >= 0, DICE_DELAY);
                    return;
                }
                d.jailNumTurnsSkip = 0;
            }
            else if (isDouble && ++d.doublesInRow >= 3)
            {
                sendToParticipants("player_rolled", new PlayerRolledCmd(playerID, dice1Value, dice2Value, dice3Value, d.placeIndex, false, true));
                sendToJail(playerID, DICE_DELAY);
                return;
            }
            else
            {
                d.rollAgain = isDouble;
            }
            int from = d.placeIndex;
            // From 36 a roll of 7 lands on 3, and since 43 >= 40 the start salary is paid.
            d.placeIndex = (from + steps) % 40;
            pawnPlaces[playerID] = d.placeIndex;
            sendToParticipants("player_rolled", new PlayerRolledCmd(playerID, dice1Value, dice2Value, dice3Value, d.placeIndex, true, somebodyInJail()));
            // The dice animation plus the walking time; later messages carry it as their timeout,
            // so they show after the pawn arrives.
            int t = DICE_DELAY + getDelayByNumMoves(steps);
            if (from + steps >= 40)
                passStart(playerID, t);
            resolveLanding(playerID, t);
        }

        protected void movePlayerOnBoard(int playerID, int toIndex, int timeoutMs, bool processLanding = true)
        {
            PlrData d = getPlrData(playerID);
            // Counts from the cell the client last showed, and falls back to placeIndex when none
            // is recorded.
            int from = pawnPlaces.ContainsKey(playerID) ? pawnPlaces[playerID] : d.placeIndex;
            // Always forward: a "move 0" card drawn on 36 walks 4 squares, and 36 + 4 reaches 40,
            // so the salary is paid.
            int steps = getLandsDifference(from, toIndex, false);
            d.placeIndex = toIndex;
            sendToParticipants("goto_land", new GoToLandCmd(playerID, toIndex, false, timeoutMs));
            if (!processLanding)
                return;
            int t = timeoutMs + getDelayByNumMoves(steps);
            if (from + steps >= 40)
                passStart(playerID, t);
            resolveLanding(playerID, t);
        }

        void passStart(int playerID, int t)
        {
            // The 200 is credited at once, but clients show it after t.
            getPlrData(playerID).money += START_SALARY;
            Message msg = new Message();
            msg.timeout = t;
            sendToParticipants("player_passed_start", msg);
            sendPlayersMoney(t);
        }

        void sendToJail(int playerID, int t)
        {
            PlrData d = getPlrData(playerID);
            int from = d.placeIndex;
            // Jail is cell 10 with 3 waiting turns. From 30 the pawn walks 20 squares back, which
            // adds 3000 ms before the finish request.
            d.placeIndex = 10;
            d.jailNumTurnsSkip = 3;
            d.jailEntrances++;
            d.rollAgain = false;
            sendToParticipants("goto_prison", new GoToLandCmd(playerID, 10, true, t));
            sendFinishTurnCmd(playerID, d.money >= 0, t + getDelayByNumMoves(getLandsDifference(from, 10, from > 10)));
        }

        protected void resolveLanding(int playerID, int t)
        {
            PlrData d = getPlrData(playerID);
            int place = d.placeIndex;
            // Traps and beds are one-shot: the first player to land there loses the next turn. The
            // landing is still resolved normally.
            if (place > 0 && (place == trapLandID || place == bedLandID))
            {
                bool isTrap = place == trapLandID;
                if (isTrap) trapLandID = 0; else bedLandID = 0;
                d.skipTurn = true;
                sendToParticipants("activate_trap_bed", new ActivateTrapBedCmd(isTrap, playerID, t));
            }
            string kind = BOARD[place].Split(' ')[0];
            ServerProperty land = getLandByID(getPropertyNameByIndex(place));
            // An unowned property asks to buy or auction, and the turn waits for that answer.
            if (land != null && land.ownerID == 0)
            {
                PlayOptionsCmd opts = getPlayOptions(playerID);
                opts.timeout = t;
                sendPlayOptions(playerID, opts);
                sendTo(playerID, "buy_auction_please", new BuyAuctionCmd(place, t));
                return;
            }
            // Rent is paid only on someone else's property; one's own falls through to
            // proceedNext.
            if (land != null && land.ownerID != playerID)
            {
                payRent(playerID, land, t);
            }
            else if (kind == "chance" || kind == "chest")
            {
                string[] deck = kind == "chance" ? chanceCards : communityCards;
                // The top card is drawn, the deck becomes Utils.shift's result, and the effect is
                // applied CARD_DELAY after the card is shown.
                string cardID = deck[0];
                if (kind == "chance")
                {
                    chanceCards = Utils.shift(deck);
                    PlayerChanceCardCmd card = new PlayerChanceCardCmd(playerID, cardID);
                    card.timeout = t;
                    sendToParticipants("player_chance_card", card);
                }
                else
                {
                    communityCards = Utils.shift(deck);
                    PlayerChestCardCmd card = new PlayerChestCardCmd(playerID, cardID);
                    card.timeout = t;
                    sendToParticipants("player_chest_card", card);
                }
                applyCard(playerID, cardID, t + CARD_DELAY);
                return;
            }
            else if (TAXES.ContainsKey(kind))
            {
                d.money -= TAXES[kind];
                // With free parking enabled, taxes fill the pot that the parking cell pays out.
                if (profitFreeParking)
                    freeParkingMoney += TAXES[kind];
                sendPlayersMoney(t);
            }
            else if (kind == "gotojail")
            {
                sendToJail(playerID, t);
                return;
            }
            else if (kind == "parking" && profitFreeParking && freeParkingMoney > 0)
            {
                d.money += freeParkingMoney;
                freeParkingMoney = 0;
                sendPlayersMoney(t);
            }
            else if (kind == "wheel")
            {
                // The wheel and roulette cells wait for the player's answer instead of moving on.
                WheelPleaseCmd wheel = new WheelPleaseCmd();
                wheel.timeout = t;
                sendTo(playerID, "wheel_please", wheel);
                return;
            }
            else if (kind == "roulette")
            {
                ShootPleaseCmd shoot = new ShootPleaseCmd();
                shoot.timeout = t;
                sendTo(playerID, "shoot_please", shoot);
                return;
            }
            proceedNext(t);
        }

        void payRent(int payerID, ServerProperty land, int t)
        {
            PlrData d = getPlrData(payerID);
            PlrData od = getPlrData(land.ownerID);
            // No rent is due on a mortgaged property, from a payer whose immunity is active, or to
            // an owner in jail unless the rent-in-jail rule is on.
            if (land.isMortaged || d.immunityActive || (od.jailNumTurnsSkip > 0 && !receiveRentInJail))
                return;
            int index = getPropertyIndexByName(land.id);
            List<ServerProperty> owned = getPlayerProperties(land.ownerID);
            // A station owner gets 25 shifted by the stations owned minus one: 25, 50, 100 or 200.
            // A company takes the dice sum times 4, or times 10 with both companies. Built land
            // uses rents by level, and bare land doubles rents[0] when its owner holds the whole
            // colour, so bare red1 gives 4.
            int rent = land.type == "station" ? 25 << (owned.Count(p => p.type == "station") - 1)
                : land.type == "company" ? (dice1Value + dice2Value) * (owned.Count(p => p.type == "company") > 1 ? 10 : 4)
                : level(land) > 0 ? land.rents[level(land)]
                : land.rents[0] * (ownsGroup(land.ownerID, land.colorID) ? 2 : 1);
            bool isOlympic = index == olympicsLandID, isLighting = index == lightingLandID;
            // Olympics doubles the rent and lightning halves it with integer division, each once;
            // both on the same land cancel out except for odd rents.
            if (isOlympic) { rent *= 2; olympicsLandID = 0; }
            if (isLighting) { rent /= 2; lightingLandID = 0; }
            // Money may go below zero here; the finish request then carries canEnd false.
            d.money -= rent;
            od.money += rent;
            d.rentsPaid += rent;
            od.rentsReceived += rent;
            sendToParticipants("pay_rent", new PayRentCmd(index, land.ownerID, payerID, rent, isOlympic, isLighting, t));
            sendPlayersMoney(t);
        }

        void applyCard(int playerID, string cardID, int t)
        {
            PlrData d = getPlrData(playerID);
            string[] e = CARDS[cardID].Split(' ');
            int v = int.Parse(e[1]);
            int[] lands = null;
            switch (e[0])
            {
                case "money":
                    d.money += v;
                    // A negative money card pays into the pot: "money -50" adds 50.
                    if (v < 0 && profitFreeParking)
                        freeParkingMoney -= v;
                    sendPlayersMoney(t);
                    break;
                case "each":
                    // Counted once for each other active player: with 3 opponents, "each -50"
                    // costs 150 and "each 10" collects 30.
                    foreach (int id in places.Where(id => id != playerID))
                    {
                        getPlrData(id).money -= v;
                        d.money += v;
                    }
                    sendPlayersMoney(t);
                    break;
                case "move":
                    // The move resolves its own landing, so this path skips proceedNext.
                    movePlayerOnBoard(playerID, v, t);
                    return;
                case "back":
                    // Going back 3 from 2 lands on 39, without the start salary.
                    d.placeIndex = (d.placeIndex - v + 40) % 40;
                    sendToParticipants("go_back", new GoBackCmd(playerID, d.placeIndex, v, t));
                    resolveLanding(playerID, t + getDelayByNumMoves(v));
                    return;
                case "jail":
                    sendToJail(playerID, t);
                    return;
                case "card":
                    d.hasJailCard = true;
                    break;
                case "immunity":
                    d.hasImmunity = true;
                    break;
                case "tornado":
                    // Targets are built-on properties of other players. Nothing is asked when
                    // there is none.
                    lands = getHitLands();
                    d.hitEnabled = lands.Length > 0;
                    if (d.hitEnabled)
                    {
                        TornadoPlease hit = new TornadoPlease(lands);
                        hit.timeout = t;
                        sendTo(playerID, "tornado_please", hit);
                    }
                    break;
                case "olympics":
                case "lighting":
                    // Only owned lands can be chosen, and the card does nothing when none is
                    // owned.
                    lands = getOlympicLands();
                    if (lands.Length == 0)
                        break;
                    Message select = e[0] == "olympics" ? (Message)new OlympicSelectCmd(lands) : new LightingSelectCmd(lands);
                    d.olympicSelection = e[0] == "olympics";
                    d.lightingSelection = !d.olympicSelection;
                    select.timeout = t;
                    sendTo(playerID, e[0] == "olympics" ? "olympics_select" : "lighting_select", select);
                    break;
                case "trap":
                case "bed":
                    TrapBedSelectCmd trapBed = new TrapBedSelectCmd(getTrapBedLands());
                    trapBed.isTrap = d.trapSelection = e[0] == "trap";
                    d.bedSelection = !trapBed.isTrap;
                    trapBed.timeout = t;
                    sendTo(playerID, "trap_bed_select", trapBed);
                    break;
            }
            // Cards that don't move the pawn end here. Any selection prompt and the turn options
            // share the same timeout t.
            proceedNext(t);
        }

        /// <summary>
        /// Lets the current player go on after a landing or an event: another roll after a double,
        /// else the end of the turn.
        /// </summary>
        protected void proceedNext(int delayMs = 0)
        {
            PlrData d = getPlrData(currentPlayerID);
            if (d == null || stopped || gameIsOver)
                return;
            // Options are refreshed first, since money and properties may have changed.
            PlayOptionsCmd opts = getPlayOptions(currentPlayerID);
            opts.timeout = delayMs;
            sendPlayOptions(currentPlayerID, opts);
            sendFinishTurnCmd(currentPlayerID, d.money >= 0, delayMs);
        }

        protected void sendFinishTurnCmd(int playerID, bool canEnd, int timeout = 0)
        {
            PlrData d = getPlrData(playerID);
            // The win checks run first, and a capital or rental win ends the game instead of the
            // turn.
            if (d == null || stopped || gameIsOver || capitalWinCheck() || rentalWinCheck())
                return;
            // After a double, and only when not in debt, the player gets a new roll instead of a
            // finish.
            if (canEnd && d.rollAgain && playerID == currentPlayerID)
            {
                d.rolled = d.rollAgain = false;
                CurrentPlayerCmd again = new CurrentPlayerCmd(playerID, true, false, d.hasJailCard);
                again.timeout = timeout;
                sendToParticipants("current_player_turn", again);
                return;
            }
            // Robots act on a finish request only while canFinish is set.
            d.canFinish = true;
            FinishTurnCmd cmd = new FinishTurnCmd(canEnd);
            cmd.timeout = timeout;
            sendTo(playerID, "finish_round_please", cmd);
        }

        protected void handleBuyLand(int playerID)
        {
            PlrData d = getPlrData(playerID);
            ServerProperty land = getLandByID(getPropertyNameByIndex(d.placeIndex));
            // The price is twice the mortgage: red1 costs 60.
            int price = land.mortage * 2;
            d.money -= price;
            land.ownerID = playerID;
            sendToParticipants("player_owned_land", new PlayerOwnedLandCmd(playerID, d.placeIndex, price));
            sendPlayersMoney();
            sendPlayersProperties();
            proceedNext();
        }

        protected void handleComplete(int playerID, bool success)
        {
            PlrData d = getPlrData(playerID);
            if (d == null || gameIsOver)
                return;
            d.canFinish = false;
            // The successor is taken before any removal: with places [1, -1, -2] and -1 going
            // bankrupt, the turn passes to -2.
            int next = places[(places.IndexOf(playerID) + 1) % places.Count];
            if (!success)
            {
                d.bankrupt = true;
                d.money = 0;
                // The bankrupt player's properties go back to the bank unbuilt and unmortgaged,
                // with their bids reset.
                foreach (ServerProperty p in getPlayerProperties(playerID))
                {
                    p.ownerID = p.numHouses = 0;
                    p.hasHotel = p.isMortaged = false;
                    bids[p.id] = 0;
                }
                places.Remove(playerID);
                gameOverOrder.Add(playerID);
                sendToParticipants("player_bankrupcy", new PlayerBankrupcyCmd(playerID));
                sendPlayersMoney();
                sendPlayersProperties();
                // A game left with one player ends with neither win type set.
                if (places.Count < 2)
                {
                    gameOver(false, false);
                    return;
                }
            }
            // The tutorial's scripted dice advance once per completed turn.
            if (tutorialMode && RollGenerator.tutorialDiceIndexes.ContainsKey(playerID))
                RollGenerator.tutorialDiceIndexes[playerID]++;
            beginTurn(next);
        }

        protected int getNextBidder()
        {
            // Cycles through bidOrder: with [1, -1, -2] and -2 bidding, 1 is next. An unknown
            // bidder counts as index 0, so the second entry is next.
            int index = Math.Max(0, bidOrder.IndexOf(currentBidderID));
            return bidOrder[(index + 1) % bidOrder.Count];
        }

        protected IEnumerator HandleCompleteAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            // The pending robot finish is taken and cleared before the wait ends, so it is sent at
            // most once.
            RobotFinishTurn pending = robotFinishTurnPending;
            robotFinishTurnPending = null;
            if (pending != null && !stopped)
                sendFinishTurnCmd(pending.id, getPlrData(pending.id).money >= 0);
        }

        //---------------------------------------------------------------------
        // End of the game
        //---------------------------------------------------------------------

        protected bool capitalWinCheck()
        {
            // The first id in places with enough money wins. FirstOrDefault gives 0 when none
            // qualifies, and 0 is never a player id.
            int winner = capitalWin > 0 ? places.FirstOrDefault(id => getPlrData(id).money >= capitalWin) : 0;
            if (winner != 0)
                gameOver(true, false, winner);
            return winner != 0;
        }

        bool rentalWinCheck()
        {
            int winner = rentalWin > 0 ? places.FirstOrDefault(id => getPlrData(id).rentsReceived >= rentalWin) : 0;
            if (winner != 0)
                gameOver(false, true, winner);
            return winner != 0;
        }

        void gameOver(bool isCapitalWin, bool isRentalWin, int winnerID = 0)
        {
            gameIsOver = true;
            List<int> order = new List<int>(gameOverOrder);
            // The ranking lists eliminated players first, then those remaining with the winner
            // last and the rest by worth, poorest first. Without a winner the richest comes last.
            order.AddRange(places.OrderBy(id => id == winnerID ? 1 : 0).ThenBy(id => worth(id)));
            int secs = 0;
            DateTime started;
            // The duration is 0 when startTime is missing or does not parse.
            if (DateTime.TryParse(startTime, null, System.Globalization.DateTimeStyles.RoundtripKind, out started))
                secs = (int)(DateTime.Now - started).TotalSeconds;
            List<PlrData> data = order.Select(id => getPlrData(id)).ToList();
            sendToParticipants("game_over", new GameOverCmd(order.ToArray(), data.Select(d => d.money).ToArray(), order.Select(id => worth(id)).ToArray(),
                data.Select(d => d.doublesRolled).ToArray(), data.Select(d => d.jailEntrances).ToArray(), data.Select(d => d.rentsPaid).ToArray(),
                data.Select(d => d.rentsReceived).ToArray(), secs, isCapitalWin, isRentalWin));
            // With no current player left, later turn checks match nobody.
            currentPlayerID = 0;
        }

        //---------------------------------------------------------------------
        // Options
        //---------------------------------------------------------------------

        protected PlayOptionsCmd getPlayOptions(int playerID)
        {
            PlrData d = getPlrData(playerID);
            List<ServerProperty> own = getPlayerProperties(playerID);
            List<string> build = new List<string>(), sell = new List<string>(), mortage = new List<string>(), unmortage = new List<string>(), travel = new List<string>();
            ServerProperty here = getLandByID(getPropertyNameByIndex(d.placeIndex));
            // Travel is offered only to the current player, standing on their own station, once
            // per turn.
            bool canTravel = here != null && here.type == "station" && here.ownerID == playerID && !d.traveled && playerID == currentPlayerID;
            foreach (ServerProperty p in own)
            {
                // For a land this is the owner's lands of the same colour; for a station or
                // company it stays empty.
                List<ServerProperty> group = own.Where(g => p.type == "land" && g.type == "land" && g.colorID == p.colorID).ToList();
                // Building goes evenly across the colour: with 2, 1 and 1 houses, only the two
                // lands with one house can get another.
                if (p.type == "land" && ownsGroup(playerID, p.colorID) && !group.Any(g => g.isMortaged) && !p.hasHotel && level(p) <= group.Min(g => level(g)))
                    build.Add(p.id);
                // Selling starts from the most built lands of the group.
                if (level(p) > 0 && level(p) >= group.Max(g => level(g)))
                    sell.Add(p.id);
                // A land can be mortgaged only while no land of its owned group has buildings.
                if (!p.isMortaged && !group.Any(g => level(g) > 0))
                    mortage.Add(p.id);
                // Unmortgaging needs the mortgage plus 10%: 33 for a mortgage of 30.
                if (p.isMortaged && d.money >= p.mortage * 1.1)
                    unmortage.Add(p.id);
                if (canTravel && p.type == "station" && p != here)
                    travel.Add(p.id);
            }
            return new PlayOptionsCmd(sell.Count > 0, build.Count > 0, mortage.Count > 0, unmortage.Count > 0, build.ToArray(), sell.ToArray(),
                mortage.ToArray(), unmortage.ToArray(), travel.Count > 0, travel.ToArray());
        }

        protected int[] getHitLands()
        {
            return properties.Where(p => level(p) > 0 && p.ownerID != currentPlayerID).Select(p => getPropertyIndexByName(p.id)).ToArray();
        }

        protected int[] getOlympicLands()
        {
            return properties.Where(p => p.type == "land" && p.ownerID != 0).Select(p => getPropertyIndexByName(p.id)).ToArray();
        }

        protected int[] getTrapBedLands()
        {
            return properties.Select(p => getPropertyIndexByName(p.id)).Where(i => i != trapLandID && i != bedLandID).ToArray();
        }

        protected StrategyCardCmd getStrategyCardOptions(string cardID, int playerID)
        {
            PlrData d = getPlrData(playerID);
            // Most cards can be played only on one's own turn before rolling.
            bool myTurn = playerID == currentPlayerID && !d.rolled;
            int[] options = new int[0];
            int selType = 0;
            switch (cardID)
            {
                case "blue_avoidbankruptcy":
                    // Usable by the current player whenever in debt, even after rolling.
                    return new StrategyCardCmd(cardID, options, playerID == currentPlayerID && d.money < 0, 0);
                case "brown_gotolocofanotherplayer":
                case "brown_swap_place_with_other_player":
                case "purple_steal":
                case "red_put_plr_start":
                case "red_put_plr_in_parking":
                case "red_put_plr_toyou":
                case "red_put_plr_in_jail":
                    // The targets are other active players; the jail card leaves out those already
                    // in jail.
                    options = places.Where(id => id != playerID && (cardID != "red_put_plr_in_jail" || getPlrData(id).jailNumTurnsSkip == 0)).ToArray();
                    selType = 1;
                    break;
                case "grey_auction":
                    // Only unowned properties can be put up for auction.
                    options = getPlayerProperties(0).Select(p => getPropertyIndexByName(p.id)).ToArray();
                    selType = 2;
                    break;
                case "yellow_lightning":
                case "yellow_olympics":
                    options = getOlympicLands();
                    selType = 2;
                    break;
                case "yellow_trap":
                    options = getTrapBedLands();
                    selType = 2;
                    break;
                default:
                    if (Array.IndexOf(STRATEGY_CARDS, cardID) < 0)
                        return null;
                    break;
            }
            // A card that needs a target is enabled only when at least one exists.
            return new StrategyCardCmd(cardID, options, myTurn && (selType == 0 || options.Length > 0), selType);
        }

        //---------------------------------------------------------------------
        // Robots: they answer the messages meant for them after a moment of thought
        //---------------------------------------------------------------------

        void robotSees(int toID, string cmd, Message msg)
        {
            // Finds the robot a message concerns: the current player for a turn, the bidder for a
            // bid, the recipient for an offer, and otherwise the addressee.
            int robotID = cmd == "current_player_turn" ? ((CurrentPlayerCmd)msg).currentPlayerID
                : cmd == "player_bid" ? ((PlayerBidCmd)msg).currentBidderID
                : cmd == "offer" ? ((OfferCmd)msg).toPlayer : toID;
            if (!isRobot(robotID) || Array.IndexOf(ROBOT_CMDS, cmd) < 0)
                return;
            // The robot answers ROBOT_DELAY after the message's own timeout, bound to the current
            // view.
            EasyTimer.SetTimeout(() => {
                if (!stopped && !gameIsOver && _getPlayerByID(robotID) != null)
                    robotAct(robotID, cmd, msg);
            }, msg.timeout + ROBOT_DELAY, true);
        }

        protected virtual bool isRobot(int playerID)
        {
            return playerID < 0;
        }

        void robotAct(int id, string cmd, Message msg)
        {
            // Robots answer through handleCommand, so this object must be a
            // SinglePlayerController.
            SinglePlayerController spc = (SinglePlayerController)this;
            ServerPlayer robot = _getPlayerByID(id);
            PlrData d = robot.data;
            int reserve = ROBOT_RESERVE[Math.Min(2, Math.Max(0, robot.level))];
            switch (cmd)
            {
                case "current_player_turn":
                    if (currentPlayerID != id || d.rolled || !((CurrentPlayerCmd)msg).enableRoll)
                        return;
                    // A jailed robot uses a card if it has one, or pays when its level is above 0
                    // and it has 100 plus its reserve. A level-1 robot needs 300; either way it
                    // then rolls.
                    if (d.jailNumTurnsSkip > 0 && (d.hasJailCard || (robot.level > 0 && d.money >= 100 + reserve)))
                        spc.handleCommand(id, "escape_jail", new JailEscapeRequestCmd(d.hasJailCard ? "card" : "pay"));
                    spc.handleCommand(id, "roll_dices_request", null);
                    break;
                case "buy_auction_please":
                    {
                        int landID = ((BuyAuctionCmd)msg).landID;
                        ServerProperty land = getLandByID(getPropertyNameByIndex(landID));
                        if (currentPlayerID != id || land == null || land.ownerID != 0)
                            return;
                        // Without auction mode, the robot buys a non-grey land outright if its
                        // reserve survives the price. Otherwise it bids the mortgage value if its
                        // limit allows, or else declines.
                        if (!auctionMode && land.colorID != "grey" && d.money - land.mortage * 2 >= reserve)
                            spc.handleCommand(id, "buy_land", null);
                        else if (robotBidLimit(robot, land) >= land.mortage)
                            spc.handleCommand(id, "bid_land", new BidLandRequestCmd(land.mortage, landID));
                        else
                            spc.handleCommand(id, "give_land", new GiveLandRequestCmd(landID));
                    }
                    break;
                case "player_bid":
                    {
                        ServerProperty land = getLandByID(getPropertyNameByIndex(biddingForLandID));
                        if (currentBidderID != id || land == null)
                            return;
                        // The robot raises by the larger of 10 and a fifth of the mortgage: 40 on
                        // a mortgage of 200, 10 on one of 30.
                        int bid = bids[land.id] + Math.Max(10, land.mortage / 5);
                        // A robot never outbids itself; it gives up once it leads or the bid
                        // exceeds its limit.
                        if (highestBidderID != id && bid <= robotBidLimit(robot, land))
                            spc.handleCommand(id, "bid_land", new BidLandRequestCmd(bid, biddingForLandID));
                        else
                            spc.handleCommand(id, "give_land", new GiveLandRequestCmd(biddingForLandID));
                    }
                    break;
                case "offer":
                    {
                        CurrentPlayerOffer o = currentPlayerOffer;
                        if (o == null || o.toPlayer != id)
                            return;
                        float keep = 1f + robot.level * 0.3f;
                        // Lands given away are weighted by 1 + 0.3 × level, so a level-2 robot
                        // values its own at 1.6 times. It accepts when the gain is not negative,
                        // no completed group of its own is broken and it can pay.
                        float gain = o.receive - o.pay + landsValue(o.get) - landsValue(o.give) * keep;
                        bool breaksSet = o.give.Any(i => { ServerProperty p = getLandByID(getPropertyNameByIndex(i)); return p.type == "land" && ownsGroup(id, p.colorID); });
                        spc.handleCommand(id, "trade_response", new TradeAnswerRequestCmd(gain >= 0 && !breaksSet && d.money >= o.pay));
                    }
                    break;
                case "finish_round_please":
                    if (currentPlayerID != id || !d.canFinish)
                        return;
                    // A robot in debt sells and mortgages. Back at zero or above it gets a new
                    // finish request; otherwise it declares bankruptcy.
                    if (!((FinishTurnCmd)msg).canEnd)
                    {
                        robotRaiseMoney(id);
                        if (d.money >= 0)
                            sendFinishTurnCmd(id, true);
                        else
                            spc.handleCommand(id, "complete_round", new CompleteRoundRequestCmd(false));
                        return;
                    }
                    robotBuild(id, reserve);
                    // A successful offer postpones finishing the turn until the offer is answered.
                    if (robot.level > 0 && robotOffer(id, reserve))
                        return;
                    spc.handleCommand(id, "complete_round", new CompleteRoundRequestCmd(true));
                    break;
                case "choose_dice_please":
                    spc.handleCommand(id, "choose_dice", new ChooseDiceRequestCmd(3));
                    break;
                case "wheel_please":
                    spc.handleCommand(id, "wheel", new WheelRequest(Utils.randRange(0, 100)));
                    break;
                case "shoot_please":
                    spc.handleCommand(id, "shoot", new ShootRequest(robot.level == 2, "100000"));
                    break;
            }
        }

        int robotBidLimit(ServerPlayer robot, ServerProperty land)
        {
            // The limit is the lower of the price times 0.7 + 0.2 × level and money minus half the
            // reserve. A level-0 robot with 1000 on a 50-mortgage land stops at 70.
            return Math.Min((int)(land.mortage * 2 * (0.7f + robot.level * 0.2f)), robot.data.money - ROBOT_RESERVE[Math.Min(2, Math.Max(0, robot.level))] / 2);
        }

        int landsValue(int[] lands)
        {
            return lands == null ? 0 : lands.Sum(i => getLandByID(getPropertyNameByIndex(i)).mortage * 2);
        }

        void robotRaiseMoney(int id)
        {
            SinglePlayerController spc = (SinglePlayerController)this;
            PlrData d = getPlrData(id);
            // Up to 60 steps, selling buildings before mortgaging, until money is at least zero or
            // nothing is left to sell or mortgage.
            for (int i = 0; i < 60 && d.money < 0 && !gameIsOver; i++)
            {
                PlayOptionsCmd opts = getPlayOptions(id);
                if (opts.sellOnLands.Length > 0)
                    spc.handleCommand(id, "sell", new SellRequestCmd(getPropertyIndexByName(opts.sellOnLands[0])));
                else if (opts.mortageAvailableLands.Length > 0)
                    spc.handleCommand(id, "mortage_unmortage", new MortageRequestCmd(getPropertyIndexByName(opts.mortageAvailableLands[0]), true));
                else
                    break;
            }
        }

        void robotBuild(int id, int reserve)
        {
            SinglePlayerController spc = (SinglePlayerController)this;
            PlrData d = getPlrData(id);
            for (int i = 0; i < 40 && !gameIsOver; i++)
            {
                // Up to 40 houses, each on the first buildable land whose cost, times the turn's
                // multiplier, leaves the reserve intact.
                ServerProperty land = getPlayOptions(id).buildOnLands.Select(l => getLandByID(l)).FirstOrDefault(l => d.money - l.houseCost * housePriceMultiplier >= reserve);
                if (land == null)
                    break;
                spc.handleCommand(id, "build", new BuildRequestCmd(getPropertyIndexByName(land.id)));
            }
        }

        /// <summary>
        /// A robot missing one land of a colour group that a human owns offers cash for it, once per land.
        /// </summary>
        bool robotOffer(int id, int reserve)
        {
            PlrData d = getPlrData(id);
            foreach (ServerProperty want in properties.Where(p => p.type == "land" && p.ownerID > 0 && level(p) == 0 && !d.robotNotOfferAgain.Contains(getPropertyIndexByName(p.id))))
            {
                List<ServerProperty> group = properties.Where(g => g.type == "land" && g.colorID == want.colorID && g != want).ToList();
                int price = want.mortage * 3;
                // The robot must already own every other land of the colour and keep its reserve
                // after paying 3 times the mortgage: 90 for red2.
                if (group.Any(g => g.ownerID != id) || d.money - price < reserve)
                    continue;
                int landID = getPropertyIndexByName(want.id);
                // Set before the offer is sent, so the robot's turn finishes after the answer
                // instead of here.
                robotFinishTurnPending = new RobotFinishTurn(id, landID);
                ((SinglePlayerController)this).handleCommand(id, "offer_trade", new TradeOfferRequestCmd(want.ownerID, price, 0, new int[0], new int[] { landID }));
                return true;
            }
            return false;
        }
    }
}
