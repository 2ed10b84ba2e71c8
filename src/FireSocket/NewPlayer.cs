/*
 * Holds a player's profile, such as nickname, numeric id, avatar, elo, credits, language, vip flag
 * and xp, as one outgoing payload.
 */
using FireSocket;

namespace FireSocket{
	namespace Packets{
		public class NewPlayer : OutPacketMessage
		{
			public string nickname { get; set; }
			public int id { get; set; }
			public string avatar { get; set; }
			public int elo { get; set; }
			public string externalID { get; set; }
			public string gender { get; set; }
			public string version { get; set; }
			public int credits { get; set; }
			public string client { get; set; }
			public string lang { get; set; }
			public bool vip { get; set; }
			public int xp { get; set; }


			public NewPlayer(){}
			/// <summary>
			/// Copies each of the twelve arguments into the property of the same name. The
			/// parameterless constructor instead leaves everything at defaults, to be filled
			/// through setters.
			/// </summary>
			public NewPlayer (string nickname, int id, string avatar, int elo, string externalID, string gender, string version, int credits, string client, string lang, bool vip, int xp) {
				this.nickname = nickname;
				this.id = id;
				this.elo = elo;
				this.avatar = avatar;
				this.externalID = externalID;
				this.gender = gender;
				this.version = version;
				this.credits = credits;
				this.client = client;
				this.lang = lang;
				this.vip = vip;
				this.xp = xp;
			}
		};
	};
};
