/*
 * Holds two small value types, one pairing a player id with a pawn index and one pairing a player
 * id with a color id. Neither derives from Message or parses JSON. Each clone returns a new
 * instance with the same values.
 */
using FireSocket.Packets.Incoming;
using Oblalin.Server;
using SimpleLongJSON;
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
    public class PawnCmd
    {
        public PawnCmd(int playerId, int pawnIndex)
        {
            playerID = playerId;
            this.pawnIndex = pawnIndex;
        }

        public PawnCmd()
        {

        }

        public int playerID {
            get; set;
        }

        public int pawnIndex
        {
            get; set;
        }

        public PawnCmd clone()
        {
            return new PawnCmd(playerID, pawnIndex);
        }
    }

    public class PlayerColorCmd
    {
        public PlayerColorCmd(int playerID, string colorID)
        {
            this.playerID = playerID;
            this.colorID = colorID;
        }

        public PlayerColorCmd()
        {

        }

        public int playerID
        {
            get; set;
        }

        public string colorID
        {
            get; set;
        }

        /// <summary>
        /// Shares the colorID string reference, and needs no deeper copy because strings are
        /// immutable.
        /// </summary>
        public PlayerColorCmd clone()
        {
            return new PlayerColorCmd(playerID, colorID);
        }
    }
}
