/*
 * Names the text opcodes exchanged over the socket and links each one to a packet type.
 * OpCodeToPacketType covers incoming opcodes and OpRequestCodeToPacketType covers request opcodes,
 * each mapping the text to a CLR type. DeserializeCustom takes an incoming opcode and its parsed
 * JSONNode, looks the text up in the lazily built caseNumbers index, and switches to the matching
 * type's static Deserialize. The string fields, both tables and caseNumbers all key on the same
 * opcode text, so that text must match exactly in every place for lookup and parsing to agree. A
 * name with no case yields a bare Message and an error trace.
 */
using SimpleLongJSON;
using System;
using System.Collections.Generic;
using FireSocket.Packets.Incoming;

namespace FireSocket.Packets
{
    /// <summary>
    /// Every member is static. The type initializer runs the field initializers in the order they
    /// appear, so every string field below is assigned before either dictionary that uses it as a
    /// key is built.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// These fields are public static and not readonly. Assigning one later changes code that
        /// reads the field, but not the dictionary keys already added during type initialization.
        /// It also leaves caseNumbers unchanged, because caseNumbers holds literal copies of the
        /// text.
        /// </summary>
        public static string PONG = "pong";
        public static string JOIN_TABLE_RESPONSE = "join table response";
        public static string NEW_TABLE_RESPONSE = "new table response";
        public static string SEARCHING_RESPONSE = "searching";
        /// <summary>
        /// PLAYER_PROCESSED_RESPONSE holds the same text as PLAYER_PROCESSED. Only PLAYER_PROCESSED
        /// is used as a key below. Putting both into one dictionary initializer would make the
        /// second Add throw during type initialization.
        /// </summary>
        public static string PLAYER_PROCESSED_RESPONSE = "player_processed";
        public static string SEAT_OUT_RESPONSE = "seat_out";
        public static string TABLES_RESPONSE = "tables";
        public static string FB_NO_ONLINE_RESPONSE = "facebook_no_online";
        public static string FB_ONLINE_FRIENDS_RESPONSE = "facebook_online_friends";
        public static string FB_GAME_ABORTED_RESPONSE = "fb_game_aborted";
        public static string ACCEPT_FB_GAME_RESPONSE = "accept_new_fb_game";
        public static string ADMIN_MESSAGE = "message";
        public static string ROOM_LOG_MESSAGE = "room_log";
        public static string WATCH_RESPONSE = "watch_response";
        public static string GAME = "game";
        /// <summary>
        /// GAME_STARTING and GAME differ only by the trailing word. They are separate keys, mapped
        /// to GameStartingCmd and Packet, and DeserializeCustom handles only the first (case 79).
        /// </summary>
        public static string GAME_STARTING = "game starting";
        public static string CONNECTION_OVERRIDEN = "overriden";
        /// <summary>
        /// Used as the key for PlayerProcessedCmd in OpCodeToPacketType, and listed in caseNumbers
        /// as 70.
        /// </summary>
        public static string PLAYER_PROCESSED = "player_processed";

        /// <summary>
        /// Opcode text may contain spaces, as here and in the table responses. Lookups compare the
        /// whole string exactly, so "chat room msg" matches caseNumbers entry 34 while
        /// "chat_room_msg" would not.
        /// </summary>
        public static string CHAT_ROOM_MESSAGE = "chat room msg";

        /// <summary>
        /// The three Bluetooth names are keys only in OpRequestCodeToPacketType. They are absent
        /// from OpCodeToPacketType and caseNumbers, so DeserializeCustom sends them to the fallback
        /// Message.
        /// </summary>
        public static string BLUETOOTH_GAME_JOIN = "join_bt_game";
        public static string BLUETOOTH_GAME_STARTING = "bt_game_starting";
        public static string BLUETOOTH_GAME_READY = "bt_game_ready";

        /// <summary>
        /// Keys are compared by their text, not by field name. For example,
        /// PLAYER_BANKRUPCY_RESPONSE and MORTAGE_RESPONSE must keep their exact spelling to match
        /// the literals in caseNumbers (33 and 29).
        /// </summary>
        public static string PLAYERS_INFO_RESPONSE = "players_info";
        public static string USER_JOINED_RESPONSE = "user_joined";
        public static string USER_LEFT_RESPONSE = "user_left";
        public static string JOKE_SOUND = "joke_sound";
        public static string START_RESPONSE = "start";
        public static string TRADE_OVER_RESPONSE = "trade_over";
        public static string PLAYER_BANKRUPCY_RESPONSE = "player_bankrupcy";
        public static string PLAYER_OWNED_LAND_RESPONSE = "player_owned_land";
        public static string GAME_OVER_RESPONSE = "game_over";
        public static string CHOOSE_DICE_PLEASE = "choose_dice_please";
        public static string PLAYER_ROLLED_RESPONSE = "player_rolled";
        /// <summary>
        /// GOTOLAND_RESPONSE and GOTOPRISON_RESPONSE are different opcodes that share a payload
        /// type. Both map to GoToLandCmd in the table, and cases 16 and 17 both call
        /// GoToLandCmd.Deserialize.
        /// </summary>
        public static string GOTOLAND_RESPONSE = "goto_land";
        public static string GOTOPRISON_RESPONSE = "goto_prison";
        public static string MORTAGE_RESPONSE = "mortage_response";
        public static string PLAYER_MORTAGED_RESPONSE = "player_mortaged";
        public static string PLAYER_SOLD_RESPONSE = "player_sold";
        public static string PLAY_OPTIONS_RESPONSE = "play_options";

        /// <summary>
        /// These two strategy opcodes map to StrategyPlayOptions and StrategyCardPlayedCmd and are
        /// handled by cases 63 and 64.
        /// </summary>
        public static string STRATEGY_PLAY_OPTIONS = "strategy_play_options";
        public static string STRATEGY_CARD_PLAYED = "strategy_card_played";

        /// <summary>
        /// OFFER, OFFER_RESPONSE and OFFER_OTHERS_RESPONSE are three distinct keys. Their texts
        /// share a prefix but are compared whole, so each reaches its own case (22, 24, 25).
        /// </summary>
        public static string OFFER_RESPONSE = "offer_response";
        public static string OFFER_OTHERS_RESPONSE = "offer_response_others";
        public static string OFFER = "offer";
        public static string PLAYER_BID_RESPONSE = "player_bid";

        public static string PAY_RENT_RESPONSE = "pay_rent";
        /// <summary>
        /// The field name says turn but the text is "finish_round_please". That text is what
        /// caseNumbers matches to case 15 and FinishTurnCmd.
        /// </summary>
        public static string FINISH_TURN_PLEASE = "finish_round_please";
        public static string BUY_AUCTION_RESPONSE = "buy_auction_please";
        public static string GOBACK_RESPONSE = "go_back";
        public static string CHANCE_RESPONSE = "player_chance_card";
        public static string CHEST_RESPONSE = "player_chest_card";

        public static string UPDATE_PROPERTIES_RESPONSE = "update_properties";
        public static string UPDATE_MONEY_RESPONSE = "update_money";
        public static string RESTORE_PLAYER_RESPONSE = "restore_player";

        /// <summary>
        /// From here down to STRATEGY_CARDS, the names cover turn and special-action opcodes.
        /// STRATEGY_CARDS is not a key in either table and has no caseNumbers entry.
        /// </summary>
        public static string CURRENT_PLR_TURN_RESPONSE = "current_player_turn";
        public static string PLAYER_WHEELED = "player_wheeled";
        public static string PLAYER_SHOOTED = "player_shooted";
        public static string SHOOT_PLEASE = "shoot_please";
        public static string WHEEL_PLEASE = "wheel_please";
        public static string TORNADO_PLEASE = "tornado_please";
        public static string TORNADO = "tornado";
        public static string IMMUNITY = "immunity";
        public static string OLYMPICS_SELECT = "olympics_select";
        public static string OLYMPICS = "olympics";
        public static string LIGHTING_SELECT = "lighting_select";
        public static string LIGHTING = "lighting";
        public static string TRAP_BED_SELECT = "trap_bed_select";
        public static string TRAP_BED = "trap_bed";
        public static string CLEAR_TRAP_BED = "activate_trap_bed";
        public static string STRATEGY_CARDS = "strategy_cards";

        /// <summary>
        /// Many of these response texts share a stem with a request opcode in
        /// OpRequestCodeToPacketType, such as buy_land and buy_land_response. The two tables are
        /// separate dictionaries, so the same text may be a key in both, as joke_sound is.
        /// </summary>
        public static string BID_LAND_RESPONSE = "bid_land_response";
        public static string PLAYER_BUILT = "player_built";
        public static string OFFER_TRADE_RESPONSE = "offer_trade_response";
        public static string GIVE_LAND_RESPONSE = "give_land_response";
        public static string BUY_LAND_RESPONSE = "buy_land_response";
        public static string COMPLETE_ROUND_RESPONSE = "complete_round_response";
        public static string ROLL_DICES_RESPONSE = "roll_dices_response";
        public static string BUILD_RESPONSE = "build_response";
        public static string SELL_RESPONSE = "sell_response";
        public static string WHEEL_RESPONSE = "wheel_response";
        public static string SHOOT_RESPONSE = "shoot_response";
        public static string HIT_RESPONSE = "hit_response";
        public static string IMMUNE_RESPONSE = "immune_response";
        public static string OLYMPICS_RESPONSE = "olympics_response";
        public static string LIGHTING_RESPONSE = "lighting_response";
        public static string TRAP_BED_RESPONSE = "trap_bed_response";
        public static string STRATEGY_RESPONSE = "play_strategy_card_response";
        /// <summary>
        /// CHOOSE_DICE_RESPONSE maps to the base Message type and has no caseNumbers entry.
        /// DeserializeCustom therefore logs the unhandled-parsing error for it and returns an empty
        /// Message.
        /// </summary>
        public static string CHOOSE_DICE_RESPONSE = "choose_dice_response";


        /// <summary>
        /// The collection initializer calls Add for each pair. A repeated key throws
        /// ArgumentException during type initialization, and every later use of Commands would then
        /// fail with TypeInitializationException. If this initializer were moved above the string
        /// fields, those fields would still be null and Add would throw ArgumentNullException.
        /// Shared types are allowed: facebook_no_online and choose_dice_response both give Message,
        /// and game gives Packet. The default comparer is ordinal and case-sensitive.
        /// </summary>
        public static IDictionary<string, Type> OpCodeToPacketType = new Dictionary<string, Type>() 
        {
            {"welcome", typeof(WelcomeMessage) },



		    { GAME_STARTING, typeof(GameStartingCmd)},
		    { PLAYER_PROCESSED, typeof(PlayerProcessedCmd)},
            
            { PONG, typeof(PongCmd) },

            { CONNECTION_OVERRIDEN, typeof(OverridenCmd)},

            { ADMIN_MESSAGE, typeof(AdminMessage) },
            { ROOM_LOG_MESSAGE, typeof(RoomLogMessage) },
            
            { SEAT_OUT_RESPONSE, typeof(SeatOutResponseCmd) },
            
            { SEARCHING_RESPONSE, typeof(SearchingCmd) },
            { ACCEPT_FB_GAME_RESPONSE, typeof(FBGameResponseCmd) },
            { WATCH_RESPONSE, typeof(WatchResponseCmd) },
            { FB_GAME_ABORTED_RESPONSE, typeof(FBGameAbortedCmd) },
            { NEW_TABLE_RESPONSE, typeof(NewTableResponseCmd) },
            { TABLES_RESPONSE, typeof (TablesCmd) },
            { JOIN_TABLE_RESPONSE, typeof (JoinTableResponseCmd) },
            { FB_ONLINE_FRIENDS_RESPONSE, typeof (FBOnlineFriendsCmd) },
            { FB_NO_ONLINE_RESPONSE, typeof (Message) },
            { GAME, typeof (Packet) },
            { "testgame", typeof(TestGameCmd) },
            { PLAYERS_INFO_RESPONSE, typeof (PlayersInfoCmd) },
            { START_RESPONSE, typeof (StartCmd) },
            { CURRENT_PLR_TURN_RESPONSE, typeof (CurrentPlayerCmd) },
            { PLAYER_ROLLED_RESPONSE, typeof (PlayerRolledCmd) },
            { GOTOLAND_RESPONSE, typeof (GoToLandCmd) },
            { GOTOPRISON_RESPONSE, typeof (GoToLandCmd) },
            { BUY_AUCTION_RESPONSE, typeof (BuyAuctionCmd) },
            { PLAY_OPTIONS_RESPONSE, typeof (PlayOptionsCmd) },
            
            { STRATEGY_PLAY_OPTIONS, typeof (StrategyPlayOptions) },
            { STRATEGY_CARD_PLAYED, typeof (StrategyCardPlayedCmd) },

            { FINISH_TURN_PLEASE, typeof (FinishTurnCmd) },
            { UPDATE_MONEY_RESPONSE, typeof (UpdateMoneyCmd) },
            { PAY_RENT_RESPONSE, typeof (PayRentCmd) },
            { CHANCE_RESPONSE, typeof (PlayerChanceCardCmd) },
            { CHEST_RESPONSE, typeof (PlayerChestCardCmd) },
            { UPDATE_PROPERTIES_RESPONSE, typeof (UpdatePropertiesCmd) },
            { PLAYER_OWNED_LAND_RESPONSE, typeof (PlayerOwnedLandCmd) },
            { GOBACK_RESPONSE, typeof (GoBackCmd) },
            { PLAYER_BID_RESPONSE, typeof (PlayerBidCmd) },
            
            
            { OFFER, typeof (OfferCmd)},
            { OFFER_OTHERS_RESPONSE, typeof (OfferOthersCmd)},
            { OFFER_RESPONSE, typeof (OfferResponseCmd)},
            { PLAYER_SOLD_RESPONSE, typeof (PlayerSoldCmd) },
            { PLAYER_MORTAGED_RESPONSE, typeof (PlayerMortagedCmd) },
            { MORTAGE_RESPONSE, typeof (MortageResponseCmd)},
            { GAME_OVER_RESPONSE, typeof (GameOverCmd)},
            { CHOOSE_DICE_PLEASE, typeof (ChooseDicePleaseCmd)},
            { PLAYER_BANKRUPCY_RESPONSE, typeof (PlayerBankrupcyCmd)},
            { TRADE_OVER_RESPONSE, typeof (TradeOverCmd)},
            { RESTORE_PLAYER_RESPONSE, typeof (RestorePlayerCmd)},
            { USER_JOINED_RESPONSE, typeof (UserJoinedCmd)},
                { USER_LEFT_RESPONSE, typeof (UserLeftCmd)},
                { JOKE_SOUND, typeof (JokeCmd)},
				{ CHAT_ROOM_MESSAGE, typeof (ChatRoomCmd) },
				{ PLAYER_BUILT, typeof (PlayerBuiltCmd) },
                { BID_LAND_RESPONSE, typeof (BidLandResponseCmd) },
                { PLAYER_WHEELED, typeof (PlayerWheeled) },
                { PLAYER_SHOOTED, typeof (PlayerShooted) },
                { WHEEL_PLEASE, typeof (WheelPleaseCmd) },
                { SHOOT_PLEASE, typeof (ShootPleaseCmd) },
                { TORNADO_PLEASE, typeof (TornadoPlease) },
                { OLYMPICS_SELECT, typeof (OlympicSelectCmd) },
                { LIGHTING_SELECT, typeof (LightingSelectCmd) },
                { TRAP_BED_SELECT, typeof (TrapBedSelectCmd) },
                { TORNADO, typeof (Tornado) },
                { IMMUNITY, typeof (ImmunityCmd)},
                { OLYMPICS, typeof (OlympicsCmd) },
                { LIGHTING, typeof (LightingCmd) },
                { TRAP_BED, typeof(TrapBedCmd) },
                { CLEAR_TRAP_BED, typeof(ActivateTrapBedCmd) },



                { OFFER_TRADE_RESPONSE, typeof (OfferTradeRespMessageCmd) },
				{ GIVE_LAND_RESPONSE, typeof (GiveLandResponseCmd) },
				{ BUY_LAND_RESPONSE, typeof (BuyLandResponseCmd) },
				{ COMPLETE_ROUND_RESPONSE,typeof (CompleteRoundResponseCmd)},
				{ ROLL_DICES_RESPONSE, typeof (RollDicesResponseCmd)},
				{ BUILD_RESPONSE, typeof (BuildResponseCmd)},
				{ SELL_RESPONSE, typeof (SellResponseCmd)},
                { WHEEL_RESPONSE, typeof (WheelResponseCmd) },
                { SHOOT_RESPONSE, typeof (ShootResponseCmd) },
                { HIT_RESPONSE, typeof (HitResponseCmd) },
                { IMMUNE_RESPONSE, typeof (ImmuneResponseCmd) },
                { OLYMPICS_RESPONSE, typeof (OlympicsResponseCmd) },
                { LIGHTING_RESPONSE, typeof (LightingResponseCmd) },
				{ TRAP_BED_RESPONSE, typeof (TrapBedResponseCmd) },
				{ STRATEGY_RESPONSE, typeof (StrategyPlayResponseCmd) },
				{ CHOOSE_DICE_RESPONSE, typeof (Message) },
            { "chunk_cmd", typeof(ChunkCmd) }
		};

		/// <summary>
		/// The same initializer rules apply here: keys must be unique and non-null, and the
		/// Bluetooth field keys must be assigned before this line runs. The other keys are
		/// literals. Several of them, such as "buy_land" and "joke_sound", share text with
		/// constants or with keys in the incoming table without conflict, because each dictionary
		/// is separate.
		/// </summary>
		public static IDictionary<string, Type> OpRequestCodeToPacketType = new Dictionary<string, Type>()
		{

				// requests
				{ BLUETOOTH_GAME_READY, typeof(BluetoothGameReady) },
				{ BLUETOOTH_GAME_JOIN, typeof(JoinBluetoothGame) },
				{ BLUETOOTH_GAME_STARTING, typeof(BluetoothGameStarting) },
				{ "complete_round", typeof(CompleteRoundRequestCmd) },
				{ "room_message", typeof(ChatRoomRequestCmd) },
				{ "buy_land", typeof(BuyLandRequestCmd) },
                { "bid_land", typeof(BidLandRequestCmd) },
				{ "give_land", typeof (GiveLandRequestCmd) },
				{ "escape_jail", typeof(JailEscapeRequestCmd) },
				{ "roll_dices_request", typeof(RollDicesRequestCmd) },
				{ "build", typeof(BuildRequestCmd) },
				{ "sell", typeof(SellRequestCmd) },
				{ "mortage_unmortage", typeof(MortageRequestCmd) },
				{ "travel", typeof (TravelRequestCmd) },
                { "joke_sound", typeof (JokeRequestCmd) },
				{ "offer_trade", typeof(TradeOfferRequestCmd) },
				{ "trade_response", typeof(TradeAnswerRequestCmd) },
                { "choose_dice", typeof(ChooseDiceRequestCmd) },
                { "wheel", typeof(WheelRequest) },
                { "shoot", typeof(ShootRequest) },
                { "hit", typeof(HitRequestCmd) },
                { "immune_request", typeof(ImmuneRequestCmd) },
                { "olympics_request", typeof(OlympicsRequestCmd) },
                { "lighting_request", typeof(LightingRequestCmd) },
                { "trap_bed_request", typeof(TrapBedRequestCmd) },
                { "play_strategy_card", typeof(PlayStrategyCardRequestCmd) }
		};

        /// <summary>
        /// Maps each opcode the switch handles to its case number. It stays null until the first
        /// DeserializeCustom call with a non-null name. It holds 82 entries numbered 0 to 81, which
        /// matches the capacity given, so filling it never resizes. The keys are literals rather
        /// than the fields above.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, int> caseNumbers;
        /// <summary>
        /// The node is handed unchanged to the chosen type's static Deserialize, and whatever that
        /// returns is returned as the Message. Every other path returns a newly created Message.
        /// </summary>
        public static Message DeserializeCustom(string cmdName, JSONNode node)
        {
            // A null name skips both the lazy build and the lookup, since TryGetValue throws on a
            // null key. Control goes straight to the fallback. There, concatenating null yields
            // trace text that ends in "for ".
            if (cmdName != null)
            {
                // Built once, on the first call that reaches this point; later calls reuse it.
                // Each number has meaning only together with the matching switch case. Adding an
                // opcode needs both an entry here and a case with the same number, or the call
                // lands in default and falls back.
                if(caseNumbers == null)
                caseNumbers = new Dictionary<string, int>(82)
                {
                    {"players_info", 0},
                    {"start", 1},
                    {"update_properties", 2},
                    {"current_player_turn", 3},
                    {"player_rolled", 4},
                    {"play_options", 5},
                    {"roll_dices_response", 6},
                    {"complete_round_response", 7},
                    {"buy_land_response", 8},
                    {"buy_auction_please", 9},
                    {"pay_rent", 10},
                    {"update_money", 11},
                    {"player_owned_land", 12},
                    {"player_chest_card", 13},
                    {"player_chance_card", 14},
                    {"finish_round_please", 15},
                    {"goto_land", 16},
                    {"goto_prison", 17},
                    {"go_back", 18},
                    {"player_bid", 19},
                    {"bid_land_response", 20},
                    {"give_land_response", 21},
                    {"offer", 22},
                    {"trade_over", 23},
                    {"offer_response", 24},
                    {"offer_response_others", 25},
                    {"offer_trade_response", 26},
                    {"build_response", 27},
                    {"sell_response", 28},
                    {"mortage_response", 29},
                    {"player_built", 30},
                    {"player_sold", 31},
                    {"player_mortaged", 32},
                    {"player_bankrupcy", 33},
                    {"chat room msg", 34},
                    {"game_over", 35},
                    {"choose_dice_please", 36},
                    {"restore_player", 37},
                    {"user_left", 38},
                    {"user_joined", 39},
                    {"joke_sound", 40},
                    {"player_wheeled", 41},
                    {"player_shooted", 42},
                    {"wheel_response", 43},
                    {"shoot_response", 44},
                    {"wheel_please", 45},
                    {"shoot_please", 46},
                    {"tornado_please", 47},
                    {"tornado", 48},
                    {"hit_response", 49},
                    {"immune_response", 50},
                    {"olympics_select", 51},
                    {"olympics", 52},
                    {"olympics_response", 53},
                    {"lighting_select", 54},
                    {"lighting", 55},
                    {"lighting_response", 56},
                    {"trap_bed_select", 57},
                    {"trap_bed", 58},
                    {"trap_bed_response", 59},
                    {"play_strategy_card_response", 60},
                    {"activate_trap_bed", 61},
                    {"immunity", 62},
                    {"strategy_play_options", 63},
                    {"strategy_card_played", 64},
                    {"chunk_cmd", 65},
                    {"pong", 66},
                    {"join table response", 67},
                    {"new table response", 68},
                    {"searching", 69},
                    {"player_processed", 70},
                    {"seat_out", 71},
                    {"tables", 72},
                    {"facebook_no_online", 73},
                    {"facebook_online_friends", 74},
                    {"fb_game_aborted", 75},
                    {"accept_new_fb_game", 76},
                    {"message", 77},
                    {"room_log", 78},
                    {"game starting", 79},
                    {"watch_response", 80},
                    {"overriden", 81}
                };
                // Receives the index from TryGetValue. It is used only when the lookup succeeds.
                int caseNumber;
                // The dictionary uses the default ordinal, case-sensitive comparer, so "Start" or
                // "start " misses. A miss skips the switch and reaches the fallback.
                if(caseNumbers.TryGetValue(cmdName, out caseNumber)){
                    
                // Worked trace: "goto_prison" finds 17 in caseNumbers, so the switch returns
                // GoToLandCmd.Deserialize(node). "choose_dice_response" is not a key, so the
                // switch never runs.
                switch (caseNumber)
                {
                    // Cases 0 to 60 follow the order of the caseNumbers literals. Each one returns
                    // at once, so no case falls through to the next.
                    case 0:
                        return PlayersInfoCmd.Deserialize(node);
                    case 1:
                        return StartCmd.Deserialize(node);
                    case 2:
                        return UpdatePropertiesCmd.Deserialize(node);
                    case 3:
                        return CurrentPlayerCmd.Deserialize(node);
                    case 4:
                        return PlayerRolledCmd.Deserialize(node);

                    case 5:
                        return PlayOptionsCmd.Deserialize(node);

                    case 6:
                        return RollDicesResponseCmd.Deserialize(node); 
                    case 7:
                        return CompleteRoundResponseCmd.Deserialize(node);
                    case 8:
                        return BuyLandResponseCmd.Deserialize(node);
                    case 9:
                        return BuyAuctionCmd.Deserialize(node);

                    case 10:
                        return PayRentCmd.Deserialize(node); 
                    case 11:
                        return UpdateMoneyCmd.Deserialize(node);
                    case 12:
                        return PlayerOwnedLandCmd.Deserialize(node);
                    case 13:

                        return PlayerChestCardCmd.Deserialize(node);
                    case 14:
                        return PlayerChanceCardCmd.Deserialize(node);
                    case 15:
                        return FinishTurnCmd.Deserialize(node);
                    case 16:
                        return GoToLandCmd.Deserialize(node);
                    // Reuses the same parser as case 16. The caller gets a GoToLandCmd with no
                    // marker of which of the two opcodes produced it.
                    case 17:
                        return GoToLandCmd.Deserialize(node);
                    case 18:
                        return GoBackCmd.Deserialize(node);

                    case 19:
                        return PlayerBidCmd.Deserialize(node); 
                    case 20:
                        return BidLandResponseCmd.Deserialize(node);
                    case 21:
                        return GiveLandResponseCmd.Deserialize(node);
                    case 22:
                        return OfferCmd.Deserialize(node);
                    case 23:
                        return TradeOverCmd.Deserialize(node);

                    case 24: 
                        return OfferResponseCmd.Deserialize(node);
                    case 25:
                        return OfferOthersCmd.Deserialize(node);
                    case 26:
                        return OfferTradeRespMessageCmd.Deserialize(node);
                    case 27:
                        return BuildResponseCmd.Deserialize(node);

                    case 28: 
                        return SellResponseCmd.Deserialize(node);
                    case 29:
                        return MortageResponseCmd.Deserialize(node);
                    case 30:
                        return PlayerBuiltCmd.Deserialize(node);
                    case 31:
                        return PlayerSoldCmd.Deserialize(node);

                    case 32: 
                        return PlayerMortagedCmd.Deserialize(node);
                    case 33:
                        return PlayerBankrupcyCmd.Deserialize(node);
                    case 34:
                        return ChatRoomCmd.Deserialize(node);
                    case 35:
                        return GameOverCmd.Deserialize(node);

                    case 36: 
                        return ChooseDicePleaseCmd.Deserialize(node);
                    case 37:
                        return RestorePlayerCmd.Deserialize(node);
                    case 38:
                        return UserLeftCmd.Deserialize(node);
                    case 39:
                        return UserJoinedCmd.Deserialize(node);


                    case 40: 
                        return JokeCmd.Deserialize(node);
                    case 41:
                        return PlayerWheeled.Deserialize(node);
                    case 42:
                        return PlayerShooted.Deserialize(node);
                    case 43:

                        return WheelResponseCmd.Deserialize(node);


                    case 44:
                        return ShootResponseCmd.Deserialize(node);
                    case 45:
                        return WheelPleaseCmd.Deserialize(node);
                    case 46:
                        return ShootPleaseCmd.Deserialize(node);
                    case 47:
                        return TornadoPlease.Deserialize(node);
                    case 48:
                        return Tornado.Deserialize(node);

                    case 49:
                        return HitResponseCmd.Deserialize(node);
                    case 50:
                        return ImmuneResponseCmd.Deserialize(node);
                    case 51:
                        return OlympicSelectCmd.Deserialize(node);
                    case 52:

                        return OlympicsCmd.Deserialize(node);


                    case 53:
                        return OlympicsResponseCmd.Deserialize(node);
                    case 54:
                        return LightingSelectCmd.Deserialize(node);
                    case 55:
                        return LightingCmd.Deserialize(node);

                    case 56:
                        return LightingResponseCmd.Deserialize(node);
                    case 57:
                        return TrapBedSelectCmd.Deserialize(node);
                    case 58:
                        return TrapBedCmd.Deserialize(node);
                    case 59:
                        return TrapBedResponseCmd.Deserialize(node);
                    case 60:
                        return StrategyPlayResponseCmd.Deserialize(node);

                    //clear trap bed
                    case 61:
                        // The opcode text is "activate_trap_bed", reached through caseNumbers
                        // entry 61. The constant for it is named CLEAR_TRAP_BED.
                        return ActivateTrapBedCmd.Deserialize(node);
                    //immunity
                    case 62:
                        return ImmunityCmd.Deserialize(node);
                    //strategy
                    case 63:
                        return StrategyPlayOptions.Deserialize(node);
                    
                    case 64:
                        return StrategyCardPlayedCmd.Deserialize(node);
                    //fb chunk response
                    case 65:
                        // "chunk_cmd" is a literal key here, in caseNumbers and in
                        // OpCodeToPacketType, and no string field holds it.
                        return ChunkCmd.Deserialize(node);

                    case 66:
                        return PongCmd.Deserialize(node);
                    case 67:
                        return JoinTableResponseCmd.Deserialize(node);
                    case 68:
                        return NewTableResponseCmd.Deserialize(node);
                    case 69:
                        return SearchingCmd.Deserialize(node);
                    case 70:
                        return PlayerProcessedCmd.Deserialize(node);
                    case 71:
                        return SeatOutResponseCmd.Deserialize(node);
                    case 72:
                        return TablesCmd.Deserialize(node);
                    // The payload is not read. The result is an empty Message, in line with
                    // facebook_no_online mapping to the base Message type in OpCodeToPacketType.
                    case 73: return new Message();
                    case 74: return FBOnlineFriendsCmd.Deserialize(node);
                    case 75: return FBGameAbortedCmd.Deserialize(node);
                    case 76: return FBGameResponseCmd.Deserialize(node);
                    case 77: return AdminMessage.Deserialize(node);
                    case 78: return RoomLogMessage.Deserialize(node);
                    case 79: return GameStartingCmd.Deserialize(node);
                    case 80: return WatchResponseCmd.Deserialize(node);
                    case 81: return OverridenCmd.Deserialize(node);
                    // Reached only when caseNumbers holds a number that has no case. Every number
                    // from 0 to 81 has a case, so break leads to the fallback only if the two
                    // lists drift apart.
                    default:
                        break;
                }
                        }
            }
            
            // The fallback serves null names, names missing from caseNumbers such as "welcome",
            // "game", "testgame" and "choose_dice_response", and the default case. Callers still
            // get a non-null Message.
            Message msg = new Message();

            // The trace includes the opcode text, so an unknown or misspelled opcode shows up in
            // the log while parsing carries on.
            Utils.trace("[ERROR]Unhandled custom parsing for " + cmdName);

            return msg;
        }
    }
}
