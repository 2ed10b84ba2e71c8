// Stand-in for the NativeShare plugin: no share sheet and no apps here, so a share takes the text and shows nothing.
using UnityEngine;

public class NativeShare
{
	private string text = string.Empty;
	private string target = string.Empty;

	// No app to share to is installed here.
	public static bool TargetExists(string androidPackageName)
	{
		return false;
	}

	public NativeShare SetText(string text)
	{
		this.text = text;
		return this;
	}

	public NativeShare SetTarget(string androidPackageName)
	{
		target = androidPackageName;
		return this;
	}

	public void Share()
	{
		Debug.Log("[NativeShare] " + (target != string.Empty ? target + ": " : string.Empty) + text);
	}
}
