/*
 * Carries an index and a percentage as public int fields, both 0 by default. The two-argument
 * constructor maps randIndex to index and perc to percentage, and Deserialize reads both along
 * with timeout and errorCode.
 */
using FireSocket.Packets.Incoming;
using SimpleLongJSON;

namespace FireSocket.Packets.Incoming {
    public class PlayerWheeled : Message {
        public int index = 0;
        public int percentage = 0;
        public PlayerWheeled()
        {

        }

        public PlayerWheeled(int randIndex, int perc)
        {
            index = randIndex;
            percentage = perc;
        }

        public static new Message Deserialize(SimpleLongJSON.JSONNode N)
        {
            PlayerWheeled p = new PlayerWheeled();

            p.timeout = N["timeout"].AsInt;
            p.errorCode = N["errorCode"].AsInt;
            p.index = N["index"].AsInt;
            p.percentage = N["percentage"].AsInt;

            return p;
        }
    }
}
