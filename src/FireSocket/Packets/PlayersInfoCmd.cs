/*
 * Parses the list of players at a game. PlayerInfo holds one player's profile fields, and
 * PlayersInfoCmd.Deserialize builds one PlayerInfo per element of the "playersInfo" JSON array. It
 * also reads the gameType string and the inherited timeout and errorCode. Each player's extras
 * object is created fresh and given pawn and dice values read from the nested "extras" node.
 */
using Oblalin.Server;
using SimpleLongJSON;
using UnityEngine;

namespace FireSocket.Packets
{
    public class PlayerInfo
    {
        public PlayerInfo() { }

        /// <summary>
        /// language is not a parameter, so instances built through this constructor keep it null.
        /// </summary>
        public PlayerInfo(int id, string nickname, string avatar, string gender, bool vip, string externalID, string client, Extras extras, int rank)
        {
            this.id = id;
            this.nickname = nickname;
            this.avatar = avatar;
            this.gender = gender;
            this.vip = vip;
            this.externalID = externalID;
            this.client = client;
            this.extras = extras;
            this.rank = rank;
        }
        public int id
        {
            get; set;
        }

        public string nickname
        {
            get; set;
        }

        public string externalID
        {
            get;set;
        }

        public string gender
        {
            get;set;
        }

        public bool vip
        {
            get; set;
        }

        public string client
        {
            get; set;
        }

        public string avatar
        {
            get; set;
        }

        /// <summary>
        /// Deserialize fills only the pawn and dice members of this object.
        /// </summary>
        public Extras extras
        {
            get; set;
        }

        public int rank
        {
            get; set;
        }

        public string language
        {
            get; set;
        }
    }
    public class PlayersInfoCmd : Message
    {
        public PlayersInfoCmd() { }

        public PlayersInfoCmd(PlayerInfo[] playersInfo, string gameType)
        {
            this.playersInfo = playersInfo;
            this.gameType = gameType;
        }

        public PlayerInfo [] playersInfo
        {
            get;set;
        }

        public string gameType
        {
            get; set;
        }
        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayersInfoCmd pic = new PlayersInfoCmd();

            pic.timeout = N["timeout"].AsInt;
            pic.errorCode = N["errorCode"].AsInt;
            pic.gameType = N["gameType"].Value;
            JSONArray playersInfo = N["playersInfo"].AsArray;
            int playersCount = playersInfo.Count;

            // Holds one PlayerInfo per JSON element in the same order, so players[i] corresponds
            // to playersInfo[i].
            PlayerInfo[] players = new PlayerInfo[playersCount];

            for(int i=0; i < playersCount; i++)
            {
                players[i] = new PlayerInfo();
                // Writes the raw player node and its id node to the Unity console on every
                // iteration, before any field is parsed.
                Debug.Log(playersInfo[i]);
                Debug.Log(playersInfo[i]["id"]);
                // id and rank come through AsInt and vip through AsBool, while the remaining
                // profile fields are kept as strings via Value.
                players[i].id = playersInfo[i]["id"].AsInt;

                players[i].nickname = playersInfo[i]["nickname"].Value;
                players[i].avatar = playersInfo[i]["avatar"].Value;
                players[i].gender = playersInfo[i]["gender"].Value;
                players[i].vip = playersInfo[i]["vip"].AsBool;
                players[i].externalID = playersInfo[i]["externalID"].Value;
                players[i].client = playersInfo[i]["client"].Value;
                players[i].rank = playersInfo[i]["rank"].AsInt;
                players[i].language = playersInfo[i]["language"].Value;
                // extras has to be allocated before its members are assigned, otherwise the next
                // line would dereference a null reference.
                players[i].extras = new Oblalin.Server.Extras();
                players[i].extras.pawn = playersInfo[i]["extras"]["pawn"].Value;
                players[i].extras.dice = playersInfo[i]["extras"]["dice"].Value;
            }

            pic.playersInfo = players;

            return pic;
        }
    }
}
