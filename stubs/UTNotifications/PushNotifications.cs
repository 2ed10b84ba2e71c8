// Stand-in for the UTNotifications push wrapper: no push service here, so it takes the calls and shows nothing.
using UnityEngine;

namespace UTNotifications
{
	public class PushNotifications : MonoBehaviour
	{
		public void init()
		{
		}

		public void register(int userID, bool isGuest)
		{
			Debug.Log("[UTNotifications] register " + userID + (isGuest ? " guest" : string.Empty));
		}
	}
}
