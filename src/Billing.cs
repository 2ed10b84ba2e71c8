using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases: the coin packs of the coins menu and the remove-ads product, over the store.
/// </summary>
public class Billing
{
	public const string REMOVE_ADS_ID = "remove_ads";

	public static Dictionary<string, IAPItem> PRICES = new Dictionary<string, IAPItem>() {
		{"coins_50", new IAPItem(50, 0.99f)},
		{"coins_300", new IAPItem(300, 4.99f)},
		{"coins_700", new IAPItem(700, 9.99f)}
	};

	public static Dictionary<string, IAPItem> PRICES_IOS = new Dictionary<string, IAPItem>() {
		{"ios_coins_50", new IAPItem(50, 0.99f)},
		{"ios_coins_300", new IAPItem(300, 4.99f)},
		{"ios_coins_700", new IAPItem(700, 9.99f)}
	};

	private static Billing instance;

	// Set once the store has answered which products were bought before.
	public bool restored;
	public bool adsDisabled;

	public static Billing getInstance()
	{
		if (instance == null) {
			instance = new Billing();
			Store.Initialize(instance.onRestored);
		}
		return instance;
	}

	private void onRestored(List<string> products)
	{
		adsDisabled = products.Contains(REMOVE_ADS_ID);
		restored = true;
	}

	public void purchaseCoins(string productID)
	{
		Store.Purchase(productID, onPurchase);
	}

	public void removeADS()
	{
		Store.Purchase(REMOVE_ADS_ID, onPurchase);
	}

	private void onPurchase(string productID, bool paid)
	{
		if (!paid) {
			Utils.trace("[INFO] Purchase not completed: " + productID);
			return;
		}
		IAPItem item;
		if (productID == REMOVE_ADS_ID) {
			adsDisabled = true;
		} else if (PRICES.TryGetValue(productID, out item) || PRICES_IOS.TryGetValue(productID, out item)) {
			reloadCoins(item.value);
		}
	}

	/// <summary>
	/// Adds coins to the account on the web site; the reply is the new balance.
	/// </summary>
	public void reloadCoins(int coins)
	{
		ModelLocator model = ModelLocator.getInstance();
		if (model.selfPlayerInfo == null)
			return;
		WWWClient client = new WWWClient(model.currentMonoScene, Config.RELOAD_COINS_URL);
		client.AddData("userID", model.selfPlayerInfo.id + string.Empty);
		client.AddData("reload", coins + string.Empty);
		client.OnDone = delegate(WWW www) {
			Utils.trace("Coins Reloaded " + www.text);
			model.numCoins = Utils.parseInt(www.text);
			LoggedLobbyScene.pendingCoinsUpdate = true;
		};
		client.Request();
		client.OnFail = delegate(WWW www) {
			Utils.trace("[ERROR] Coins reload failed " + www.text);
		};
		client.Timeout = 15f;
	}
}
