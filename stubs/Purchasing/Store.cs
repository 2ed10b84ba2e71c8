// Stand-in for the app store's in-app purchasing: no store can be had here, so every purchase answers unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Store
	{
		// Only a test sets this, to have the store answer paid.
		public static bool paid;

		// Answers the products bought before (restore): none are kept here.
		public static void Initialize(Action<List<string>> onRestored)
		{
			onRestored(new List<string>());
		}

		public static void Purchase(string productID, Action<string, bool> onResult)
		{
			Debug.Log("[Store] purchase " + productID + (paid ? ": paid" : ": unpaid"));
			onResult(productID, paid);
		}
	}
}
