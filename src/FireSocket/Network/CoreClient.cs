/*
 * Abstract TCP client that connects, then reads zero-terminated UTF-8 packets on a background
 * thread and passes each one to OnPacketReceived. A failed read or write calls Disconnect, which
 * by default only sets flags. The owner polls update, which then closes the socket and raises the
 * disconnect callback on the polling thread. Both threads share the isConnected,
 * pendingDisconnect, pendingReconnect and isReconnect fields.
 */
using System.Collections.Generic;
using System;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using System.Text;


namespace FireSocket.Network
{

	public abstract class CoreClient
	{
		# region Variables Declaration

		protected bool _breakConn = false;
		protected Thread listenThread;
		protected TcpClient tcpClient;
		protected NetworkStream networkStream;
		protected bool isReconnect;
		protected bool pendingDisconnect = false;
		protected bool pendingReconnect = false;

		private int nextUpdate = 1;

		#endregion

		#region Properties

		public string Host { get; set; }
		public int Port { get; set; }
		public bool isConnected { get; set; }

		public Action<bool> onConnectCallback { get; set; }
		public Action<bool> onDisconnectCallback { get; set; }
		public Action<bool> onFailedCallback { get; set; }
		#endregion

		protected CoreClient(string host, int port)
		{
			Host = host;
			Port = port;

			// update replaces this client before reconnecting, because a closed TcpClient cannot
			// connect again.
			tcpClient = new TcpClient();
		}

		/// <summary>
		/// Must be polled by the owner. A pending disconnect wins over a pending reconnect. Each
		/// flag is cleared before acting, so one request runs once.
		/// </summary>
		public virtual void update(){
			if (pendingDisconnect) {
				pendingDisconnect = false;
				DisconnectReal ();
			}
			else if (pendingReconnect) {
				pendingReconnect = false;
				tcpClient = new TcpClient ();
				Connect();
			}
		}



		/// <summary>
		/// Blocks until the connect attempt ends. Only a failed connect returns false. If getting
		/// the stream or starting the listener fails, that is just logged, and the client still
		/// reports connected.
		/// </summary>
		public bool Connect()
		{
			try
			{
				Utils.trace("[CONN] connect started..");
				tcpClient.Connect(Host, Port);
			}
			catch (Exception)
			{
				OnConnectionFailed();
				isConnected = false;
				return false;
			}

			try
			{
				networkStream = tcpClient.GetStream();
				listenThread = new Thread (ListenToServer);
				listenThread.Start ();
			}
			catch (Exception e)
			{
				Utils.trace("[ERROR]Connect Exception: " + e.Message);
			}

			isConnected = true;
			OnConnected();

			return true;
		}

		/// <summary>
		/// An empty result ends the loop. An empty packet, meaning a zero byte with nothing before
		/// it, reads as empty too and also ends listening with a disconnect.
		/// </summary>
		private void ListenToServer() {
			while (true) {
				string packet = ReadPacket(networkStream);
				if (packet == string.Empty) {
					if (isConnected) {
						Disconnect (true);
					}
					break;
				}
				OnPacketReceived(packet);
			}
		}

		private string ReadPacket(NetworkStream networkStream)
		{
			bool connectLost = false;
			List<byte> received = new List<byte>();
			int readByte;
			try {
				// ReadByte returns 0 at the terminator and -1 at end of stream. The > 0 test stops
				// on both, so at end of stream the bytes gathered so far come back as a packet.
				while ( (readByte = networkStream.ReadByte()) > 0) {
					if (readByte == '\0') // check for null terminator
						break;
					received.Add((byte)readByte);
				}
			} catch (Exception) {
				connectLost = true;
			}

			if (connectLost) {
				// The check skips a second disconnect request when Disconnect already ran, for
				// example when a local close made this read throw.
				if (isConnected) {
					Disconnect (true);
				}
				return string.Empty;
			}

			byte[] packetBuffer = received.ToArray();
			return System.Text.Encoding.UTF8.GetString(packetBuffer);
		}

		/// <summary>
		/// With the defaults, this only flags the teardown for the next update, so a call from the
		/// listener thread does not close the socket under itself. The isReconnect value is later
		/// passed to OnDisconnected.
		/// </summary>
		public void Disconnect(bool isReconnect = false, bool useUpdateDisconnect = true) {
			this.isReconnect = isReconnect;
			pendingDisconnect = useUpdateDisconnect;
			isConnected = false;
			if (!useUpdateDisconnect)
				DisconnectReal ();
		}

		public void DisconnectReal()
		{
			try
			{
				tcpClient.Close();
			}
			catch(Exception e)
			{
				Utils.trace("[ERROR]Disconnect attempt exception " + e.Message);
			}
			if (listenThread != null)
				listenThread = null; // the socket closed above ends its read
			OnDisconnected(isReconnect);
		}

		/// <summary>
		/// Sends nothing before Connect has set the stream. The payload must contain no zero byte,
		/// or the reader splits it into two packets.
		/// </summary>
		public void SendPacket(byte[] packetBytes)
		{
			try {
				if (networkStream != null) {
					networkStream.Write(packetBytes, 0, packetBytes.Length);
					networkStream.WriteByte(0); // null terminator to separate packet
					networkStream.Flush();
				}
			}
			catch (Exception ) {
				// A failed write is a lost connection, as a failed read is.
				if (isConnected) {
					Disconnect (true);
				}
			}
		}

		#region Override methods

		protected virtual void OnConnected()
		{
			Debug.Log("Connected to server " + Host + ":" + Port + "");
			isConnected = true;
			if (onConnectCallback != null)
				onConnectCallback (isReconnect);
		}

		protected virtual void OnConnectionFailed()
		{
			isConnected = false;
			Debug.Log("Connection failed to server " + Host + ":" + Port + ", please try again");
			// Marks the next connect as a reconnect, so a later OnConnected passes true to its
			// callback.
			isReconnect = true;
			if (onFailedCallback != null)
				onFailedCallback (isReconnect);
		}

		protected virtual void OnDisconnected(bool isReconnect)
		{
			if (onDisconnectCallback != null)
				onDisconnectCallback (isReconnect);
			Debug.Log("Disconnected from server");
		}

		/// <summary>
		/// Runs on the listener thread, once per packet, in arrival order.
		/// </summary>
		protected virtual void OnPacketReceived(string packetString)
		{
		}

		#endregion


		private static string GetString(byte b)
		{
			return Encoding.UTF8.GetString(new byte[]{b});
		}
	}
}
