using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a player reference and a listener flag for other code to read; it has no behaviour of its
/// own.
/// </summary>
public class TradeButtonMono : MonoBehaviour{
	public Oblalin.Model.PlayerVO player = null;
	public bool hasListener = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
