// Stands in for the phone's Bluetooth radio: a loopback socket between two players on this machine. The host advertises its service id (a file named after it in the folder GAME_BT_DIR, the "air"), a joiner finds it there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Bluetooth
{
	public class BluetoothRadio
	{
		TcpListener listener;
		string advert;
		int nextID;
		readonly Dictionary<int, NetworkStream> links = new Dictionary<int, NetworkStream>();
		readonly Queue<KeyValuePair<int, byte[]>> events = new Queue<KeyValuePair<int, byte[]>>();

		static string ServicePath(string uuid)
		{
			string air = Environment.GetEnvironmentVariable("GAME_BT_DIR");
			if (string.IsNullOrEmpty(air))
				air = Path.Combine(Path.GetTempPath(), "bluetooth-air");
			Directory.CreateDirectory(air);
			return Path.Combine(air, uuid);
		}

		public void Listen(string uuid)
		{
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			advert = ServicePath(uuid);
			File.WriteAllText(advert, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
			TcpListener l = listener;
			new Thread(() => {
				try {
					while (true) Open(l.AcceptTcpClient());
				} catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>Connection id of the link to the service's host, or 0 when no host offers it.</summary>
		public int Connect(string uuid)
		{
			string path = ServicePath(uuid);
			try {
				TcpClient client = new TcpClient();
				client.Connect(IPAddress.Loopback, int.Parse(File.ReadAllText(path)));
				return Open(client);
			} catch (Exception) {
				return 0;
			}
		}

		int Open(TcpClient client)
		{
			int id;
			NetworkStream stream = client.GetStream();
			lock (events) {
				id = ++nextID;
				links[id] = stream;
			}
			new Thread(() => {
				byte[] size = new byte[4];
				try {
					while (true) {
						ReadAll(stream, size);
						byte[] data = new byte[BitConverter.ToInt32(size, 0)];
						ReadAll(stream, data);
						lock (events) events.Enqueue(new KeyValuePair<int, byte[]>(id, data));
					}
				} catch (Exception) {
					lock (events) {
						if (links.Remove(id)) events.Enqueue(new KeyValuePair<int, byte[]>(id, null));
					}
				}
			}) { IsBackground = true }.Start();
			return id;
		}

		static void ReadAll(Stream stream, byte[] buffer)
		{
			for (int read = 0; read < buffer.Length; ) {
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0) throw new EndOfStreamException();
				read += n;
			}
		}

		public void Send(int connectionID, byte[] data)
		{
			NetworkStream stream;
			lock (events) links.TryGetValue(connectionID, out stream);
			if (stream == null) return;
			try {
				stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
				stream.Write(data, 0, data.Length);
			} catch (Exception) { }
		}

		/// <summary>False when nothing arrived; else data, or null when the link dropped.</summary>
		public bool Receive(out int connectionID, out byte[] data)
		{
			lock (events) {
				connectionID = 0;
				data = null;
				if (events.Count == 0) return false;
				KeyValuePair<int, byte[]> e = events.Dequeue();
				connectionID = e.Key;
				data = e.Value;
				return true;
			}
		}

		public void Close()
		{
			if (listener != null) {
				listener.Stop();
				File.Delete(advert);
				listener = null;
			}
			lock (events) {
				foreach (NetworkStream stream in links.Values) stream.Close();
				links.Clear();
				events.Clear();
			}
		}
	}
}
