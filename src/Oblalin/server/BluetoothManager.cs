using System;
using System.Collections.Generic;
using FireSocket.Packets;

namespace Oblalin.server {

    public class BluetoothManager {

        public Action<string, object, int> onGameCommand;
        public Action onDisconnect;
        public BTDevice server;

        Dictionary<int, BTDevice> devices = new Dictionary<int, BTDevice>();

        public BluetoothManager() {
        }

        public void init(bool isHost, string uuid, Action<Dictionary<int, BTDevice>> onDevicesList, Action<bool, string> onStart) {
        }

        public void update() {
        }

        public void destroy() {
        }

        public void joinGame(string name) {
        }

        public Dictionary<int, BTDevice> getAllDevices(bool onlyParticipants = true) {
            return devices;
        }

        public void sendToServer(string name, OutPacketMessage message) {
        }

        public void sendToParticipants(string name, Message message) {
        }

        public void sendTo(int playerID, string name, Message message) {
        }
    }
}
