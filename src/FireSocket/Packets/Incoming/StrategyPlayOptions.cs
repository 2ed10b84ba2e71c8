/*
 * Incoming list of strategy cards offered to the player. Deserialize turns each JSON card into a
 * StrategyCardCmd. clone copies the packet card by card through StrategyCardCmd.clone and keeps
 * timeout and errorCode.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class StrategyPlayOptions: Message
	{
		/// <summary>
		/// timeout defaults to 0, and errorCode is not a parameter, which is why clone sets both
		/// after construction.
		/// </summary>
		public StrategyPlayOptions(StrategyCardCmd[] cards, int timeout = 0){
			this.cards = cards;
			this.timeout = timeout;
		}
		
		public StrategyPlayOptions(){}
		
		public StrategyCardCmd[] cards
		{
			get; set;
		}
		
		/// <summary>
		/// Clones each card; a packet without cards (Deserialize leaves cards null when the list is
		/// empty or missing) gives a clone without cards.
		/// </summary>
		public StrategyPlayOptions clone(){
			StrategyCardCmd[] cardsToClone = this.cards == null ? null : new StrategyCardCmd[this.cards.Length];
			// The null test in the loop condition makes the loop run zero times when there are no
			// cards to copy.
			for(int i=0; cardsToClone != null && i<cards.Length; i++){
				cardsToClone[i] = cards[i].clone();
			}
			StrategyPlayOptions res = new StrategyPlayOptions(cardsToClone);
			res.errorCode = this.errorCode;
			res.timeout = this.timeout;
			return res;
		}
		
		public static new Message Deserialize(SimpleLongJSON.JSONNode N) {
			StrategyPlayOptions packet = new StrategyPlayOptions();
			packet.timeout = N["timeout"].AsInt;
			packet.errorCode = N["errorCode"].AsInt;
			
			//cards
			SimpleLongJSON.JSONArray cardsJSON = N["cards"].AsArray;
			if(cardsJSON != null && cardsJSON.Count > 0){
				int cardsLen= cardsJSON.Count;
				StrategyCardCmd[] cards = new StrategyCardCmd[cardsLen];
			
				for(int i=0; i<cardsLen; i++){
				
					// Each card's options are read into a new array in JSON order, so [2, 5]
					// becomes {2, 5}.
					SimpleLongJSON.JSONArray optsJSON = cardsJSON[i]["options"].AsArray;
					int optsLen = optsJSON.Count;
					int[] options = new int[optsLen];
					for(int j=0; j<optsLen; j++){
						options[j] = optsJSON[j].AsInt;
					}
					
					// Card fields are passed in constructor order: id as its string Value, then
					// options, canUse and selType.
					cards[i] = new StrategyCardCmd(
						cardsJSON[i]["id"].Value,
						options,
						cardsJSON[i]["canUse"].AsBool,
						cardsJSON[i]["selType"].AsInt
					);
				}
				
				packet.cards = cards;
			}
			
			return packet;
		}
		
	}
}
