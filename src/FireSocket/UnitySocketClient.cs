/*
 * Runs JSON traffic over Network.CoreClient. Outgoing payloads are wrapped in OutPacket envelopes,
 * serialized with WrapSerializer and sent as UTF-8 bytes. Incoming strings are parsed by ToPacket
 * into Packet or GamePacket objects and passed to callbacks registered by packet name. Three
 * timers keep the link alive: a keep-alive tick sends "ping" and arms the pong timer, a "pong"
 * disarms it, and its expiry disconnects. A reconnect-flagged disconnect or failure restarts the
 * reconnect timer, whose tick sets pendingReconnect.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using FireSocket.Packets;


namespace FireSocket {
	public class UnitySocketClient : Network.CoreClient
	{
		/// <summary>
		/// Maps each packet name to its callbacks in registration order; a callback added twice
		/// runs twice.
		/// </summary>
		private readonly IDictionary<string, IList<Action<Packet>>> packetHandlers = new Dictionary<string, IList<Action<Packet>>>();

		private OblalinTimer pongTimer = new OblalinTimer(11000);
		private OblalinTimer keepAliveTimer = new OblalinTimer(5000);
		private OblalinTimer reconnectTimer = new OblalinTimer(2000);

		public UnitySocketClient(string host, int port) : base(host , port) {
			keepAliveTimer.addListener(OnKeepAliveTick, false);
			reconnectTimer.addListener(OnReconnect, true);
			pongTimer.addListener(OnPongTimeout, true);
		}

		public void Send(string cmdName, int toRoomID = 0)
		{
			Send (cmdName, new OutPacketMessage (), toRoomID);
		}

		public void Send(string cmdName, OutPacketMessage packet, int toRoomID = 0)
		{			
			//Empacota o pacote no formato esperado pelo servidor
			OutPacket outPacket = new OutPacket(cmdName, packet, toRoomID);
			
			//Serializa o objeto em JSON para em seguida converter em bytes
			string json = WrapSerializer.Serialize(packet.GetType(), outPacket);
			UTF8Encoding encoding = new UTF8Encoding();
			//Envia o pacote em bytes
			SendPacket(encoding.GetBytes(json));
		}

		public override void update() {
			base.update ();
		}

		public void SendGame(string cmdName, int toRoomID)
		{
			SendGame (cmdName, toRoomID, new OutPacketMessage ());
		}

		public void SendGame(string cmdName, int toRoomID, OutPacketMessage gamepacket)
		{
			OutPacket gameOuterPacket = new OutPacket ();
			// Game commands travel nested. The outer envelope is named Commands.GAME and keeps
			// to_room_id at 0, and its message is a second OutPacket carrying cmdName, the payload
			// and the room.
			gameOuterPacket.name = Commands.GAME;
			gameOuterPacket.message = new OutPacket (cmdName, gamepacket, toRoomID);

			string json = WrapSerializer.Serialize(gameOuterPacket.GetType(), gameOuterPacket);
			UTF8Encoding encoding = new UTF8Encoding();

			SendPacket(encoding.GetBytes(json));
		}

		//Callback from the core for successfull connected
		protected override void  OnConnected() {
			isConnected = true;
			Debug.Log("Connected to server " + Host +":"+Port);

			// On a reconnect, a pong wait still running from the old connection is stopped so it
			// cannot disconnect the new one.
			if( isReconnect) {
				if(pongTimer != null) {
					pongTimer.Stop();
				}
			}

			keepAliveTimer.Stop();
			keepAliveTimer.Start();

			if (onConnectCallback != null)
			{
				onConnectCallback.Invoke(isReconnect);
			}
		}

		//Callback when connection was fully disconnected
		protected override void OnDisconnected(bool isReconnect) {
			// Base handling runs first, then the reconnect timer schedules an attempt only when
			// this disconnect asked for one.
			base.OnDisconnected(isReconnect);

			if(isReconnect) {
				Debug.Log("RECONNECTING in 2..");
				reconnectTimer.Stop();
				reconnectTimer.Start();
			}
		}

		protected override void OnConnectionFailed() {
			base.OnConnectionFailed();

			// This test reads the isReconnect field, not a parameter, so a failed attempt made
			// during reconnection schedules the next one.
			if(isReconnect) {
				reconnectTimer.Stop();
				reconnectTimer.Start();
			}
		}
		
		private void OnKeepAliveTick() {
			// Stopping first makes each tick restart the pong wait from zero. While disconnected,
			// the wait stays off and no ping is sent.
			pongTimer.Stop();
			if(isConnected) {
				pongTimer.Start();
				Send("ping");
			}
		}


		private void OnPongTimeout() {
			Utils.trace("OnPongTimeout #Disconnecting");
			pongTimer.Stop();
			Disconnect(true, true);
		}
		
		private void OnReconnect() {
			Utils.trace("INIT NEW CONNECTION");
			// This only raises the flag; no connection is opened here.
			pendingReconnect = true;
		}


		protected override void OnPacketReceived(string packetString) {
			if(packetString == string.Empty) {
				Utils.trace("[SOCKET] Received nothing");
				return;
			}

			try {
				// ToPacket returns null on any parse or lookup error, so the null check below
				// covers all of them.
				Packet receivedPacket = ToPacket(packetString);
				
				if (receivedPacket == null)
				{					
					Utils.trace("Received unhandable packet: " +packetString);
					return;
				}

				//Don't even dispatch it. We handle the keep alive on the core.
				if(receivedPacket.name == "pong") {
					// A pong is handled even while disconnected, because this check comes before
					// the isConnected test.
					pongTimer.Stop();
					return;
				}

				if(receivedPacket.name == "game starting"){
					Debug.Log("Received game starting");
				}


				if(isConnected == false) {
					Debug.LogWarning("Skipping packet because we are disconnected: " + receivedPacket.name);
					return;
				}

				if(receivedPacket.message == null) {
					// A missing body becomes an empty Message so the timeout check below can read
					// it.
					receivedPacket.message = new Message();
				}

				// A positive timeout defers dispatch through EasyTimer. isConnected is checked
				// again when the timer fires, so a packet queued before a disconnect is dropped.
				if(receivedPacket.message.timeout > 0) {
					EasyTimer.SetTimeout(delegate() {
						if(isConnected == true) {
							OnPacketReceived(receivedPacket);
						}else{
							Utils.trace("Skipping TIMEOUT packet because we are disconnected: " + receivedPacket.name);
						}
					}, receivedPacket.message.timeout, false);
				}else{
					// Handlers run inside this try, so an exception from one is logged as an
					// illegal packet instead of propagating.
					OnPacketReceived(receivedPacket);
				}
			}catch(Exception e){
				Utils.trace("Excep " + e.Message);
				Debug.Log("Received illegal packet from server: " + packetString);
			}
		}

		public Packet ToPacket(string packetString){
			Packet packet;
			
			try{
				// Example: a name equal to Commands.GAME with message {name: X, message:
				// {targetRoomID: 3}} takes the game branch with inner name X and room 3.
				var parsedPacket = SimpleLongJSON.JSON.Parse(packetString);

				var packetName = parsedPacket["name"].Value;


				//Caso seja um packet do jogo, escolha o tipo certo para o jogo
				if(packetName.Equals(Commands.GAME)){
					//Get the inner message
					var gamePacketName = parsedPacket["message"]["name"].Value;
					int targetRoomID = parsedPacket["message"]["message"]["targetRoomID"].AsInt;

					if(!Commands.OpCodeToPacketType.ContainsKey(gamePacketName))
					{
						// The missing name is only logged; the lookup below still runs, and if it
						// throws, the catch returns null.
						Utils.trace ("[ERROR] CMD NOT FOUND : " + gamePacketName);
					}

					if (gamePacketName == "players_info") {
						Debug.Log ("debug");
					}
	
					Type messageType = Commands.OpCodeToPacketType [gamePacketName];
					SimpleLongJSON.JSONNode innerMessageNode = parsedPacket ["message"] ["message"];
					Message deserializedInnerMessage = (Message)WrapSerializer.DeserializeCommand (gamePacketName, true, messageType, innerMessageNode);
					packet = new GamePacket (packetName, gamePacketName, deserializedInnerMessage, targetRoomID);
				}else{
					var messageType = Commands.OpCodeToPacketType[packetName];

					Message deserializedMessage = (Message)WrapSerializer.DeserializeCommand (packetName, false, messageType, parsedPacket["message"]);
					packet = new Packet (packetName, deserializedMessage);
				}
			}catch(Exception e){

				string message = "[ERROR]ToPacket Exception " + e.Message +  " | " + packetString;
				Utils.trace(message);
				packet = null;
			}
				
			return packet;
		}

		protected void OnPacketReceived(Packet packet) {
			// Packets whose name has no registered handler are dropped without notice.
			if(!packetHandlers.ContainsKey(packet.name)) {
				return;
			}

			//Let's call every listener
			foreach(Action<Packet> packetHandler in packetHandlers[packet.name]) {
				packetHandler.Invoke(packet);
			}
		}

		public void RegisterPacketHandler(string name, Action<Packet> packetHandler) {
			// The list is created on the first registration for a name, and later registrations
			// append to it.
			if(!packetHandlers.ContainsKey(name)) {
				packetHandlers.Add(name, new List<Action<Packet>>());
			}
			
			//Adicionamos a callback de handler
			packetHandlers[name].Add(packetHandler);
		}

		public void DeregisterPacketHandler(string name){
			//Reset the callbacks
			if(packetHandlers.ContainsKey(name)){
				packetHandlers.Remove(name);
			}
		}
	}
}
