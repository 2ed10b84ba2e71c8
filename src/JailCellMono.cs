using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own; Start and Update are empty.
/// </summary>
public class JailCellMono: MonoBehaviour {
	
	public JailCellMono()
	{
		
	}
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
