/*
 * Base packet message holding an error code and timeout. SerializeCustom yields an empty string
 * unless a subclass overrides it.
 */
namespace FireSocket.Packets
{
    public class Message
    {
        public int errorCode;
        public int timeout;

        public virtual string SerializeCustom()
        {
            return string.Empty;
        }

    }
}
