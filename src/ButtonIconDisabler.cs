/*
 * Fades an icon to 0.3 alpha while its parent Button is not interactable and back to full alpha
 * when it is. The Image color changes only when the interactable state flips, and the parent must
 * have a Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonIconDisabler : MonoBehaviour {
    Button holderButton = null;
    bool iconVisible = true;
    // Use this for initialization
    void Start () {
        this.holderButton = this.transform.parent.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update () {
        if (holderButton.interactable != iconVisible)
        {
            iconVisible = holderButton.interactable;
            Color currColor = GetComponent<Image>().color;
            Color newColor = iconVisible ? new Color(currColor.r, currColor.g, currColor.b, 1) :
            new Color(currColor.r, currColor.g, currColor.b, 0.3f);
            GetComponent<Image>().color = newColor;
        }
    }
}
