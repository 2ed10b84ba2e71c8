using System.Collections.Generic;

namespace Oblalin.Server
{
    /// <summary>
    /// One player's game state on the local server. It lives inside ServerPlayer, so a saved
    /// GameState keeps money, place, jail, cards and the statistics of the game-over panel.
    /// </summary>
    public class PlrData
    {
        public int money;
        public int placeIndex;
        public bool rolled;
        public bool rollAgain;
        public int doublesInRow;
        public bool canFinish;
        public bool traveled;
        public bool hasJailCard;
        public int jailNumTurnsSkip;
        public int jailEntrances;
        public bool hasImmunity;
        public bool immunityActive;
        public bool hitEnabled;
        public bool olympicSelection;
        public bool lightingSelection;
        public bool trapSelection;
        public bool bedSelection;
        public bool skipTurn;
        public string[] strategyCards = new string[0];
        public List<int> robotNotOfferAgain = new List<int>();
        public bool bankrupt;
        public int doublesRolled;
        public int rentsPaid;
        public int rentsReceived;
    }
}
