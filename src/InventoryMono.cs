/*
 * Fills a player's inventory panel. The title is the username, and the pawn sprite is a default
 * chosen by colorID when pawnID is empty. invalidate clears the old cards in List/ContentImage and
 * instantiates a land, station or company prefab per card. Each card has its PropertyMono removed
 * and is dressed by type before being parented under the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Oblalin.Model;

public class InventoryMono: MonoBehaviour
{
	private ModelLocator _model=ModelLocator.getInstance();

	public InventoryMono()
	{

	}
	// Use this for initialization
	void Start()
	{
	}

	public void invalidate(CardVO[] propertyCards, PlayerVO player)
	{
		Text titleText = transform.Find("TitleText").GetComponent<Text>();
		titleText.text=player.username;
		Image pawnImage=transform.Find("PawnImage").GetComponent<Image>();
		if(player.pawnID==string.Empty)
		{
			pawnImage.sprite=Resources.Load<Sprite>("Images/pawns/default_"+player.colorID);
		}else{
			pawnImage.sprite=Resources.Load<Sprite>("Images/pawns/"+player.pawnID);
		}
		
		GameObject cardObj;
		GameObject list=transform.Find("List/ContentImage").gameObject;
		// Destroy takes effect at the end of the frame, so old children still exist while the new
		// cards are added.
		foreach(Transform child in list.transform)
		{
			Destroy(child.gameObject);
		}
		foreach(CardVO card in propertyCards)
		{
			// Any type other than "land" or "station" uses the company prefab.
			string prefabName=(card.type=="land")?"TradeLandCard":((card.type=="station")?"TradeStationCard":"TradeCompanyCard");
			cardObj=((GameObject)Instantiate(Resources.Load("Prefabs/"+prefabName)));
			Destroy(cardObj.GetComponent<PropertyMono>());
			Image cardImg=cardObj.GetComponent<Image>();
			
			if(card.isMortaged)
			{
				cardImg.sprite=Resources.Load<Sprite>("Images/panels/card_bg_small_mortgaged");
			}
			
			GameObject cardSelectedImage=cardObj.transform.Find("SelectedImage").gameObject;
			cardSelectedImage.SetActive(false);
			if(card.type=="land")
			{
				LandVO landCard=(LandVO) card;
				GameObject housesObj=cardObj.transform.Find("HousesImage").gameObject;
				Image housesImage=housesObj.GetComponent<Image>();
				
				// The houses sprite follows the count, so 3 loads houses3. A hotel overrides it
				// because its sprite is assigned last.
				housesObj.SetActive(landCard.numHouses>0 || landCard.hasHotel);
				if(landCard.numHouses>0)
				{
					housesImage.sprite=Resources.Load<Sprite>("Images/panels/houses"+landCard.numHouses);
				}
				if(landCard.hasHotel)
				{
					housesImage.sprite=Resources.Load<Sprite>("Images/panels/hotel");
				}
				
				Text cardPrice=cardObj.transform.Find("PriceText").GetComponent<Text>();
				// The shown price is twice the mortgage value; for example, mortage 60 shows
				// "$120".
				cardPrice.text="$"+card.mortage*2;
				// Yellow lands get black price text; all others get white.
				cardPrice.color=(landCard.colorID=="yellow")?new Color32(0,0,0,255):new Color32(255,255,255,255);
				
				Image cardColor=cardObj.transform.Find("ColorImage").GetComponent<Image>();
				if(!_model.colors.ContainsKey(landCard.colorID))
				{
					Utils.trace("[ERROR] color not exist "+landCard.colorID);
				}
				// An unknown colour id logs an error and falls back to a default Color32.
				cardColor.color=(_model.colors.ContainsKey(landCard.colorID))?_model.colors[landCard.colorID]:new Color32();
				
				GameObject cardName=cardObj.transform.Find("NameText").gameObject;
				Text cardText=cardName.GetComponent<Text>();
				// Names not in boardConsts get getNameType() plus "_" as a prefix before the text
				// lookup, unless that name type is empty.
				var namePrefix=(System.Array.IndexOf(MonopolyScene.boardConsts,card.name)==-1 && MonopolyScene.getNameType()!=string.Empty)?MonopolyScene.getNameType()+"_":string.Empty;
				var cardNameStr=Texts.inst.get(namePrefix+card.name);
				// Land cards show only the first letter, upper-cased, and it is hidden when the
				// land has houses or a hotel.
				cardText.text=string.Empty+cardNameStr[0];
				cardText.text=cardText.text.ToUpper();
				cardName.SetActive(landCard.numHouses==0 && !landCard.hasHotel);
			}else if(card.type=="company")
			{
				CompanyVO companyCard=(CompanyVO) card;
				Image cardIcon=cardObj.transform.Find("IconImage").GetComponent<Image>();
				cardIcon.sprite=(companyCard.isLamp)?Resources.Load<Sprite>("Images/panels/lamp"):Resources.Load<Sprite>("Images/panels/water");
			}else if(card.type=="station")
			{
				GameObject cardName=cardObj.transform.Find("NameText").gameObject;
				var namePrefix=(System.Array.IndexOf(MonopolyScene.boardConsts,card.name)==-1 && MonopolyScene.getNameType()!=string.Empty)?MonopolyScene.getNameType()+"_":string.Empty;
				var cardNameStr=Texts.inst.get(namePrefix+card.name);
				Text cardText=cardName.GetComponent<Text>();
				var spaceIndex=cardNameStr.IndexOf(" ");
				// Stations show up to two characters after the first space; for example, "North
				// Station" gives "ST". If there is no space, the space leads or ends the name, or
				// it sits at index 50 or later, the first letter is used.
				if(spaceIndex!=-1 && spaceIndex>0 && spaceIndex<Mathf.Clamp(cardNameStr.Length-1,0,50))
				{
					cardText.text=string.Empty+cardNameStr.Substring(spaceIndex+1,Mathf.Min(2,cardNameStr.Length-spaceIndex-1));
				}else{
					cardText.text=string.Empty+cardNameStr[0];
				}
				cardText.text=cardText.text.ToUpper();
			}
			// Passing false keeps the prefab's local layout instead of its world position.
			cardObj.transform.SetParent(list.transform, false);
		}
	}
	
	
	// Update is called once per frame
	void Update()
	{

	}
}
