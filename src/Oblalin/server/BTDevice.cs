/*
 * Plain record of one connected device: its host, connection and channel ids, plus the player's
 * name, pawn and dice choices. It also has a ready flag that starts false.
 */
namespace Oblalin.server {

    public class BTDevice {

        public int hostID { get; set; }
        public int connectionID { get; set; }
        public int channelID { get; set; }
        public string name { get; set; }
        public string pawnID { get; set; }
        public string diceID { get; set; }
        public bool ready;

        /// <summary>
        /// phoneName is stored as name. ready is not set here.
        /// </summary>
        public BTDevice(int hostID, int connectionID, int channelID, string phoneName, string pawnID, string diceID) {
            this.hostID = hostID;
            this.connectionID = connectionID;
            this.channelID = channelID;
            this.name = phoneName;
            this.pawnID = pawnID;
            this.diceID = diceID;
        }
    }
}
