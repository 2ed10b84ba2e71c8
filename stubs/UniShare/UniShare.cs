// Stand-in for the UniShare screenshot-share component: no share sheet here, so a share takes the text and shows nothing.
using UnityEngine;

public class UniShare : MonoBehaviour
{
	public string ShareText;

	public void TakeScreenshotAndShare()
	{
		Debug.Log("[UniShare] screenshot " + ShareText);
	}
}
