/// <summary>
/// Profile of the local player. onConnect sends eight of its fields to the server, and refreshCoins
/// and reportProblem read its id.
/// </summary>
public class SelfPlayerInfo
{
	public int id;
	public string nickname = string.Empty;
	public string password {get; set;}
	public int eloPoints {get; set;}
	public string gender{
		get;
		set;
	}
	public string firstName{
		get;
		set;
	}
	public string lastName{
		get;
		set;
	}
	public int credits {get; set;}
	public bool vip {get; set;}
	public string externalID {get; set;}
	public int role {get; set;}
	public string avatar{
		get;
		set;
	}
	public int age {get; set;}
	public bool isGuest {get; set;}
}
