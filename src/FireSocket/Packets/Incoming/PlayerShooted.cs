/*
 * Carries an isAlive flag and a numBullets string as public fields. Their initializers give new
 * instances defaults, which Deserialize overwrites from the JSON node along with timeout and
 * errorCode.
 */
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming
{
    public class PlayerShooted : Message
    {
        public bool isAlive = true;
        public string numBullets = "000001"; 

        public PlayerShooted()
        {

        }

        public PlayerShooted(bool isAlive, string numBullets)
        {
            this.isAlive = isAlive;
            this.numBullets = numBullets;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerShooted pws = new PlayerShooted();
            pws.timeout = N["timeout"].AsInt;
            pws.errorCode = N["errorCode"].AsInt;
            pws.isAlive = N["isAlive"].AsBool;
            pws.numBullets = N["numBullets"].Value;
            return pws;
        }
    }
}
