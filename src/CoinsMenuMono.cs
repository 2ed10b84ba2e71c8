/*
 * Builds the coins shop panel and wires its close, promo-code and buy buttons. Each purchase slot
 * is labelled with a price from the platform's price table, and the panel hides shortly after a
 * purchase starts. A typed promo code goes to a URL built from the player id and the code. The
 * reply text either names an error or holds the new coin balance. The balance is written to the
 * shared model and flagged through LoggedLobbyScene.pendingCoinsUpdate.
 */
using Oblalin.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class CoinsMenuMono : MonoBehaviour
{
	private ModelLocator _model=ModelLocator.getInstance();
	public Action coinsMenuCallback;

	void Start()
	{
		Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose , EventTriggerType.PointerClick);
		transform.Find("Text").GetComponent<Text>().text=Texts.inst.get("EXTRAS");

		int counter=0;
		// "android" takes Billing.PRICES; any other OS value takes the iOS table.
		var prices=(Config.OS=="android")?Billing.PRICES:Billing.PRICES_IOS;
		// ItemCanvas0 holds the promo-code row, so purchase items start at ItemCanvas1: the first
		// price entry goes to ItemCanvas1, the second to ItemCanvas2, and so on.
		Button promoButton=transform.Find("Content/ItemCanvas0/BuyButton").GetComponent<Button>();
		promoButton.GetComponentInChildren<Text>().text=Texts.inst.get("APPLY PROMO CODE");
		Utils.addEventListener(promoButton, onApplyPromoCode , EventTriggerType.PointerUp);

		foreach(KeyValuePair<string,IAPItem>k in prices)
		{
			Button btn=transform.Find("Content/ItemCanvas"+(counter+1)+"/BuyButton").GetComponent<Button>();
			btn.GetComponentInChildren<Text>().text=Texts.inst.get("BUY FOR")+" $"+k.Value.price;
			// The button name carries the product key, so onbuy can pass btn.name straight to
			// purchaseCoins.
			btn.name=k.Key;
			Utils.addEventListener(btn, onbuy , EventTriggerType.PointerDown);
			counter++;
		}
	}

	private void onbuy(Button btn)
	{
		Billing.getInstance().purchaseCoins(btn.name);
		// The panel closes 0.3 s after the purchase call through a coroutine, not at once.
		StartCoroutine(HidePanelAfter(0.3f));
	}

	private void onApplyPromoCode(Button btn)
	{
		if(transform==null)
			return;
		
		var field=transform.Find("Content/ItemCanvas0/CodeInputField");
		if(field==null || _model.selfPlayerInfo==null)
			return;
		var promocodeInput=field.GetComponent<InputField>();
		if(promocodeInput==null)
			return;
		
		var code=promocodeInput.text;
		// An empty code is rejected here, with a popup, before any request is made.
		if(code==string.Empty)
		{
			ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Invalid code"));
			return;
		}
		
		WWWClient wc=new WWWClient(this,Config.PROMO_COINS_URL+_model.selfPlayerInfo.id+"/code/"+code);
		wc.OnDone=(WWW www)=>
		{
			if(www==null)
				return;
			if(www.text=="invalid_code")
			{
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Invalid code"));
			}else if(www.text=="used_code")
			{
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("This code is already used"));
			}else if(www.text!=null && www.text.Length<=4) //valid code
			{
				var newcoins=Utils.parseInt(www.text);
				_model.numCoins=newcoins;
				LoggedLobbyScene.pendingCoinsUpdate=true;
				onClose(null);
			}
		};
		wc.Request();
		wc.OnFail=onPromoFailed;
		wc.OnDisposed=onPromoTimeout;
		wc.Timeout=8;
	}

	private void onPromoFailed(WWW www)
	{
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup("Promo Failed:\n"+www.text);
	}
	private void onPromoTimeout()
	{
	}

	private void OnAdCompleted(){
		Utils.trace("[INFO] give 1 coin");
		Billing.getInstance().reloadCoins(1);
	}

	private void OnAdShown()
	{
		try{
		}catch(Exception e){Utils.trace("[ERROR] Rewarded ADS problem: "+e.Message);}
	}
	
	/// <summary>
	/// After the delay the panel is deactivated only if it is still active.
	/// </summary>
	public IEnumerator HidePanelAfter(float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		if(this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
		}
	}

	private void onClose(Image img)
	{
		if(this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
		}
	}

	
}
