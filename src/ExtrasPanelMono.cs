/*
 * A panel of four joke sounds, each of which can be played locally or sent to the game for a coin
 * cost. Sending closes the panel first. If IAP is on and the balance is below the cost, it opens
 * the coins menu through coinsMenuCallback. Otherwise it passes a JokeRequestCmd to
 * sendGameCallback under "joke_sound".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using FireSocket.Packets;

class ExtrasPanelMono : MonoBehaviour
{
	private ModelLocator _model;
	/// <summary>
	/// Coin cost per sound id. The keys must match the sounds array in Start, because onSendClick
	/// looks up the price by that same string.
	/// </summary>
	private Dictionary<string,int> soundPrices;
	public Action coinsMenuCallback;
	public Action<string, OutPacketMessage> sendGameCallback;

	public ExtrasPanelMono()
	{
		_model=ModelLocator.getInstance();
		soundPrices = new Dictionary<string,int>() {
			{"laugh",2},
			{"hoho",2},
			{"hihihi",2},
			{"cry",1}
		};
	}

	void Start()
	{
		Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
		transform.Find("TitleText").GetComponent<Text>().text=Texts.inst.get("EXTRAS");
		string[] sounds=new string[]{"laugh","hoho","hihihi","cry"};
		// RowItem1 to RowItem4 map to sounds[i-1]; for example, RowItem4 sends "cry" at a cost of
		// 1.
		for(int i=1;i<=4;i++)
		{ 
			var sendImage=transform.Find("RowItem"+i+"/SendImage").GetComponent<Image>();
			var priceImage=transform.Find("RowItem"+i+"/Image").GetComponent<Image>();
			Utils.addEventListener(sendImage, onSendClick, sounds[i-1] , EventTriggerType.PointerClick);
			// The price badge shows only when IAP is enabled.
			priceImage.gameObject.SetActive(Config.ENABLE_IAP);
			
			var playImage=transform.Find("RowItem"+i+"/PlayIconImage").GetComponent<Image>();
			Utils.addEventListener(playImage, onPlayClick, sounds[i-1] , EventTriggerType.PointerClick);
		}
	}

	public void updateCoins()
	{
		transform.Find("CoinsText").gameObject.SetActive(Config.ENABLE_IAP);
		transform.Find("CoinsImage").gameObject.SetActive(Config.ENABLE_IAP);
		transform.Find("CoinsText").GetComponent<Text>().text = string.Empty+_model.numCoins;
	}

	private void onSendClick(Image target,string data)
	{
		sendJokeSound(data,soundPrices[data]);

	}

	private void onPlayClick(Image target,string data)
	{
		SoundUtils.instance.playSound(data, 0, -1);
	}

	private void sendJokeSound(string jokeID,int cost)
	{
		onClose(null);
		// With IAP off the balance is not checked, and the sound is sent with its listed cost.
		if(_model.numCoins<cost && Config.ENABLE_IAP)
		{
			coinsMenuCallback();
		}else{
			sendGameCallback("joke_sound", new JokeRequestCmd(cost,jokeID));
		}
	}

	
	private void onClose(Image img)
	{
		gameObject.transform.parent.gameObject.SetActive(false);
	}

	
}
