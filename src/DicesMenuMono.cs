/*
 * Lets the player pick a pawn skin from the children of Content/HolderImage. The selected skin is
 * tinted green and its get icon hidden. A free, owned or default skin is selected at once. For a
 * paid skin, the coin balance is refreshed first; then a charge is posted to the reload-coins URL,
 * and on reply the skin is marked bought in PlayerPrefs. waitingResponse blocks clicks while a
 * refresh or charge is pending. Too few coins closes the panel's parent and invokes
 * coinsMenuCallback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Oblalin.Model;
using System;

class DicesMenuMono : MonoBehaviour
{
	public GameObject closeImage;
	private ModelLocator _model=ModelLocator.getInstance();
	private GameObject holder;
	private bool waitingResponse=false;
	public bool isAnonymousUser=true;
	/// <summary>
	/// Remembers which skin is being charged, because onChargeComplete reads only a coin count from
	/// the reply.
	/// </summary>
	private string _chargedForDice="";
	public Action coinsMenuCallback;

	public DicesMenuMono()
	{
	}

	private void Start()
	{
		if(closeImage!=null)
		{
			Utils.addEventListener(closeImage.GetComponent<Image>(), onClose , EventTriggerType.PointerClick);
		}
		
		if(transform==null)
			return;
		holder=transform.Find("Content/HolderImage").gameObject;
		if(holder==null || holder.transform==null)
		  return;
		transform.Find("Text").GetComponent<Text>().text = Texts.inst.get("EXTRAS");
		
		waitingResponse=false;
		
		foreach(Transform t in holder.transform)
		{
			// Children whose name contains "default" are renamed to empty, so the empty id means
			// the default skin everywhere in this class.
			t.name=(t.name.IndexOf("default")>-1)?string.Empty:t.name;
			if(t.GetComponent<Image>()!=null)
			{
				// Unselected skins get an alpha of 1 out of 255; the selected one is opaque green.
				t.GetComponent<Image>().color=(t.name==_model.selectedDice)?new Color32(0,203,68,255):new Color32(255,255,255,1);
			}
			
			Transform cointImage=t.transform.Find("CoinsImage");
			if(cointImage!=null)
			{
				// The coin badge shows only when IAP is enabled and no purchase flag (value 1) is
				// stored in PlayerPrefs under the skin's name.
				cointImage.gameObject.SetActive(Config.ENABLE_IAP && PlayerPrefs.GetInt(t.name,0)==0);
			}
			
			Transform getIconTransform = t.Find("GetIcon");
			GameObject getIcon = (getIconTransform!=null)?getIconTransform.gameObject:null;
			if(getIcon!=null)
			{
				getIcon.SetActive(t.name!=_model.selectedDice);
				Utils.addEventListener(getIcon.GetComponent<Image>(), onGetClick, EventTriggerType.PointerClick);
			}
		}
		
	}

	private void onGetClick(Image target)
	{
		if(waitingResponse)
			return;
		string diceid=target.transform.parent.name;
		// The price is 0 when IAP is off or the skin has no entry in dicesPrices.
		int dicePrice=(Config.ENABLE_IAP && _model.dicesPrices.ContainsKey(diceid))?_model.dicesPrices[diceid]:0;
		// A skin counts as owned when IAP is off, its PlayerPrefs flag is 1, or it is the default
		// skin.
		bool alreadyBought=(!Config.ENABLE_IAP || PlayerPrefs.GetInt(diceid,0)==1 || diceid==string.Empty);
		
		// Example: a skin costs 5, the player has 3 coins, is logged in and doesn't own it. The
		// panel's parent is hidden and the coins menu opens.
		if(diceid!=string.Empty && _model.numCoins<dicePrice && !isAnonymousUser && dicePrice>0 && !alreadyBought)
		{
			//not enough coins
			gameObject.transform.parent.gameObject.SetActive(false);
			
			if(coinsMenuCallback!=null)
			{
				coinsMenuCallback();
			}
		}else if(diceid==string.Empty) //connect
		{
			selectDice(diceid);
			// Choosing the default skin clears any remembered charge target.
			_chargedForDice=string.Empty;
			_model.selectedDice=diceid;
		}else if(!Config.ENABLE_IAP || alreadyBought)
		{
			selectDice(diceid);
		}else{ //charge
			
			if(isAnonymousUser)
			{
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("To purchase this pawn, please go back to PLAY ONLINE menu"));
				return;
			}
			
			waitingResponse=true;
			// The purchase decision uses the count passed to this callback, not the cached
			// numCoins.
			_model.refreshCoins(delegate(int numCoins)
			                    {
				waitingResponse=false;
				
				if(numCoins>=dicePrice)
				{ 
					_chargedForDice=diceid;
					
					WWWClient wc= new WWWClient(this,Config.RELOAD_COINS_URL);
					wc.AddData("userID",_model.selfPlayerInfo.id+"");
					wc.AddData("productID",diceid);
					// The amount sent is read again from dicesPrices, with "0" when the key is
					// missing.
					wc.AddData("charge",_model.dicesPrices.ContainsKey(diceid)?_model.dicesPrices[diceid]+"":"0");
					wc.OnDone=onChargeComplete;
					wc.Request();
					wc.OnFail=onChargeFailed;
					wc.OnDisposed=onChargeFailed;
					wc.Timeout=8;
					
					// Clicks stay blocked until onChargeComplete or onChargeFailed clears the
					// flag.
					waitingResponse=true;
				}else{
					//not enough coins
					gameObject.transform.parent.gameObject.SetActive(false);
					
					if(coinsMenuCallback!=null)
					{
						coinsMenuCallback();
					}
				}
			});
		}
	}

	private void onChargeComplete(WWW www)
	{
		waitingResponse=false;
		// The reply text is parsed as the new coin balance.
		_model.numCoins=Utils.parseInt(www.text);
		
		//resprite
		PlayerPrefs.SetInt(_chargedForDice,1);
		selectDice(_chargedForDice);
		// The coin badge on the bought skin is found even while inactive and then hidden.
		Transform t=holder.transform.Find(_chargedForDice);
		if(t!=null)
		{
			GameObject coinsImg=Utils.FindInactiveGameObject(t.gameObject,"CoinsImage");
			coinsImg.SetActive(false);
		}
		LoggedLobbyScene.pendingCoinsUpdate=true;
	}

	/// <summary>
	/// This parameterless overload fits OnDisposed; the WWW overload below fits OnFail. Both show
	/// the same popup and close the panel.
	/// </summary>
	private void onChargeFailed()
	{
		waitingResponse=false;
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
		onClose(null);
	}

	private void onChargeFailed(WWW www)
	{
		waitingResponse=false;
		ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("Sending failed. Please try again"));
		onClose(null);
	}

	public void selectDice(string diceID)
	{	
		_model.selectedDice=diceID;
		PlayerPrefs.SetString("selectedDice",_model.selectedDice);
		foreach(Transform t in holder.transform)
		{
			GameObject go=t.gameObject;
			// Same tints as in Start, so the highlight stays consistent after a change.
			go.GetComponent<Image>().color=(go.name==_model.selectedDice)?new Color32(0,203,68,255):new Color32(255,255,255,1);
			
			Transform getIcon= t.Find("GetIcon");
			if(getIcon!=null)
			{
				getIcon.gameObject.SetActive(go.name!=_model.selectedDice);
			}
		}
	}

	private void onClose(Image img=null)
	{
		waitingResponse=false;
		gameObject.transform.parent.gameObject.SetActive(false);
	}
}
