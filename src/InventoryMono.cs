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
		
		GameObject prefab;
		GameObject list=transform.Find("List/ContentImage").gameObject;
		foreach(Transform t in list.transform)
		{
			Destroy(t.gameObject);
		}
		foreach(CardVO cvo in propertyCards)
		{
			string prefabName=(cvo.type=="land")?"TradeLandCard":((cvo.type=="station")?"TradeStationCard":"TradeCompanyCard");
			prefab=((GameObject)Instantiate(Resources.Load("Prefabs/"+prefabName)));
			Destroy(prefab.GetComponent<PropertyMono>());
			Image cardImg=prefab.GetComponent<Image>();
			
			if(cvo.isMortaged)
			{
				cardImg.sprite=Resources.Load<Sprite>("Images/panels/card_bg_small_mortgaged");
			}
			
			GameObject cardSelectedImage=prefab.transform.Find("SelectedImage").gameObject;
			cardSelectedImage.SetActive(false);
			if(cvo.type=="land")
			{
				LandVO lvo=(LandVO) cvo;
				GameObject houseImage=prefab.transform.Find("HousesImage").gameObject;
				Image housesImage=houseImage.GetComponent<Image>();
				
				houseImage.SetActive(lvo.numHouses>0 || lvo.hasHotel);
				if(lvo.numHouses>0)
				{
					housesImage.sprite=Resources.Load<Sprite>("Images/panels/houses"+lvo.numHouses);
				}
				if(lvo.hasHotel)
				{
					housesImage.sprite=Resources.Load<Sprite>("Images/panels/hotel");
				}
				
				Text cardPrice=prefab.transform.Find("PriceText").GetComponent<Text>();
				cardPrice.text="$"+cvo.mortage*2;
				cardPrice.color=(lvo.colorID=="yellow")?new Color32(0,0,0,255):new Color32(255,255,255,255);
				
				Image cardColor=prefab.transform.Find("ColorImage").GetComponent<Image>();
				if(!_model.colors.ContainsKey(lvo.colorID))
				{
					Utils.trace("[ERROR] color not exist "+lvo.colorID);
				}
				cardColor.color=(_model.colors.ContainsKey(lvo.colorID))?_model.colors[lvo.colorID]:new Color32();
				
				GameObject cardName=prefab.transform.Find("NameText").gameObject;
				Text cardText=cardName.GetComponent<Text>();
				var nameType=(System.Array.IndexOf(MonopolyScene.boardConsts,cvo.name)==-1 && MonopolyScene.getNameType()!=string.Empty)?MonopolyScene.getNameType()+"_":string.Empty;
				var cardNameStr=Texts.inst.get(nameType+cvo.name);
				cardText.text=string.Empty+cardNameStr[0];
				cardText.text=cardText.text.ToUpper();
				cardName.SetActive(lvo.numHouses==0 && !lvo.hasHotel);
			}else if(cvo.type=="company")
			{
				CompanyVO cvo1=(CompanyVO) cvo;
				Image cardIcon=prefab.transform.Find("IconImage").GetComponent<Image>();
				cardIcon.sprite=(cvo1.isLamp)?Resources.Load<Sprite>("Images/panels/lamp"):Resources.Load<Sprite>("Images/panels/water");
			}else if(cvo.type=="station")
			{
				GameObject cardName=prefab.transform.Find("NameText").gameObject;
				var nameType=(System.Array.IndexOf(MonopolyScene.boardConsts,cvo.name)==-1 && MonopolyScene.getNameType()!=string.Empty)?MonopolyScene.getNameType()+"_":string.Empty;
				var cardNameStr=Texts.inst.get(nameType+cvo.name);
				Text cardText=cardName.GetComponent<Text>();
				var spaceIndex=cardNameStr.IndexOf(" ");
				if(spaceIndex!=-1 && spaceIndex>0 && spaceIndex<Mathf.Clamp(cardNameStr.Length-1,0,50))
				{
					cardText.text=string.Empty+cardNameStr.Substring(spaceIndex+1,Mathf.Min(2,cardNameStr.Length-spaceIndex-1));
				}else{
					cardText.text=string.Empty+cardNameStr[0];
				}
				cardText.text=cardText.text.ToUpper();
			}
			prefab.transform.SetParent(list.transform, false);
		}
	}
	
	
	// Update is called once per frame
	void Update()
	{

	}
}
