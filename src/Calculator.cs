/*
 * Drives a numeric keypad where digit buttons append to a string of at most five digits shown in
 * ResultText. C clears the string, and Enter passes the parsed number to onComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Calculator : MonoBehaviour {
    public Action<int> onComplete;
    string output = string.Empty;
	// Use this for initialization
	void Start () {
        transform.Find("Buttons/1").GetComponent<Button>().onClick.AddListener(()=> { write(1); });
        transform.Find("Buttons/2").GetComponent<Button>().onClick.AddListener(()=> { write(2); });
        transform.Find("Buttons/3").GetComponent<Button>().onClick.AddListener(()=> { write(3); });
        transform.Find("Buttons/4").GetComponent<Button>().onClick.AddListener(()=> { write(4); });
        transform.Find("Buttons/5").GetComponent<Button>().onClick.AddListener(()=> { write(5); });
        transform.Find("Buttons/6").GetComponent<Button>().onClick.AddListener(()=> { write(6); });
        transform.Find("Buttons/7").GetComponent<Button>().onClick.AddListener(()=> { write(7); });
        transform.Find("Buttons/8").GetComponent<Button>().onClick.AddListener(()=> { write(8); });
        transform.Find("Buttons/9").GetComponent<Button>().onClick.AddListener(()=> { write(9); });
        transform.Find("Buttons/0").GetComponent<Button>().onClick.AddListener(()=> { write(0); });
        transform.Find("Buttons/C").GetComponent<Button>().onClick.AddListener(()=> { clear(); });
        transform.Find("Buttons/Enter").GetComponent<Button>().onClick.AddListener(()=> { enter(); });
	}

    void write (int digit)
    {
        // Input stops at five digits, so the largest value is 99999, which fits in an int.
        if (output.Length == 5)
            return;
        output += digit;
        transform.Find("ResultText").GetComponent<Text>().text = output;
    }

    public void clear ()
    {
        output = string.Empty;
        // The display shows 0 after clearing, though the stored string is empty.
        transform.Find("ResultText").GetComponent<Text>().text = "0";
    }

    void enter ()
    {
        // Typing 4, 2 then Enter calls onComplete with 42; nothing happens if no handler is set.
        if (onComplete != null)
            onComplete(Utils.parseInt(output));
    }

    // Update is called once per frame
    void Update () {

    }
}
