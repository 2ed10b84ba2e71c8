/*
 * Exchanges game commands as UTF-8 JSON text over a Bluetooth radio, in the role chosen by init.
 * As host it listens on the uuid and acts as its own server. As guest it calls Connect at most
 * once a second from update until it gets a positive connection id. Each update first flushes the
 * queued sends and then drains the radio: null data is a dropped connection, and any other data is
 * parsed and passed to onGameCommand with the sender's player id. The host registers guests in
 * join and removes them on a drop; destroy flushes, closes and clears everything.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bluetooth;
using FireSocket.Packets;
using Oblalin.Server;
using SimpleLongJSON;
using UnityEngine;

namespace Oblalin.server {

    /// <summary>
    /// A Bluetooth game between one host and up to three guests. The host runs the game and keys every guest device by
    /// its player id; a guest finds the host by the service uuid. Radio traffic is handled on the main loop in update().
    /// </summary>
    public class BluetoothManager {

        /// <summary>
        /// Receives the command name, the deserialized message and a player id. On the host the id
        /// is the guest's key in devices. On a guest it is always SinglePlayerServer.PLAYER_ID,
        /// because every command comes from the host.
        /// </summary>
        public Action<string, object, int> onGameCommand;
        public Action onDisconnect;
        /// <summary>
        /// On the host this is its own device. On a guest it is the host's connection, and it is
        /// null until one is found and again after a drop, which makes update scan again.
        /// </summary>
        public BTDevice server;

        bool isHost;
        string uuid;
        BluetoothRadio radio;
        /// <summary>
        /// The realtimeSinceStartup time before which update does not try to connect again; scan
        /// sets it one second ahead.
        /// </summary>
        float nextScan;
        BTDevice self;
        Action<Dictionary<int, BTDevice>> onDevicesList;
        Action<bool, string> onStart;
        /// <summary>
        /// Filled only on the host: each joined guest, keyed by the player id that join gave it.
        /// </summary>
        Dictionary<int, BTDevice> devices = new Dictionary<int, BTDevice>();
        /// <summary>
        /// Outgoing packets wait here until flush. update runs flush before reading, and destroy
        /// runs it before closing.
        /// </summary>
        List<SendQueueItem> sendQueue = new List<SendQueueItem>();

        public void init(bool isHost, string uuid, Action<Dictionary<int, BTDevice>> onDevicesList, Action<bool, string> onStart) {
            ModelLocator model = ModelLocator.getInstance();
            this.isHost = isHost;
            this.uuid = uuid;
            this.onDevicesList = onDevicesList;
            this.onStart = onStart;
            radio = new BluetoothRadio();
            // Connection id 0, with the model's chosen pawn and dice; getAllDevices adds this
            // device for the host.
            self = new BTDevice(0, 0, 0, string.Empty, model.selectedPawn, model.selectedDice);
            if (isHost) {
                radio.Listen(uuid);
                server = self;
            } else {
                scan();
            }
        }

        void scan() {
            nextScan = Time.realtimeSinceStartup + 1;
            // A positive id means the connection is open. Otherwise server stays null, and update
            // calls scan again after a second.
            int connectionID = radio.Connect(uuid);
            if (connectionID > 0) {
                server = new BTDevice(0, connectionID, 0, string.Empty, string.Empty, string.Empty);
            }
        }

        public void update() {
            if (radio == null) {
                return;
            }
            if (!isHost && server == null && Time.realtimeSinceStartup >= nextScan) {
                scan();
            }
            flush();
            int connectionID;
            byte[] data;
            // radio is checked again on each pass, so the loop stops if a callback run from
            // received or dropped has called destroy.
            while (radio != null && radio.Receive(out connectionID, out data)) {
                if (data == null) {
                    dropped(connectionID);
                } else {
                    received(connectionID, Encoding.UTF8.GetString(data));
                }
            }
        }

        void dropped(int connectionID) {
            if (isHost) {
                BTDevice device = deviceOf(connectionID);
                // A connection that never joined is ignored and fires no callback.
                if (device == null) {
                    return;
                }
                devices.Remove(playerID(device));
            } else {
                server = null;
            }
            Utils.trace("[BT] connection dropped");
            // When onDisconnect is set, it replaces the host's device-list refresh.
            if (onDisconnect != null) {
                onDisconnect();
            } else if (isHost && onDevicesList != null) {
                onDevicesList(devices);
            }
        }

        void received(int connectionID, string text) {
            JSONNode packet = JSON.Parse(text);
            string name = packet["name"].Value;
            // The host looks the name up first among OpRequestCodeToPacketType and a guest among
            // OpCodeToPacketType, and each then tries the other table. A name in neither table is
            // logged and dropped.
            IDictionary<string, Type> types = isHost ? Commands.OpRequestCodeToPacketType : Commands.OpCodeToPacketType;
            if (!types.ContainsKey(name)) {
                types = isHost ? Commands.OpCodeToPacketType : Commands.OpRequestCodeToPacketType;
            }
            if (!types.ContainsKey(name)) {
                Utils.trace("[ERROR][BT] CMD NOT FOUND : " + name);
                return;
            }
            // A packet without a "message" field yields a null message.
            object message = packet["message"] == null ? null : WrapSerializer.DeserializeCommand(name, true, types[name], packet["message"]);

            if (isHost) {
                // A join is not passed to onGameCommand on the host. It registers the device and
                // sends a reply.
                if (name == JoinBluetoothGame.name) {
                    join(connectionID, (JoinBluetoothGame)message);
                    return;
                }
                // Commands from a connection that has not joined are dropped.
                BTDevice device = deviceOf(connectionID);
                if (device != null && onGameCommand != null) {
                    onGameCommand(name, message, playerID(device));
                }
            } else if (name == JoinBluetoothGame.name) {
                // The host's join reply carries the player id it assigned, and the guest takes it
                // as its own player id.
                ModelLocator.getInstance().selfPlayerInfo.id = ((JoinBluetoothGame)message).playerID;
            } else if (name == BluetoothGameStarting.name) {
                onStart(false, ((BluetoothGameStarting)message).gameType);
            } else if (onGameCommand != null) {
                Message msg = (Message)message;
                // A message with a timeout is passed on after that many milliseconds, with no view
                // binding. The delayed call does nothing if the link dropped or destroy cleared
                // the callback in the meantime.
                if (msg.timeout > 0) {
                    EasyTimer.SetTimeout(delegate() {
                        if (server != null && onGameCommand != null) {
                            onGameCommand(name, msg, SinglePlayerServer.PLAYER_ID);
                        }
                    }, msg.timeout, false);
                } else {
                    onGameCommand(name, msg, SinglePlayerServer.PLAYER_ID);
                }
            }
        }

        void join(int connectionID, JoinBluetoothGame request) {
            // Gives the lowest free id from PLAYER_ID + 1 up. The first guests get 2, 3 and 4; if
            // 2 drops, the next guest to join gets 2 again.
            int id = SinglePlayerServer.PLAYER_ID + 1;
            while (devices.ContainsKey(id)) {
                id++;
            }
            BTDevice device = new BTDevice(0, connectionID, 0, request.nick, request.pawnID, request.diceID);
            devices[id] = device;
            send(device, JoinBluetoothGame.name, new JoinBluetoothGame(request.nick, id, request.pawnID, request.diceID));
            if (onDevicesList != null) {
                onDevicesList(devices);
            }
        }

        BTDevice deviceOf(int connectionID) {
            foreach (BTDevice device in devices.Values) {
                if (device.connectionID == connectionID) {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// The reverse lookup of devices; it returns 0 for a device that is not in the map.
        /// </summary>
        int playerID(BTDevice device) {
            foreach (KeyValuePair<int, BTDevice> entry in devices) {
                if (entry.Value == device) {
                    return entry.Key;
                }
            }
            return 0;
        }

        void send(BTDevice device, string name, object message) {
            if (device == null || radio == null) {
                return;
            }
            // The packet is serialized now, but it reaches the radio only when flush runs.
            string text = WrapSerializer.Serialize(typeof(OutPacketBluetooth), new OutPacketBluetooth(name, message, 0));
            sendQueue.Add(new SendQueueItem(device, Encoding.UTF8.GetBytes(text)));
        }

        void flush() {
            foreach (SendQueueItem item in sendQueue) {
                radio.Send(item.device.connectionID, item.data);
            }
            sendQueue.Clear();
        }

        public void destroy() {
            if (radio != null) {
                // Pending packets are written before the radio closes.
                flush();
                radio.Close();
                radio = null;
            }
            server = null;
            devices.Clear();
            // With the callbacks cleared, any delayed command scheduled in received does nothing
            // when its timer fires.
            onGameCommand = null;
            onDisconnect = null;
        }

        public void joinGame(string name) {
            ModelLocator model = ModelLocator.getInstance();
            // Sent with player id 0; the host answers with the id it assigns.
            send(server, JoinBluetoothGame.name, new JoinBluetoothGame(name, 0, model.selectedPawn, model.selectedDice));
        }

        /// <summary>
        /// The guests' devices by player id; with onlyParticipants false, the host's own device too, under PLAYER_ID.
        /// </summary>
        public Dictionary<int, BTDevice> getAllDevices(bool onlyParticipants = true) {
            if (onlyParticipants) {
                return devices;
            }
            // The copy keeps the host's entry out of the devices map itself.
            Dictionary<int, BTDevice> all = new Dictionary<int, BTDevice>(devices);
            all[SinglePlayerServer.PLAYER_ID] = self;
            return all;
        }

        public void sendToServer(string name, OutPacketMessage message) {
            send(server, name, message);
        }

        /// <summary>
        /// Reaches every joined guest, but not the host's own device.
        /// </summary>
        public void sendToParticipants(string name, Message message) {
            foreach (BTDevice device in devices.Values) {
                send(device, name, message);
            }
        }

        public void sendTo(int playerID, string name, Message message) {
            BTDevice device;
            if (devices.TryGetValue(playerID, out device)) {
                send(device, name, message);
            }
        }
    }
}
