/*
 * Incoming ownership snapshot: the properties each player holds, plus those still with the bank.
 * Deserialize reads both lists through parseProperty, which reads either full or short key names
 * depending on the packet's compressed flag. PropertyCmd holds land, station and company fields in
 * one shape, and toCardVO turns it into the matching model card. clone copies players, their
 * properties and the bank list into new arrays and objects.
 */
using UnityEngine;
using Oblalin.Model;

namespace FireSocket.Packets.Incoming
{
	//----------------------------------//
	public class PlayerPropertiesCmd{
		
		public PlayerPropertiesCmd(int playerID, PropertyCmd[] properties){
			this.playerID = playerID;
			this.properties = properties;
		}
		
	    public PlayerPropertiesCmd(){}
		
	    public int playerID {
			get;set;
		}
		
	    public PropertyCmd[] properties {
		    get; set;
		}
		
		/// <summary>
		/// Copies every property through PropertyCmd.clone; properties must be non-null here, as
		/// Deserialize always assigns it.
		/// </summary>
		public PlayerPropertiesCmd clone(){
			PropertyCmd[] props = new PropertyCmd[this.properties.Length];
			for(int i=0; i<this.properties.Length; i++){
				props[i] = this.properties[i].clone();
			}
			return new PlayerPropertiesCmd(this.playerID, props);
		}
	}
	
	//----------------------------------//
	//----------------------------------//
	public class PropertyCmd{
		
		/// <summary>
		/// name is seeded with id; clone then overwrites it with the source name.
		/// </summary>
		public PropertyCmd(string id, string type, 
		                  string colorID, int[] rents,
		                  int mortage, int houseCost, int hotelCost, int numHouses, 
		                  bool hasHotel, bool isMortaged, int ownerID, bool isLamp){
			
			this.id = id;
			this.name = id;
			this.type = type;
			this.colorID = colorID;
			this.rents = rents;
			this.mortage = mortage;
			this.houseCost = houseCost;
			this.hotelCost = hotelCost;
			this.numHouses = numHouses;
			this.hasHotel = hasHotel;
			this.isMortaged = isMortaged;
			this.ownerID = ownerID;
			this.isLamp = isLamp;
			
		}
		
		public PropertyCmd(){}
		
		public string id
		{
			get; set;
		}
		
		public string name {
			get; set;
		}
		
		public string type {
			get; set;
		}
		
		//used only when type == land
		public string colorID {
			get; set;
		}
		
		//used only when type == land
		public int[] rents {
			get; set;
		}
		
		public int mortage {
			get; set;
		}
		
		//used only when type == land
		public int houseCost {
			get; set;
		}
		
		//used only when type == land
		public int hotelCost {
			get; set;
		}
		
		//used only when type == land
		public int numHouses {
			get; set;
		}
		
		//used only when type == land
		public bool hasHotel {
			get; set;
		}
		
		public bool isMortaged {
			get; set;
		}
		
		public int ownerID {
			get; set;
		}
		
		//used only when type == company
		public bool isLamp {
			get; set;
		}
		
		
		/// <summary>
		/// Picks the card from type: "land" gives a LandVO with houses and hotel, "station" a
		/// StationVO, and "company" a CompanyVO with isLamp. Any other type returns null, so
		/// callers must check the result.
		/// </summary>
		public CardVO toCardVO(){
			CardVO card = null;
				
			// C# string == compares by value, so the type text must match exactly, including case.
			if(type == "land"){
				card = new LandVO(id, name, mortage, colorID, rents, houseCost, hotelCost, isMortaged);
				((LandVO)card).numHouses = numHouses;
				((LandVO)card).hasHotel = hasHotel;
				card.ownerID = ownerID;
			}else if(type == "station"){
				card = new StationVO(id, name, mortage, isMortaged);
				card.ownerID = ownerID;
			}
			else if(type == "company"){
				card = new CompanyVO(id, name, mortage, isLamp, isMortaged);
				card.ownerID = ownerID;
			}
			return card;
		}
		
		public PropertyCmd clone(){
		    // A null or empty rents array becomes a fresh zero-length array, so a clone never has
		    // null rents, even for a station whose source rents were null.
		    int[] rents = this.rents != null && this.rents.Length > 0 ? new int[this.rents.Length] : new int[0];
			if(this.rents != null && this.rents.Length > 0){
				for(int i=0; i<this.rents.Length; i++){
					rents[i] = this.rents[i];
				}
			}
			 
			PropertyCmd res = new PropertyCmd(
				this.id, this.type,
				this.colorID, rents,
				this.mortage, this.houseCost, this.hotelCost, this.numHouses,
				this.hasHotel, this.isMortaged, this.ownerID, this.isLamp
			);
			
			// Needed because the constructor sets name to id; without this line a cloned property
			// would show its ID as its name.
			res.name = this.name;
			return res;
		}
		
		
		
	}
	
	//----------------------------------//
	//----------------------------------//
	public class UpdatePropertiesCmd: Message
	{	
		public UpdatePropertiesCmd(PlayerPropertiesCmd[] players, PropertyCmd[] bankProperties, bool compressed=false){
			this.players = players;
			this.bankProperties = bankProperties;
			this.compressed = compressed;
		}
		
		public UpdatePropertiesCmd(){}
		
		public PlayerPropertiesCmd[] players {
			get; set;
		}
		
		public PropertyCmd[] bankProperties {
			get; set;
		}
		
		public bool compressed { 
			get; set;
		}

		/// <summary>
		/// Reads timeout and compressed from the top level, then the players list and the bank
		/// list.
		/// </summary>
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			UpdatePropertiesCmd packet = new UpdatePropertiesCmd();
			packet.timeout = N["timeout"].AsInt;
			// The null test guards the key before AsBool; when it fails, compressed is false and
			// full key names are used.
			packet.compressed = N["compressed"] != null && N["compressed"].AsBool;
			
			// compressed must be set before these loops, because parseProperty receives it for
			// every property in both lists.
			SimpleLongJSON.JSONArray Players = N["players"].AsArray;
			int numPlayers = Players.Count;
			PlayerPropertiesCmd[] players = new PlayerPropertiesCmd[numPlayers];
			for(int i= 0; i<numPlayers; i++){
				SimpleLongJSON.JSONArray props = Players[i]["properties"].AsArray;
				int numProps = props.Count;
				PropertyCmd[] properties = new PropertyCmd[numProps];
				for(int j=0; j<numProps; j++){
					SimpleLongJSON.JSONNode pr = props[j];
					properties[j] = parseProperty(pr, packet.compressed);
				}
				// Each player entry pairs its playerID with the properties parsed just above, kept
				// in JSON order.
				players[i] = new PlayerPropertiesCmd(Players[i]["playerID"].AsInt, properties);
			}
			
			packet.players = players;
			
			//bankProperties
			SimpleLongJSON.JSONArray BankProperties = N["bankProperties"].AsArray;
			int numBankProperties = BankProperties.Count;
			PropertyCmd[] bankProperties = new PropertyCmd[numBankProperties];
			for(int i = 0; i< numBankProperties; i++){
				SimpleLongJSON.JSONNode pr = BankProperties[i];
				bankProperties[i] = parseProperty(pr, packet.compressed);
			}
			packet.bankProperties = bankProperties;
			
			return packet;
		}
		
		/// <summary>
		/// Copies the scalar fields, then every player and bank property; players and
		/// bankProperties must be non-null, which Deserialize always ensures by assigning both.
		/// </summary>
		public UpdatePropertiesCmd clone(){
			UpdatePropertiesCmd res = new UpdatePropertiesCmd();
			res.errorCode = this.errorCode;
			res.timeout = this.timeout;
			res.compressed = this.compressed;
			
			PlayerPropertiesCmd[] players = new PlayerPropertiesCmd[this.players.Length];
			for(int i=0; i<this.players.Length; i++){
				players[i] = this.players[i].clone();
			}
			
			
			PropertyCmd[] bankProperties = new PropertyCmd[this.bankProperties.Length];
			for(int i=0; i<this.bankProperties.Length; i++){
				bankProperties[i] = this.bankProperties[i].clone();
			}
			
			res.players = players;
			res.bankProperties = bankProperties;
			
			return res;
		}
		
		/// <summary>
		/// Each field reads either a short key or a full key: the compressed form uses t, i, n, m,
		/// iM and o, and the full form uses type, id, name, mortage, isMortaged and ownerID.
		/// </summary>
		private static PropertyCmd parseProperty(SimpleLongJSON.JSONNode pr, bool compressed){
			string type = compressed ? pr["t"].Value: pr["type"].Value;
			PropertyCmd property = new PropertyCmd();
			property.type = type;
			property.id = compressed ? pr["i"].Value : pr["id"].Value;
			property.name = compressed ? pr["n"].Value : pr["name"].Value;
			property.mortage = compressed ? pr["m"].AsInt: pr["mortage"].AsInt;
			property.isMortaged = compressed ? pr["iM"].AsBool : pr["isMortaged"].AsBool;
			property.ownerID = compressed ? pr["o"].AsInt : pr["ownerID"].AsInt;
			
			//only for land
			if(type == "land"){
				property.colorID = compressed ? pr["c"].Value : pr["colorID"].Value;
				property.houseCost = compressed ? pr["hC"].AsInt : pr["houseCost"].AsInt;
				property.hotelCost = compressed ? pr["htC"].AsInt : pr["hotelCost"].AsInt;
				property.numHouses = compressed ? pr["nH"].AsInt : pr["numHouses"].AsInt;
				property.hasHotel = compressed ? pr["hH"].AsBool : pr["hasHotel"].AsBool;
				
				// Rents keep their JSON order, so a compressed r of [2, 10, 30] gives rents {2,
				// 10, 30}.
				SimpleLongJSON.JSONArray rents = compressed ? pr["r"].AsArray : pr["rents"].AsArray;
				int numRents = rents.Count;
				int[] rentsArr = new int[numRents];
				for(int j=0; j<numRents; j++){
					rentsArr[j] = rents[j].AsInt;
				}
				property.rents = rentsArr;
			}else if(type == "company"){
				property.isLamp = compressed ? pr["iL"].AsBool : pr["isLamp"].AsBool;
			}
			
			return property;
		}
		
		
	}
	
}
