/*
 * Runs the socket client against a real loopback TcpListener acting as its server, covering one
 * whole client life in order. The stages are connect, receive and dispatch, send, keep-alive, a
 * dropped connection with reconnect, and a final disconnect. On the wire each frame is UTF-8 JSON
 * followed by a single zero byte; SendFrame writes that form and ReadFrame reads it. Callbacks run
 * off the test thread, so each result list is locked both where it is filled and where it is read.
 * Until polls a condition and can pump client.update, which the reconnect timing depends on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FireSocket;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Newtonsoft.Json.Linq;
using Xunit;

public class SocketClientTests
{
	static void SendFrame(NetworkStream s, string json)
	{
		// A frame is the JSON bytes followed by a 0 terminator.
		byte[] b = Encoding.UTF8.GetBytes(json);
		s.Write(b, 0, b.Length);
		s.WriteByte(0);
	}

	static JObject ReadFrame(NetworkStream s)
	{
		var bytes = new List<byte>();
		int b;
		while ((b = s.ReadByte()) > 0) bytes.Add((byte)b);
		// A stream that ended (b < 0) gives null rather than parsing a partial frame. The final
		// assertion relies on this to detect the closed connection.
		return b < 0 ? null : JObject.Parse(Encoding.UTF8.GetString(bytes.ToArray()));
	}

	/// <summary>
	/// Checks done every 5 ms and calls pump between checks. It returns false once more than ms
	/// milliseconds have passed, so 3000 ms allows roughly 600 tries.
	/// </summary>
	static bool Until(Func<bool> done, int ms, Action pump = null)
	{
		var sw = Stopwatch.StartNew();
		while (!done())
		{
			if (sw.ElapsedMilliseconds > ms) return false;
			pump?.Invoke();
			Thread.Sleep(5);
		}
		return true;
	}

	[Fact]
	public void ClientParsesDispatchesSendsKeepsAliveReconnectsAndDisconnects()
	{
		// Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		int port = ((IPEndPoint)server.LocalEndpoint).Port;
		var client = new UnitySocketClient("127.0.0.1", port);
		var connects = new List<bool>();
		var disconnects = new List<bool>();
		var got = new List<Packet>();
		client.onConnectCallback = r => { lock (connects) connects.Add(r); };
		client.onDisconnectCallback = r => { lock (disconnects) disconnects.Add(r); };
		client.RegisterPacketHandler("tables", p => { lock (got) got.Add(p); });
		client.RegisterPacketHandler("game", p => { lock (got) got.Add(p); });

		Assert.True(client.Connect());
		TcpClient peer = server.AcceptTcpClient();
		NetworkStream s = peer.GetStream();
		// The first connect reports false to the callback, while the reconnect further down
		// reports true.
		Assert.Equal(new[] { false }, connects.ToArray());

		// Incoming: a lobby packet, a game packet for room 7, compressed properties, and one nobody handles.
		SendFrame(s, "{\"name\":\"tables\",\"message\":{\"tables\":[{\"id\":5,\"numPlayers\":2,\"creatorUsername\":\"ann\"}]}}");
		SendFrame(s, "{\"name\":\"game\",\"message\":{\"name\":\"player_rolled\",\"message\":{\"playerID\":3,\"dice1Value\":4,\"dice2Value\":6,\"moveTo\":10,\"targetRoomID\":7}}}");
		SendFrame(s, "{\"name\":\"game\",\"message\":{\"name\":\"update_properties\",\"message\":{\"compressed\":true,\"targetRoomID\":7,\"players\":[{\"playerID\":3,\"properties\":[{\"t\":\"land\",\"i\":\"land1\",\"o\":3,\"c\":\"brown\",\"nH\":2,\"r\":[2,10,30]}]}],\"bankProperties\":[]}}}");
		SendFrame(s, "{\"name\":\"searching\",\"message\":{}}");
		// Four frames are sent but only three are expected, because "searching" has no registered
		// handler and is not added to got.
		Assert.True(Until(() => { lock (got) return got.Count == 3; }, 3000));

		var tables = (TablesCmd)got[0].message;
		Assert.Equal(5, tables.tables[0].id);
		Assert.Equal("ann", tables.tables[0].creatorUsername);
		// A game packet takes its room from the inner targetRoomID and its gamename from the inner
		// name.
		var rolled = (GamePacket)got[1];
		Assert.Equal(7, rolled.toRoomID);
		Assert.Equal("player_rolled", rolled.gamename);
		var roll = (PlayerRolledCmd)rolled.message;
		Assert.Equal(new[] { 3, 4, 6, 10 }, new[] { roll.playerID, roll.dice1Value, roll.dice2Value, roll.moveTo });
		// The compressed properties use short keys: i becomes id, nH becomes numHouses and r
		// becomes rents, as the asserts below show.
		var props = (UpdatePropertiesCmd)((GamePacket)got[2]).message;
		Assert.Equal("land1", props.players[0].properties[0].id);
		Assert.Equal(2, props.players[0].properties[0].numHouses);
		Assert.Equal(new[] { 2, 10, 30 }, props.players[0].properties[0].rents);

		// Outgoing shapes: lobby commands and game commands wrapped twice.
		client.Send("join table", new JoinTable(5, "join", "pw"));
		client.SendGame("buy_land", 7, new BuyLandRequestCmd());
		// Frames arrive in send order, so the join is read before the buy.
		JObject join = ReadFrame(s), buy = ReadFrame(s);
		Assert.Equal("join table", (string)join["name"]);
		// A lobby command is sent with to_room_id 0. A game command is wrapped under the name
		// "game", with the inner name and room id inside its message.
		Assert.Equal(0, (int)join["to_room_id"]);
		Assert.Equal(5, (int)join["message"]["roomID"]);
		Assert.Equal("pw", (string)join["message"]["password"]);
		Assert.Equal("game", (string)buy["name"]);
		Assert.Equal("buy_land", (string)buy["message"]["name"]);
		Assert.Equal(7, (int)buy["message"]["to_room_id"]);

		// Keep-alive: a ping within the 5 s tick; the pong is taken, not dispatched.
		JObject ping = ReadFrame(s);
		Assert.Equal("ping", (string)ping["name"]);
		SendFrame(s, "{\"name\":\"pong\",\"message\":{}}");

		// A dropped connection: disconnect callback, then a reconnect 2 s later from update().
		peer.Close();
		// The drop is only noticed while update is pumped, and the disconnect callback receives
		// true for it.
		Assert.True(Until(() => { lock (disconnects) return disconnects.Count == 1; }, 3000, client.update));
		Assert.True(disconnects[0]);
		// The reconnect also comes from update, so pumping continues, with a 5000 ms limit.
		Assert.True(Until(() => { lock (connects) return connects.Count == 2; }, 5000, client.update));
		Assert.True(connects[1]);
		// The reconnect must be accepted so that peer2 can see the stream end later.
		TcpClient peer2 = server.AcceptTcpClient();

		// Disconnect completes: the callback runs and the peer sees the end of the stream.
		client.Disconnect(false, false);
		// The callback has already run when Disconnect returns, because the list is checked at
		// once without polling. This time it reports false.
		Assert.Equal(new[] { true, false }, disconnects.ToArray());
		// ReadFrame gives null because the client closed its side of the stream.
		Assert.Null(ReadFrame(peer2.GetStream()));
		Assert.False(client.isConnected);
		server.Stop();
	}
}
