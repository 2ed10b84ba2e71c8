/*
 * Builds and drives a pawn selection menu. Start fills the HolderImage container with one item per
 * entry in the model's pawnsPrices. Each item is named by its pawn id, or empty for ids containing
 * "default". It is tinted green when selected and shows a price badge when IAP is on and
 * PlayerPrefs does not mark the pawn as owned. Clicking an item's GetIcon runs onGetClick. That
 * either selects the pawn, hands over to the coins menu, shows a popup, or refreshes the coin
 * balance and posts a charge request; a successful charge stores ownership and selects the pawn.
 * waitingResponse blocks further clicks while a request is pending. selectPawn supports single or
 * bounded multiple selection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Elnovex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class PawnsMenuMono : MonoBehaviour
{
	private void Start()
	{
		if (this.closeImage != null)
		{
			Utils.addEventListener(this.closeImage.GetComponent<Image>(), new Action<Image>(this.onClose), EventTriggerType.PointerClick);
		}
		if (base.transform == null)
		{
			return;
		}
		this.holder = base.transform.Find("Content/HolderImage").gameObject;
		if (this.holder == null || this.holder.transform == null)
		{
			return;
		}
		base.transform.Find("Text").GetComponent<Text>().text = Texts.inst.get("EXTRAS", null);
		this.waitingResponse = false;
		// Object.Destroy takes effect at the end of the frame, so old items still exist while the
		// new ones are added.
		foreach (Transform child in this.holder.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		// Multi-selection mode starts each showing of the menu with nothing chosen.
		if (this.numSelectionsAllowed > 1)
		{
			this._model.selectedPawn = string.Empty;
			this._model.selectedPawnsPNP = new List<string>();
		}
		using (Dictionary<string, int>.Enumerator enumerator = this._model.pawnsPrices.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, int> keyValuePair = enumerator.Current;
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PawnsMenuItem"));
				if (!(gameObject == null))
				{
					// The empty name marks the default item, which onGetClick and the badge colour
					// treat specially. The icon below is still loaded by the full key.
					gameObject.name = ((keyValuePair.Key.IndexOf("default") <= -1) ? keyValuePair.Key : string.Empty);
					if (gameObject.GetComponent<Image>() != null)
					{
						// Unselected items get alpha 1 out of 255, which is nearly invisible but
						// still present.
						gameObject.GetComponent<Image>().color = ((!(gameObject.name == this._model.selectedPawn)) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1) : new Color32(0, 203, 68, byte.MaxValue));
					}
					if (gameObject.transform.Find("PawnIcon") != null)
					{
						gameObject.transform.Find("PawnIcon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/pawns/" + keyValuePair.Key);
					}
					GameObject gameObject2 = gameObject.transform.Find("CoinsImage").gameObject;
					if (gameObject2 != null)
					{
						// The badge is shown only when IAP is enabled and the PlayerPrefs entry
						// for this pawn id is 0, meaning not owned.
						gameObject2.SetActive(Config.ENABLE_IAP && PlayerPrefs.GetInt(keyValuePair.Key, 0) == 0);
					}
					if (gameObject2 != null && gameObject2.activeSelf)
					{
						// A price of 50 loads "Images/coin50". A price of 0 leaves the badge
						// without a sprite.
						gameObject.transform.Find("CoinsImage").GetComponent<Image>().sprite = ((keyValuePair.Value != 0) ? Resources.Load<Sprite>("Images/coin" + keyValuePair.Value) : null);
						// The default item's badge is made fully transparent.
						gameObject.transform.Find("CoinsImage").GetComponent<Image>().color = ((!(gameObject.name == string.Empty)) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0));
					}
					GameObject getIcon = gameObject.transform.Find("GetIcon").gameObject;
					if (getIcon != null)
					{
						getIcon.SetActive(gameObject.name != this._model.selectedPawn);
						// GetIcon is a child of the item, which is why onGetClick reads the pawn
						// id from its parent's name.
						Utils.addEventListener(getIcon.GetComponent<Image>(), new Action<Image>(this.onGetClick), EventTriggerType.PointerClick);
					}
					gameObject.transform.SetParent(this.holder.transform, false);
				}
			}
		}
		this._model.refreshCoins(null);
	}

	private void onGetClick(Image target)
	{
		if (this.waitingResponse)
		{
			return;
		}
		string pawnid = target.transform.parent.name;
		// The price counts as 0 when IAP is off or the id has no price entry.
		int pawnPrice = (!Config.ENABLE_IAP || !this._model.pawnsPrices.ContainsKey(pawnid)) ? 0 : this._model.pawnsPrices[pawnid];
		// flag is true when no purchase is needed: IAP is off, the pawn is owned according to
		// PlayerPrefs, or it is the default item.
		bool flag = !Config.ENABLE_IAP || PlayerPrefs.GetInt(pawnid, 0) == 1 || pawnid == string.Empty;
		// A registered user who cannot afford an unowned priced pawn is sent to the coins menu,
		// and this menu hides itself first.
		if (pawnid != string.Empty && this._model.numCoins < pawnPrice && !this.isAnonymousUser && pawnPrice > 0 && !flag)
		{
			base.gameObject.SetActive(false);
			if (this.coinsMenuCallback != null)
			{
				this.coinsMenuCallback();
			}
		}
		else if (pawnid == string.Empty)
		{
			// selectPawn does not set selectedPawn in multi mode, so it is also assigned directly
			// below.
			this.selectPawn(pawnid);
			this._chargedForPawn = string.Empty;
			this._model.selectedPawn = pawnid;
		}
		else if (!Config.ENABLE_IAP || flag)
		{
			this.selectPawn(pawnid);
		}
		else if (this.isAnonymousUser)
		{
			ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("To purchase this pawn, please go back to PLAY ONLINE menu", null));
		}
		else
		{
			// Blocks clicks during the balance refresh. The callback clears the flag, then sets it
			// again once the charge request is sent.
			this.waitingResponse = true;
			this._model.refreshCoins(delegate(int numCoins)
			{
				this.waitingResponse = false;
				// Affordability is checked again against the freshly returned balance, not the
				// cached numCoins.
				if (numCoins >= pawnPrice)
				{
					// Remembered so onChargeComplete knows which pawn was paid for.
					this._chargedForPawn = pawnid;
					WWWClient wwwclient = new WWWClient(this, Config.RELOAD_COINS_URL);
					wwwclient.AddData("userID", this._model.selfPlayerInfo.id + string.Empty);
					wwwclient.AddData("productID", pawnid);
					wwwclient.AddData("charge", (!this._model.pawnsPrices.ContainsKey(pawnid)) ? "0" : (this._model.pawnsPrices[pawnid] + string.Empty));
					wwwclient.OnDone = new WWWClient.FinishedDelegate(this.onChargeComplete);
					wwwclient.Request();
					wwwclient.OnFail = new WWWClient.FinishedDelegate(this.onChargeFailed);
					wwwclient.OnDisposed = new WWWClient.DisposedDelegate(this.onChargeFailed);
					wwwclient.Timeout = 8f;
					this.waitingResponse = true;
				}
				else
				{
					base.gameObject.SetActive(false);
					if (this.coinsMenuCallback != null)
					{
						this.coinsMenuCallback();
					}
				}
			});
		}
	}

	private void onChargeComplete(WWW www)
	{
		this.waitingResponse = false;
		// The server's response text is taken as the new coin balance.
		this._model.numCoins = Utils.parseInt(www.text);
		// Marks the pawn as owned, so later menus hide its badge and treat it as free.
		PlayerPrefs.SetInt(this._chargedForPawn, 1);
		this.selectPawn(this._chargedForPawn);
		Transform transform = this.holder.transform.Find(this._chargedForPawn);
		if (transform != null)
		{
			Utils.FindInactiveGameObject(transform.gameObject, "CoinsImage").SetActive(false);
		}
		LoggedLobbyScene.pendingCoinsUpdate = true;
	}

	/// <summary>
	/// This overload matches the disposed delegate, and the one below matches the failure delegate,
	/// which passes the request.
	/// </summary>
	private void onChargeFailed()
	{
		this.waitingResponse = false;
		ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again", null));
		base.gameObject.SetActive(false);
	}

	private void onChargeFailed(WWW www)
	{
		this.waitingResponse = false;
		ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again", null));
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// With numSelectionsAllowed of 1, the single selection is stored in the model and in
	/// PlayerPrefs. With more, selectedPawnsPNP is toggled and every item is redrawn from it.
	/// </summary>
	public void selectPawn(string pawnID)
	{
		if (this.numSelectionsAllowed == 1)
		{
			this._model.selectedPawn = pawnID;
			PlayerPrefs.SetString("selectedPawn", this._model.selectedPawn);
			IEnumerator enumerator = this.holder.transform.GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					Transform child = (Transform)enumerator.Current;
					GameObject item = child.gameObject;
					GameObject coinsImage = item.transform.Find("CoinsImage").gameObject;
					if (coinsImage.activeSelf)
					{
						coinsImage.GetComponent<Image>().color = ((!(item.name == string.Empty)) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0));
					}
					// The selected item is drawn opaque green, and the rest use the
					// almost-transparent white from Start.
					item.GetComponent<Image>().color = ((!(item.name == this._model.selectedPawn)) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1) : new Color32(0, 203, 68, byte.MaxValue));
					Transform getIcon = child.Find("GetIcon");
					if (getIcon != null)
					{
						getIcon.gameObject.SetActive(item.name != this._model.selectedPawn);
					}
				}
				return;
			}
		}
		// Toggles membership and drops the oldest entry once over the limit. With 2 allowed and
		// [a, b], picking c gives [a, b, c], then [b, c]. Picking b again removes it, leaving [c].
		if (this._model.selectedPawnsPNP.IndexOf(pawnID) == -1)
		{
			this._model.selectedPawnsPNP.Add(pawnID);
			if (this._model.selectedPawnsPNP.Count > this.numSelectionsAllowed)
			{
				this._model.selectedPawnsPNP.RemoveAt(0);
			}
		}
		else
		{
			this._model.selectedPawnsPNP.Remove(pawnID);
		}
		IEnumerator enumerator2 = this.holder.transform.GetEnumerator();
		{
			while (enumerator2.MoveNext())
			{
				Transform child = (Transform)enumerator2.Current;
				GameObject item = child.gameObject;
				GameObject coinsImage = item.transform.Find("CoinsImage").gameObject;
				if (coinsImage.activeSelf)
				{
					coinsImage.GetComponent<Image>().color = ((!(item.name == string.Empty)) ? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0));
				}
				item.GetComponent<Image>().color = ((this._model.selectedPawnsPNP.IndexOf(item.name) != -1) ? new Color32(0, 203, 68, byte.MaxValue) : new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 1));
				Transform getIcon = child.Find("GetIcon");
				if (getIcon != null)
				{
					// GetIcon is shown only on items not currently chosen.
					getIcon.gameObject.SetActive(this._model.selectedPawnsPNP.IndexOf(item.name) == -1);
				}
			}
		}
	}

	private void onClose(Image img)
	{
		this.waitingResponse = false;
		base.gameObject.SetActive(false);
	}

	public GameObject closeImage;

	public Action coinsMenuCallback;

	private GameObject holder;

	private bool waitingResponse;

	public bool isAnonymousUser = true;

	/// <summary>
	/// The model is fetched when the component is created, before Start runs.
	/// </summary>
	private ModelLocator _model = ModelLocator.getInstance();

	private string _chargedForPawn = string.Empty;

	public int numSelectionsAllowed = 1;
}
