/*
 * Per-player record that mixes profile data (id, name, avatar, rank, points) with in-game state
 * such as money, board position, turn, jail card, immunity and strategy cards. reset clears only
 * the profile part and leaves game state, gender, clientType and viewID as they were. setTurn
 * clears hasTurn and then sets it, so the player has the turn after the call whatever the
 * arguments.
 */
using System.Collections.Generic;

namespace Oblalin.Model
{
    public class PlayerVO
    {
        public int playerID;
        public string avatar = string.Empty;
        public int rank;
        public string username = string.Empty;
        public int lanPoints;
        public bool vip;
        public string gender = string.Empty;
        public string externalID = string.Empty;
        public bool informationCollected;
        public string clientType = string.Empty;
        public string viewID = string.Empty;


        public string pawnID = string.Empty;
        public string diceID = string.Empty;
        /// <summary>
        /// Unlike the other string fields, this starts as "hdefault" rather than empty.
        /// </summary>
        public string houseID = "hdefault";
        public string colorID = string.Empty;
        public bool hasJailCard;
        public int money;
        public bool hasTurn;
        public int remainingSecs;
        public int placeIndex;
        public string timeString = "0:00";
        public string language = string.Empty;
        public bool isOnline;
        public int tradeMoney;
        public bool bancrpted;
        public bool hasImmunity;
        public bool immunityActive;
        public bool replacedByRobot;
		/// <summary>
		/// Starts as an empty list, so it is not null on a new instance.
		/// </summary>
		public List<StrategyCard> strategyCards = new List<StrategyCard>();
		public bool trapped;
        public bool inbed;

        public PlayerVO()
        {
        }

        public void setMoney(int money)
        {
            this.money = money;
        }

        public void reset()
        {
            this.playerID = 0;
            this.avatar = string.Empty;
            this.rank = 0;
            this.username = string.Empty;
            this.lanPoints = 0;
            this.vip = false;
            this.externalID = string.Empty;
            this.informationCollected = false;
        }

        public void clearTurn()
        {
            hasTurn = false;
        }

        public void setTurn(int timeToThink, bool isSinglePlayer, bool isBluetooth)
        {
            this.clearTurn();
            
            if (isSinglePlayer || isBluetooth)
            {
                this.hasTurn = true;
            }
            else
            {
                this.hasTurn = true;
            }
        }
    }
}
