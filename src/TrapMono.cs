using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Oblalin.Model;

/// <summary>
/// Drives two hinged doors that close and open a trap, then hides the trap shortly after it
/// opens.
/// </summary>
public class TrapMono : MonoBehaviour {
    private bool isClosed = false;

	void Start () 
	{
	}
	
	public void close() 
	{
	    // The flag makes repeated calls do nothing, so a tween is never restarted partway through.
	    if (isClosed) return;
	    isClosed = true;
	    // The hinges turn opposite ways, to 270 and 90 degrees, so the two doors swing toward each
	    // other.
	    iTween.RotateTo(transform.Find("Hinge1").gameObject, iTween.Hash("rotation", new Vector3(0, 0, 270), "isLocal", true, "time", 0.25f, "easetype", iTween.EaseType.linear));
	    iTween.RotateTo(transform.Find("Hinge2").gameObject, iTween.Hash("rotation", new Vector3(0, 0, 90), "isLocal", true, "time", 0.25f, "easetype", iTween.EaseType.linear));
    }

	public void open() 
	{
	    if (!isClosed) return;
	    isClosed = false;
	    iTween.RotateTo(transform.Find("Hinge1").gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "isLocal", true, "time", 0.25f, "easetype", iTween.EaseType.linear));
	    iTween.RotateTo(transform.Find("Hinge2").gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "isLocal", true, "time", 0.25f, "easetype", iTween.EaseType.linear));
        
        // The object is hidden 1 s after opening starts, well after the 0.25 s swing finishes.
        StartCoroutine(CloseAfter(1.0f));
    }

    public IEnumerator CloseAfter(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        gameObject.SetActive(false);
    }
}
