using UnityEngine;
using UnityEngine.EventSystems;
using Oblalin.Model;

/// <summary>
/// A land card in the trade panel: a click while composing an offer picks it for the trade or
/// drops it again.
/// </summary>
public class PropertyMono : MonoBehaviour, IPointerClickHandler {

	public CardVO card;
	public bool isLeft;
	public bool tutorialDisabled;

	public void OnPointerClick(PointerEventData data) {
		if (tutorialDisabled || card == null || TradePanel.panelIsOffer || TradePanel.panelIsResult)
			return;
		card.tradeSelected = !card.tradeSelected;
		transform.Find("SelectedImage").gameObject.SetActive(card.tradeSelected);
	}
}
