/*
 * Incoming money snapshot: one PlayerMoneyCmd per player, with money as a float, the bancrpted
 * flag and a rents count, plus the free-parking amount as an int. Deserialize builds the players
 * array with one entry per JSON element, in JSON order.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	//----------------------------------//
	public class PlayerMoneyCmd{
		
		/// <summary>
		/// Arguments run ID, money, bancrpted, rents, the same order in which Deserialize reads
		/// them.
		/// </summary>
		public PlayerMoneyCmd(int playerID, float money, bool bancrpted, int rents){
			this.playerID = playerID;
			this.money = money;
			this.bancrpted = bancrpted;
			this.rents = rents;
		}
	
	public PlayerMoneyCmd(){}
	
	public int playerID {
			get; set;
		}
		
		public float money {
			get; set;
		}
		
		public bool bancrpted {
			get; set;
		}
		
		public int rents {
			get; set;
		}
		
	}
	
	
	//----------------------------------//
	//----------------------------------//
	public class UpdateMoneyCmd: Message
	{	
		public UpdateMoneyCmd(PlayerMoneyCmd[] players, int freeParkingMoney){
			this.players = players;
			this.freeParkingMoney = freeParkingMoney;
		}
		
		public UpdateMoneyCmd(){}
		
		public PlayerMoneyCmd[] players {
			get; set;
		}
		
		public int freeParkingMoney {
			get; set;
		}
	
	
	/// <summary>
	/// Reads freeParkingMoney before the players array. money uses AsFloat so fractional amounts
	/// are kept, while every other number here is read as an int.
	/// </summary>
	public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
		UpdateMoneyCmd packet = new UpdateMoneyCmd();
		packet.timeout = N["timeout"].AsInt;
		packet.errorCode = N["errorCode"].AsInt;
		packet.freeParkingMoney = N["freeParkingMoney"].AsInt;
		
		SimpleLongJSON.JSONArray Players = N["players"].AsArray;
		int numPlayers = Players.Count;
		PlayerMoneyCmd[] players = new PlayerMoneyCmd[numPlayers];
		for(int i=0; i<numPlayers; i++){
			players[i] = new PlayerMoneyCmd(
				Players[i]["playerID"].AsInt, 
				Players[i]["money"].AsFloat,
				Players[i]["bancrpted"].AsBool,
				Players[i]["rents"].AsInt
			);
		}
		
		packet.players = players;
		return packet;
	}
}

	
}
