/*
 * Message with age, ime and isMale properties and no Deserialize of its own.
 */
using UnityEngine;

namespace FireSocket.Packets
{	
	public class WelcomeMessage:Message{
		public WelcomeMessage() {}
		
		public int age{get; set;}
		public string ime{get; set;}
		public bool isMale{get; set;}
	}
}
