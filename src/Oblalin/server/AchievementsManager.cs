/*
 * Turns game events into achievement progress through one lazily created shared instance that owns
 * the list of every achievement. gameStarted records the mode, the player count, the start time
 * and whether every robot is at level 2. The handlers called during and after play read that
 * state, so gameStarted has to run first in each game. Pass-to-player and bluetooth games are
 * ignored, and solo games count only against hard robots. Progress lives in PlayerPrefs under each
 * achievement id, with extra "_completed" flags that stop counted achievements from completing
 * twice. tryGiveCoins sends pending bonus coins to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using Oblalin.Server;
using Oblalin.Model;

namespace Oblalin.server {
    public class AchievementsManager  {

        /// <summary>
        /// The shared instance, created on the first call to getInstance.
        /// </summary>
        private static AchievementsManager instance;

        /// <summary>
        /// Empty until gameStarted sets it. The per-event handlers compare it with the
        /// single-player and multiplayer constants before doing anything.
        /// </summary>
        private string mode = string.Empty;
        private int numPlayers = 2;
        /// <summary>
        /// Set by gameStarted. gameOver subtracts it from the current time to decide the timed
        /// achievements.
        /// </summary>
        private System.DateTime timeStarted;
        private System.Action<List<Achievement>> steamDataReceived;

        /// <summary>
        /// True only when every entry in SinglePlayerServer.robotLevels was 2 at the last counted
        /// game start.
        /// </summary>
        private bool isHardRobots = true;

        public bool steamStatsLoaded;

        /// <summary>
        /// Number of achievements whose state has reached completedState, set by
        /// refreshNumCompletedAchievements.
        /// </summary>
        public int numCompletedAchievements;
        public int numTotalAchievements;

        /// <summary>
        /// Sum of xp over achievements whose saved value reaches their target, recomputed on each
        /// getLocalAchievements call.
        /// </summary>
        public int totalXP;

        private List<Achievement> allAchievements;

        /// <summary>
        /// Callbacks are built once and cached in static fields, so every coin request reuses the
        /// same delegate objects.
        /// </summary>
        private static WWWClient.FinishedDelegate onCoinsReloaded;
        private static WWWClient.FinishedDelegate onCoinsReloadFailed;

        public AchievementsManager () {
            // Each id is also the PlayerPrefs key for that achievement's state. completedState
            // defaults to 1, so an entry without it completes on its first complete call. Counted
            // entries need more steps: win_30_solo_games completes once its state reaches 30.
            allAchievements = new List<Achievement>(){ 

                new Achievement("win_online_game", xp: 100 ),
                new Achievement("rent_500", xp: 100, completedState: 1),
                new Achievement("rent_1400", xp: 200, completedState: 1),
                new Achievement("win_4people_online_game", xp: 200, completedState: 1),
                new Achievement("get_all_stations_online", xp: 300, completedState: 1),
                new Achievement("gotojail_5_times_in_game", xp: 300, completedState: 1),
                new Achievement("save_80_percent_in_auction", xp: 250, completedState: 1),

                new Achievement("win_1_solo_vs_3_hard_robots", xp:200),
                new Achievement("win_10_solo_vs_3_hard_robots", xp:400, completedState: 10),
                new Achievement("win_30_solo_games", xp: 500, completedState: 30),

                new Achievement("win_3_online_inarow", xp:500, completedState: 3),
                new Achievement("win_10_online_inarow", xp:3500, completedState: 10),
                new Achievement("win_3_solo_inarow", xp:300, completedState: 3),
                new Achievement("win_10_solo_inarow", xp:1000, completedState: 10),

                new Achievement("win_20_online_games", xp:500, completedState: 20),
                new Achievement("win_50_online_games", xp:1400, completedState:50),
                new Achievement("win_100_online_games", xp:3500, completedState:100),
                new Achievement("monopoly_2_colors", xp:250),
                new Achievement("monopoly_3_colors", xp:300),
                new Achievement("monopoly_4_colors", xp:500),
                new Achievement("monopoly_5_colors", xp:900),
                new Achievement("monopoly_6_colors", xp:1500),
                new Achievement("monopoly_7_colors", xp:2500),
                new Achievement("monopoly_8_colors", xp:3500),
                new Achievement("build_20_houses", xp:250),
                new Achievement("build_25_houses", xp:500),
                new Achievement("build_5_hotels", xp:250),
                new Achievement("build_7_hotels", xp:1000),
                new Achievement("win_4players_solo_in_20_min", xp:400),
                new Achievement("win_4players_online_in_20_min", xp:700),
                new Achievement("win_4players_online_in_10_min", xp:3000),
                new Achievement("win_online_over_10000_dollar", xp:1200)
            };
        }

        /// <summary>
        /// Builds the instance and runs init on the first call only. Later calls return the same
        /// object.
        /// </summary>
        public static AchievementsManager getInstance() {
            if (instance == null) {
                instance = new AchievementsManager();
                instance.init();
            }
            return instance;
        }

        private void init() {

            // Fixed after construction because the list is never added to.
            numTotalAchievements = allAchievements.Count;
        }

        /// <summary>
        /// Reloads every state from PlayerPrefs, using defaultState when the key is missing, and
        /// sums the xp of those whose saved value reaches the target. It returns the shared list,
        /// so callers get the same Achievement objects this class keeps using.
        /// </summary>
        private List<Achievement> getLocalAchievements() {

            int completedXP = 0;

            foreach (Achievement a in allAchievements)
            {
                a.state = PlayerPrefs.GetInt(a.id, a.defaultState);
                if (a.isStorageCompleted())
                {
                    completedXP += a.xp;
                }
            }

            totalXP = completedXP;

            return allAchievements;
        }


        /// <summary>
        /// Outside steam, this writes the raw state under the achievement id. gameStarted uses it
        /// to reset streak counters to 0.
        /// </summary>
        private void setAchievement(string id, int state) {
            if (Config.OS == "steam") {

            } else {
                PlayerPrefs.SetInt(id, state);
            }
        }

        private void incrementGlobalSteamStats(string id) {
        }

        /// <summary>
        /// Only when Config.OS is not "steam" does this reload the states, refresh the completed
        /// count and call onComplete with the shared list. A null onComplete is allowed.
        /// </summary>
        public void requestAchievements(System.Action<List<Achievement>> onComplete) {

            if (Config.OS != "steam") {

                List<Achievement> allAchievements = getLocalAchievements();
                refreshNumCompletedAchievements();

                if (onComplete != null) {
                    onComplete(allAchievements);
                }

            }
        }

        /// <summary>
        /// Reloads from storage first, so the in-memory isCompleted check agrees with the saved
        /// values here.
        /// </summary>
        public void refreshNumCompletedAchievements() {

            List<Achievement> allAchievements = getLocalAchievements();

            int num = 0;
            foreach (Achievement a in allAchievements) {
                if (a.isCompleted()) {
                    num++;
                }
            }

            numCompletedAchievements = num;
        }

        /// <summary>
        /// Returns before any field is touched, so mode, player count and start time stay as they
        /// were for pass-to-player and bluetooth games.
        /// </summary>
        public void gameStarted(string mode, int numPlayers) {

            if (mode == ModelLocator.PASS_TO_PLAYER
                || mode == ModelLocator.BLUETOOTH) {
                return;
            }

            this.mode = mode;
            this.numPlayers = numPlayers;
            this.timeStarted = System.DateTime.Now;

            isHardRobots = true;
            // A single robot whose level is not 2 clears the flag. An empty robotLevels leaves it
            // true.
            foreach (int level in SinglePlayerServer.robotLevels)
            {
                if (level != 2)
                {
                    isHardRobots = false;
                }
            }

            // The jail count is kept per game in memory only. It is reset to its default without
            // reading storage, which is why false is passed.
            Achievement a = getAchievementByID("gotojail_5_times_in_game", false);
            a.state = a.defaultState;

            // A flag still at 1 means the last solo game started but ended without a hard-robot
            // solo win, since only that path clears it. Both solo streaks then start again from 0.
            if (PlayerPrefs.GetInt("IncompleteSoloGame", 0) == 1) {
                if (mode == ModelLocator.SINGLE_PLAYER) {
                    
                    setAchievement("win_3_solo_inarow", 0);
                    setAchievement("win_10_solo_inarow", 0);
                }
            }

            // Same rule for online streaks: the flag is cleared only by an online win in gameOver.
            if (PlayerPrefs.GetInt("IncompleteOnlineGame", 0) == 1) {
                if (mode == ModelLocator.MULTIPLAYER) {
                    
                    setAchievement("win_3_online_inarow", 0);
                    setAchievement("win_10_online_inarow", 0);
                }
            }

            // Marks this game as started but unfinished. A qualifying win clears the flag before
            // the next game start checks it.
            if (mode == ModelLocator.SINGLE_PLAYER) {
                PlayerPrefs.SetInt("IncompleteSoloGame", 1);
            } else if (mode == ModelLocator.MULTIPLAYER) {
                PlayerPrefs.SetInt("IncompleteOnlineGame", 1);
            }
        }

        /// <summary>
        /// The whole body runs inside a try block, so an exception from a missing id or missing
        /// data is traced and the remaining checks are skipped.
        /// </summary>
        public void gameOver(bool iWinner, int winnerMoney) {

            try
            { 
                if ((mode == ModelLocator.PASS_TO_PLAYER || mode == ModelLocator.BLUETOOTH))
                {
                    return;
                }

                // Only the Minutes and Hours parts of the span are checked. For example, 9 min 50
                // s gives Minutes 9 and completes the 10-minute achievement, while 15 minutes
                // falls to the 20-minute branch.
                System.TimeSpan dif = System.DateTime.Now - timeStarted;
                Achievement ach = null;

                // At most one of the three timed achievements is chosen per game. It is completed
                // without checking storage, so every qualifying win calls complete again and adds
                // its xp again.
                if (iWinner && dif.Minutes <= 10 && dif.Hours == 0 && numPlayers == 4 && mode == ModelLocator.MULTIPLAYER)
                {
                    ach = getAchievementByID("win_4players_online_in_10_min");

                }
                else if (iWinner && dif.Minutes <= 20 && dif.Hours == 0 && numPlayers == 4 && mode == ModelLocator.MULTIPLAYER)
                {
                    ach = getAchievementByID("win_4players_online_in_20_min");

                }
                else if (iWinner && dif.Minutes <= 20 && dif.Hours == 0 && numPlayers == 4 && mode == ModelLocator.SINGLE_PLAYER)
                {
                    ach = getAchievementByID("win_4players_solo_in_20_min");
                }

                if (ach != null)
                {
                    ach.complete();
                }

                if (mode == ModelLocator.MULTIPLAYER && iWinner)
                {

                    if (Config.OS == "steam")
                    {

                        incrementGlobalSteamStats("online_wins");

                    }
                    else
                    {
                        // The single-win achievement completes only while it is not yet saved as
                        // completed.
                        Achievement ach_win_1_online = getAchievementByID("win_online_game");
                        if (!ach_win_1_online.isStorageCompleted())
                        {
                            ach_win_1_online.complete();
                        }
                    }

                    if (Config.OS != "steam") {

                        // getAchievementByID reloads the saved count, and each count is then
                        // raised by one and flushed right away. All three counters grow with every
                        // online win.
                        Achievement ach_win_20_games = getAchievementByID("win_20_online_games");
                        ach_win_20_games.state++;
                        ach_win_20_games.flush();

                        Achievement ach_win_50_games = getAchievementByID("win_50_online_games");
                        ach_win_50_games.state++;
                        ach_win_50_games.flush();

                        Achievement ach_win_100_games = getAchievementByID("win_100_online_games");
                        ach_win_100_games.state++;
                        ach_win_100_games.flush();

                        // The "_completed" flag makes complete, and its xp, run once even though
                        // the count keeps climbing past the target. For example, a saved 19
                        // becomes 20, isCompleted turns true, the flag is set, and complete writes
                        // 20.
                        if (!(PlayerPrefs.GetInt("win_20_online_games_completed", 0) == 1))
                        {
                            if (ach_win_20_games.isCompleted())
                            {
                                PlayerPrefs.SetInt("win_20_online_games_completed", 1);
                                // Saves the flag to disk before complete runs.
                                PlayerPrefs.Save();
                                ach_win_20_games.complete();
                            }
                        }

                        if (!(PlayerPrefs.GetInt("win_50_online_games_completed", 0) == 1))
                        {
                            if (ach_win_50_games.isCompleted())
                            {
                                PlayerPrefs.SetInt("win_50_online_games_completed", 1);
                                PlayerPrefs.Save();
                                ach_win_50_games.complete();
                            }
                        }

                        if (!(PlayerPrefs.GetInt("win_100_online_games_completed", 0) == 1))
                        {
                            if (ach_win_100_games.isCompleted())
                            {
                                PlayerPrefs.SetInt("win_100_online_games_completed", 1);
                                PlayerPrefs.Save();
                                ach_win_100_games.complete();
                            }
                        }

                    }

                    // Completes once, the first time a 4-player online game is won.
                    Achievement ach_4_players_online_game = getAchievementByID("win_4people_online_game");
                    if (!ach_4_players_online_game.isStorageCompleted() && numPlayers == 4)
                    {
                        ach_4_players_online_game.complete();
                    }

                    // winnerMoney is the winner's final money. At 10,000 or more, the achievement
                    // completes once.
                    if (winnerMoney >= 10000)
                    {
                        Achievement ach_10000 = getAchievementByID("win_online_over_10000_dollar");
                        if (!ach_10000.isStorageCompleted())
                        {
                            ach_10000.complete();
                        }
                    }

                    // Clearing the flag marks this online game as won, so the next gameStarted
                    // keeps the online streaks.
                    PlayerPrefs.SetInt("IncompleteOnlineGame", 0);

                    if (Config.OS == "steam")
                    {

                        incrementGlobalSteamStats("online_wins_inarow");

                    }
                    else
                    {
                        // The streak grows by one per online win and is reset to 0 by gameStarted
                        // after an online game that was not won. Three wins in a row bring it to 3
                        // and complete it.
                        Achievement ach_win_3 = getAchievementByID("win_3_online_inarow");
                        ach_win_3.state++;
                        ach_win_3.flush();

                        // GetInt without a default returns 0 for a missing key, so an unset flag
                        // counts as not yet completed.
                        if (!(PlayerPrefs.GetInt("win_3_online_inarow_completed") == 1))
                        {
                            if (ach_win_3.isCompleted())
                            {
                                PlayerPrefs.SetInt("win_3_online_inarow_completed", 1);
                                PlayerPrefs.Save();
                                ach_win_3.complete();
                            }
                        }

                        Achievement ach_win_10 = getAchievementByID("win_10_online_inarow");
                        ach_win_10.state++;
                        ach_win_10.flush();

                        if (!(PlayerPrefs.GetInt("win_10_online_inarow_completed") == 1))
                        {
                            if (ach_win_10.isCompleted())
                            {
                                PlayerPrefs.SetInt("win_10_online_inarow_completed", 1);
                                PlayerPrefs.Save();
                                ach_win_10.complete();
                            }
                        }
                    }
                }
                else if (mode == ModelLocator.SINGLE_PLAYER)
                {
                    // Solo progress counts only when this player wins and every robot was hard.
                    if (iWinner && isHardRobots)
                    {
                        // The single-game hard-robot achievement also needs 4 players. The
                        // counters below count any hard-robot solo win, whatever the player count.
                        if (numPlayers == 4)
                        {
                            Achievement ach_1_vs_3_hard = getAchievementByID("win_1_solo_vs_3_hard_robots");
                            if (!ach_1_vs_3_hard.isStorageCompleted())
                            {
                                ach_1_vs_3_hard.complete();
                            }
                        }

                        if (Config.OS == "steam")
                        {

                            incrementGlobalSteamStats("solo_wins_vs_hard_robots");

                        }
                        else
                        {


                            Achievement ach_10_vs_3_hard = getAchievementByID("win_10_solo_vs_3_hard_robots");
                            ach_10_vs_3_hard.state++;
                            ach_10_vs_3_hard.flush();

                            if (!(PlayerPrefs.GetInt("win_10_solo_vs_3_hard_robots_completed", 0) == 1))
                            {
                                if (ach_10_vs_3_hard.isCompleted())
                                {
                                    PlayerPrefs.SetInt("win_10_solo_vs_3_hard_robots_completed", 1);
                                    PlayerPrefs.Save();
                                    ach_10_vs_3_hard.complete();
                                }
                            }
                            Achievement ach_30_solo_games = getAchievementByID("win_30_solo_games");
                            ach_30_solo_games.state++;
                            ach_30_solo_games.flush();

                            if (!(PlayerPrefs.GetInt("win_30_solo_games_completed", 0) == 1))
                            {
                                if (ach_30_solo_games.isCompleted())
                                {
                                    PlayerPrefs.SetInt("win_30_solo_games_completed", 1);
                                    PlayerPrefs.Save();
                                    ach_30_solo_games.complete();
                                }
                            }
                        }

                        // Marks the solo game as won, so the next gameStarted keeps the solo
                        // streaks.
                        PlayerPrefs.SetInt("IncompleteSoloGame", 0);

                        if (Config.OS == "steam")
                        {

                            incrementGlobalSteamStats("solo_wins_inarow");

                        }
                        else
                        {
                            // Solo streaks work like the online ones: 3 or 10 hard-robot wins with
                            // no unfinished solo game in between.
                            Achievement ach_3_solo = getAchievementByID("win_3_solo_inarow");
                            ach_3_solo.state++;
                            ach_3_solo.flush();

                            if (!(PlayerPrefs.GetInt("win_3_solo_inarow_completed", 0) == 1))
                            {
                                if (ach_3_solo.isCompleted())
                                {
                                    PlayerPrefs.SetInt("win_3_solo_inarow_completed", 1);
                                    PlayerPrefs.Save();
                                    ach_3_solo.complete();
                                }
                            }


                            Achievement ach_10_solo = getAchievementByID("win_10_solo_inarow");
                            ach_10_solo.state++;
                            ach_10_solo.flush();

                            if (!(PlayerPrefs.GetInt("win_10_solo_inarow_completed", 0) == 1))
                            {
                                if (ach_10_solo.isCompleted())
                                {
                                    PlayerPrefs.SetInt("win_10_solo_inarow_completed", 1);
                                    PlayerPrefs.Save();
                                    ach_10_solo.complete();
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #3: " + er.Message);
            }
        }

        /// <summary>
        /// Finds an achievement by a linear search on id and returns null for an unknown id. With
        /// loadStateFromStorage true, and outside steam, the in-memory state is first replaced by
        /// the saved value. false keeps the in-memory counter, which the per-game jail count relies
        /// on.
        /// </summary>
        public Achievement getAchievementByID(string id, bool loadStateFromStorage = true) {
            foreach (Achievement a in allAchievements) {
                if (a.id == id) {

                    if (loadStateFromStorage)
                    {
                        if (Config.OS != "steam")
                        {
                            a.state = PlayerPrefs.GetInt(a.id, a.defaultState);
                        }
                    }
                    return a;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts trips to jail in memory for the current game. Solo games count only against hard
        /// robots.
        /// </summary>
        public void gotoJail() {

            try
            { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !isHardRobots)
                {
                    return;
                }

                Achievement a = getAchievementByID("gotojail_5_times_in_game", false);
                // The count is never flushed. It lives only until gameStarted resets it.
                a.state++;

                // The fifth trip in one game completes the achievement, unless it is already saved
                // as completed. Trips after that do not call complete again.
                if (a.state >= 5 && !a.isStorageCompleted())
                {
                    a.complete();
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #3: " + er.Message);
            }
        }

        /// <summary>
        /// Checks one rent payment, and at most one achievement completes per call. For example,
        /// rent of 1,500 completes rent_1400 if it is not yet saved. If rent_1400 is already saved,
        /// rent_500 is tried instead.
        /// </summary>
        public void rentReceived(int rent) {

            try
            { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !this.isHardRobots)
                {
                    return;
                }

                Achievement ach500 = getAchievementByID("rent_500");
                Achievement ach1400 = getAchievementByID("rent_1400");

                if (rent >= 1400 && !ach1400.isStorageCompleted())
                {
                    ach1400.complete();

                }
                else if (rent >= 500 && !ach500.isStorageCompleted())
                {
                    ach500.complete();
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception: " + er.Message);
            }
        }

        /// <summary>
        /// Completes the achievement once no station card in the list belongs to another player.
        /// Null entries are skipped.
        /// </summary>
        public void checkStations(List<CardVO> allCards) {

            try
            { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !this.isHardRobots)
                {
                    return;
                }

                Achievement ach = getAchievementByID("get_all_stations_online");
                if (ach.isStorageCompleted())
                {
                    return;
                }

                bool hasMissingStation = false;
                foreach (CardVO card in allCards)
                {
                    // A single station owned by someone other than this player is enough to block
                    // completion.
                    if (card != null && card.type == "station" && card.ownerID != ModelLocator.getInstance().selfPlayerInfo.id)
                    {
                        hasMissingStation = true;
                    }
                }

                if (!hasMissingStation)
                {
                    ach.complete();
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #2: " + er.Message);
            }
        }

        /// <summary>
        /// Counts completed colour groups owned by this player and completes only the tier that
        /// matches the count exactly. For example, 3 groups can complete only monopoly_3_colors.
        /// Lower tiers are not awarded on the way up.
        /// </summary>
        public void checkColorMonopoly(List<CardVO> allCards) {

                try
                { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !this.isHardRobots)
                {
                    return;
                }


                int numNeighbourhoods = getNumNeighbourhoods(allCards.ToArray());

                Achievement ach8 = getAchievementByID("monopoly_8_colors");
                Achievement ach7 = getAchievementByID("monopoly_7_colors");
                Achievement ach6 = getAchievementByID("monopoly_6_colors");
                Achievement ach5 = getAchievementByID("monopoly_5_colors");
                Achievement ach4 = getAchievementByID("monopoly_4_colors");
                Achievement ach3 = getAchievementByID("monopoly_3_colors");
                Achievement ach2 = getAchievementByID("monopoly_2_colors");

                if (!ach8.isStorageCompleted() && numNeighbourhoods == 8)
                {
                    ach8.complete();
                }
                else if (!ach7.isStorageCompleted() && numNeighbourhoods == 7)
                {
                    ach7.complete();
                }
                else if (!ach6.isStorageCompleted() && numNeighbourhoods == 6)
                {
                    ach6.complete();
                }
                else if (!ach5.isStorageCompleted() && numNeighbourhoods == 5)
                {
                    ach5.complete();
                }
                else if (!ach4.isStorageCompleted() && numNeighbourhoods == 4)
                {
                    ach4.complete();
                }
                else if (!ach3.isStorageCompleted() && numNeighbourhoods == 3)
                {
                    ach3.complete();
                }
                else if (!ach2.isStorageCompleted() && numNeighbourhoods == 2)
                {
                    ach2.complete();
                }
            }
                catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #3: " + er.Message);
            }
        }

        /// <summary>
        /// Adds up the houses and hotels on this player's own land. Hotels are checked before
        /// houses, and at most one achievement completes per call.
        /// </summary>
        public void checkHousesHotels(List<CardVO> allCards) {

            try
            { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !this.isHardRobots)
                {
                    return;
                }

                int numHouses = 0;
                int numHotels = 0;

                foreach (CardVO card in allCards)
                {
                    if (card != null && card.type == "land" && card.ownerID == ModelLocator.getInstance().selfPlayerInfo.id)
                    {
                        // Relies on every card whose type is "land" being a LandVO.
                        LandVO land = (LandVO)card;

                        if (land.numHouses > 0)
                        {
                            numHouses += land.numHouses;
                        }

                        if (land.hasHotel)
                        {
                            numHotels++;
                        }
                    }
                }

                Achievement ach20 = getAchievementByID("build_20_houses");
                Achievement ach25 = getAchievementByID("build_25_houses");
                Achievement ach5 = getAchievementByID("build_5_hotels");
                Achievement ach7 = getAchievementByID("build_7_hotels");

                if (numHotels >= 7 && !ach7.isStorageCompleted())
                {
                    ach7.complete();

                }
                else if (numHotels >= 5 && !ach5.isStorageCompleted())
                {
                    ach5.complete();

                }
                else if (numHouses >= 25 && !ach25.isStorageCompleted())
                {
                    ach25.complete();

                }
                else if (numHouses >= 20 && !ach20.isStorageCompleted())
                {
                    ach20.complete();
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #3: " + er.Message);
            }

        }

        public void checkCheapAuctionLand(CardVO card, int purchasedPrice) {

            try
            { 
                if (!(mode == ModelLocator.SINGLE_PLAYER || mode == ModelLocator.MULTIPLAYER))
                {
                    return;
                }

                if (mode == ModelLocator.SINGLE_PLAYER && !this.isHardRobots)
                {
                    return;
                }

                Achievement ach = getAchievementByID("save_80_percent_in_auction");

                if (ach.isStorageCompleted())
                {
                    return;
                }

                // A purchase price above 0 and at most 20% of twice the mortgage value qualifies.
                // For example, a mortgage of 100 allows a price from 1 to 40.
                if (card != null && purchasedPrice <= (card.mortage * 2) * 0.2 && purchasedPrice > 0)
                {
                    ach.complete();
                }
            }
            catch (System.Exception er)
            {
                Utils.trace("[ERROR] Achievements Exception #3: " + er.Message);
            }

        }

        /// <summary>
        /// Runs only when there are pending coins and a stored online player id, and both have to
        /// be positive. It sends the id and the amount to RELOAD_COINS_URL.
        /// </summary>
        public void tryGiveCoins() {

            int coinsToGive = PlayerPrefs.GetInt("coins_to_give", 0);
            int userID = PlayerPrefs.GetInt("online_player_id", 0);
            if (coinsToGive > 0 && userID > 0)
            { 
                WWWClient client = new WWWClient(ModelLocator.getInstance().currentMonoScene, Config.RELOAD_COINS_URL);
                client.AddData("userID", userID + string.Empty);
                client.AddData("reload", coinsToGive + string.Empty);
                // On success, the pending amount is reset to 0 and numCoins is set from the
                // response text. The lobby is then flagged to refresh. Without a successful
                // response, coins_to_give stays set and the next call tries again.
                client.OnDone = onCoinsReloaded ?? (onCoinsReloaded = (www) => {

                    Utils.trace("Achievement Coins Reloaded " + www.text);
                    PlayerPrefs.SetInt("coins_to_give", 0);
                    ModelLocator.getInstance().numCoins = Utils.parseInt(www.text);
                    LoggedLobbyScene.pendingCoinsUpdate = true;
                });
                client.Request();

                client.OnFail = onCoinsReloadFailed ?? (onCoinsReloadFailed = (www) => {
                    Utils.trace("Ach Coins Reload fail " + www.text);
                });
                client.Timeout = 15f;
            }

        }

        /// <summary>
        /// Counts this player's land in each of the eight listed colours. A colour counts as
        /// complete at 3 properties, or at 2 for darkblue and red. For example, owning 3 orange and
        /// 2 red gives 2. Colours not in the dictionary are ignored.
        /// </summary>
        private int getNumNeighbourhoods(CardVO[] props) {

            Dictionary<string, int> neighbourhoods = new Dictionary<string, int>(){ 
                {"blue", 0}
                , {"brown", 0}
                , {"darkblue", 0}
                , {"orange", 0}
                , {"red", 0}
                , {"green", 0}
                , {"yellow", 0}
                , {"pink", 0}
            };

            int numMonopolies = 0;

            for (int i=0;i<props.Length;i++)
            {
                if (props[i].ownerID == ModelLocator.getInstance().selfPlayerInfo.id && props[i].type == "land" && neighbourhoods.ContainsKey(((LandVO)props[i]).colorID))
                {
                    neighbourhoods[((LandVO)props[i]).colorID] = neighbourhoods[((LandVO)props[i]).colorID] + 1;
                }
            }


                foreach (var n in neighbourhoods)
                {
                    // Exact equality is used, so a group counts only at exactly its full size.
                    if (n.Value == 3 || (n.Value == 2 && (n.Key == "darkblue" || n.Key == "red")))
                    {
                        numMonopolies++;
                    }
                }

            return numMonopolies;
        }



    }
}
