/*
 * One offered strategy card: a string ID, integer options, a usable flag and a selection type.
 * clone copies the options array, so the copy's options can change without affecting the original.
 * options must be non-null when clone runs.
 */
using UnityEngine;

namespace FireSocket.Packets.Incoming
{
	public class StrategyCardCmd{
		
		public StrategyCardCmd(string id, int[] options, bool canUse, int selType){
			this.id = id;
			this.options = options;
			this.canUse = canUse;
			this.selType = selType;
		}
		
		public StrategyCardCmd(){}
		
		public string id {
			get; set;
		}
		
		public int[] options {
			get; set;
		}
		
		public bool canUse {
			get; set;
		}
		
		public int selType {
			get; set;
		}
		
		public StrategyCardCmd clone(){
			
			int[] optionsToClone = new int[this.options.Length];
			for(int i=0; i<options.Length; i++){
				optionsToClone[i] = options[i];
			}
			return new StrategyCardCmd(id, optionsToClone, canUse, selType);
		}
		
	}
}
