/*
 * Defines named integer error codes and a Packet subclass that bundles a Message with a command
 * name, a game name and a target room id.
 */
using FireSocket.Packets;
using UnityEngine;

namespace FireSocket.Packets
{
	/// <summary>
	/// The codes are static fields rather than constants, so they can't be used as switch case
	/// labels and must be compared with if/else. Values run from 0 to 28, and 20 has no name.
	/// </summary>
	public class BaseErrorCodes
	{
		public static int ERRCODE_NO_ERROR = 0;
		public static int ERRCODE_USER_ALREADY_LOGGED_IN = 1;
		public static int ERRCODE_USER_KICKED = 2;
		public static int ERRCODE_RESTORE_FROM_BROKEN_GAME = 3;
		public static int ERRCODE_CAN_NOT_UNJOIN = 4;
		public static int ERRCODE_WRONG_USERNAME_PASSWORD = 5;
		public static int ERRCODE_USER_ALREADY_JOINED = 6;
		public static int ERRCODE_CAN_NOT_UNJOIN_WHILE_PLAYING = 7;
		public static int ERRCODE_ROOM_FULL = 8;
		public static int ERRCODE_WRONG_ROOM_PASSWORD = 9;
		public static int ERRCODE_CAN_NOT_UNJOIN_NOT_JOINED = 10;
		public static int ERRCODE_ROOM_DOES_NO_EXIST = 11;
		public static int ERRCODE_ROOM_IS_PLAYING = 12;
		public static int ERRCODE_NOT_LOGGED_IN = 13;
		public static int ERRCODE_NO_GAME = 14;
		public static int ERRCODE_GAME_ALREADY_STARTED = 15;
		public static int ERRCODE_INVALID_COMMAND_PARAMETERS = 16;
		public static int WATCH_FAIL_NO_ROOM = 17;
		public static int WATCH_FAIL_ROOM_NOT_PLAYING = 18;
		public static int ERRCODE_ALREADY_WATCHING_THIS_ROOM = 19;
		public static int ERRCODE_TABLE_CREATION_LOCKED = 21;
		public static int ERRCODE_CONNECT_SERVER_ERROR = 22;
		public static int ERRCODE_UNIMPLEMENTED_COMMAND = 23;
		public static int ERRCODE_ROOM_CREATOR_BLOCKED_YOU = 24;
		public static int ERRCODE_MAX_USERS_EXCEEDED = 25;
		public static int ERRCODE_NOT_ENOUGH_CREDITS = 26;
		public static int ERRCODE_JOINED_TO_LOBBY_TABLE = 27;
		public static int ERRCODE_IP_EXIST = 28;
	}
	
}

namespace FireSocket.Packets
{
	public class GamePacket : Packet
	{
		public string gamename { get; set; }

		/// <summary>
		/// name, message and toRoomID are members of Packet, and only gamename is declared here.
		/// msg is stored as a reference, so later changes to that Message show up in the packet.
		/// </summary>
		public GamePacket(string name, string gamename, Message msg, int toRoomID)
		{
			this.name = name;
			this.gamename = gamename;
			message = msg;
			this.toRoomID = toRoomID;
		}
	}
	
}
