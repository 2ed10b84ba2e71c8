using FireSocket.Packets.Incoming;

namespace Oblalin.Server
{
    /// <summary>
    /// A land, station or company of the board. id is "land" + board index, name its text key.
    /// </summary>
    public class ServerProperty
    {
        public string id;
        public string name;
        public string type;
        public string colorID;
        public int[] rents;
        public int mortage;
        public int houseCost;
        public int hotelCost;
        public int numHouses;
        public bool hasHotel;
        public bool isMortaged;
        public int ownerID;
        public bool isLamp;

        public PropertyCmd toCmd()
        {
            PropertyCmd cmd = new PropertyCmd(id, type, colorID, rents == null ? null : (int[])rents.Clone(), mortage, houseCost, hotelCost, numHouses, hasHotel, isMortaged, ownerID, isLamp);
            cmd.name = name;
            return cmd;
        }
    }
}
