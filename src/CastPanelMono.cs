/*
 * Fills a panel with localized steps for watching the game on a TV and shows a code built from the
 * current game type and room. The code is set in Start and refreshed by onShow, and the close
 * image hides the parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class CastPanelMono : MonoBehaviour
{
    ModelLocator _model = ModelLocator.getInstance();
    bool closeDisabled = false;
    public static float panelX = 0;
    // Use this for initialization
    void Start () {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);

        transform.Find("TitleText").GetComponent<Text>().text = Texts.inst.get("WATCH ON TV");
        transform.Find("MessageText").GetComponent<Text>().text = Texts.inst.get("To play Oblalin with family and watch on your TV, follow these steps") + ":";
        try{
            transform.Find("Step1Text").GetComponent<Text>().text = Texts.inst.get("Download Steam version of Oblalin on your PC");
            transform.Find("Step2Text").GetComponent<Text>().text = Texts.inst.get("Connect your PC to your TV and open Oblalin in your TV screen");
            transform.Find("Step3Text").GetComponent<Text>().text = Texts.inst.get("On the first Oblalin screen, tap the 'TV Cast' icon and enter the following code") + ":";

            Button downloadButton = transform.Find("DownloadButton").GetComponent<Button>();
            downloadButton.GetComponentInChildren<Text>().text = Texts.inst.get("DOWNLOAD");
            downloadButton.onClick.AddListener( () => { onDownload(); });
            transform.Find("CodeText").GetComponentInChildren<Text>().text = GetCode();
        }catch(System.Exception){}
    }

    void onDownload()
    {
        Application.OpenURL(Config.STEAM_STORE_URL);
    }

    public void onShow()
    {
        this.transform.Find("CodeText").GetComponentInChildren<Text>().text = GetCode();
    }

    string GetCode ()
    {
        // IndexOf gives -1 for an unknown game type, so the id becomes 0 and the code is "ERROR";
        // otherwise ids start at 1.
        int gameTypeId = System.Array.IndexOf(_model.gameTypes, _model.gameType) + 1;
        if (gameTypeId == 0)
            return "ERROR";

		// The id and room id are joined as text, so the third game type in room "45" gives "345".
		return string.Empty + gameTypeId + _model.roomID;
    }

    void onClose(Image img)
    {
        if (!closeDisabled) {
            this.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
}
