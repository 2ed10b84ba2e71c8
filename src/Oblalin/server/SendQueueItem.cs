/*
 * Pairs a target device with a byte payload waiting to be sent.
 */
namespace Oblalin.server {
    public class SendQueueItem {

        public BTDevice device { get; set; }
        public byte[] data;

        public SendQueueItem(BTDevice device, byte[] data) {
            this.device = device;
            this.data = data;
        }
    }
}
