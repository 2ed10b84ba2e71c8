/*
 * Collects a bug report message with an optional screenshot and sends it with diagnostic data to
 * the suggestion endpoint. onShow resets the form, restores the panel's position and, in
 * multiplayer, asks the server for the room log. onSend moves the panel off-screen and starts
 * onSendClick, which waits for the frame to finish, captures and downscales the screen, and posts
 * everything. closeDisabled keeps the panel open while the upload runs, and every upload callback
 * clears it and closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elnovex;
using UnityEngine.UI;
using UnityEngine.EventSystems;


internal class BugReportPanelMono : MonoBehaviour
{
    ModelLocator _model = ModelLocator.getInstance();
    public static string SCREENSHOT_FILENAME = "bugreport.png";
    bool closeDisabled = false;
    /// <summary>
    /// X position that onShow moves the panel back to after onSend pushed it off-screen.
    /// </summary>
    public static float panelX = 0;

    bool sendScreenshot = true;
    Button sendBtn = null;
    InputField inputField = null;
    // Use this for initialization
    void Start () {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);

        transform.Find("TitleText").GetComponent<Text>().text = Texts.inst.get("REPORT BUG");
        transform.Find("MessageText").GetComponent<Text>().text = Texts.inst.get("Please let us know what you did not like in the game") + " (ENGLISH !!!)";
        try{
            transform.Find("EmailText").GetComponent<Text>().text = Texts.inst.get("Email") + ":";

            sendBtn = transform.Find("SendButton").GetComponent<Button>();
            // Send stays disabled until onInputChange sees enough text.
            sendBtn.interactable = false;
            sendBtn.onClick.AddListener( () => { onSend(); });

            inputField = transform.Find("InputField").GetComponent<InputField>();
            inputField.onValueChanged.AddListener((string value) => onInputChange());

            sendBtn.interactable = false;
            inputField.text = string.Empty;
        }catch(System.Exception){}
    }

    void onSend()
    {
        string text = inputField.text;
        if (text.Length == 0)
            return;

        if (sendScreenshot) {
            // Moves the panel far off-screen so the screenshot taken at the end of the frame shows
            // the game and not the form.
            this.gameObject.transform.position = new Vector3(-9999, this.gameObject.transform.position.y, this.gameObject.transform.position.z);
        }
        StartCoroutine(onSendClick());
    }

    public void onShow(bool sendScreenshot = true)
    {
        if (sendBtn)
            sendBtn.interactable = false;
        if (inputField)
            inputField.text = string.Empty;
        this.sendScreenshot = sendScreenshot;
        if (this.gameObject != null && this.gameObject.transform != null) {
            this.gameObject.transform.position = new Vector3(panelX, this.gameObject.transform.position.y, this.gameObject.transform.position.z);
        }

        // The room log is cleared and, in multiplayer, requested anew for the current room.
        _model.roomLog = string.Empty;
        if (_model.connection != null && _model.mode == ModelLocator.MULTIPLAYER) {
            _model.connection.SendGame("get_log" , _model.roomID);
        }
    }

    void onInputChange ()
    {
        bool isLoggedUser = _model.selfPlayerInfo.nickname != string.Empty;
        // At least 15 characters are needed to send, so a 14-character message keeps the button
        // disabled.
        sendBtn.interactable = inputField.text.Length >= 15;
    }

    void onEmailChange()
    {
    }

    IEnumerator onSendClick()
    {
        sendBtn.interactable = false;
        // ReadPixels must run after rendering finishes, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        // Rough frame rate from the smoothed frame time; 0.02 s gives 50.
        int fps = (int)(1.0f / Time.smoothDeltaTime);

        string subject = transform.Find("InputField").GetComponent<InputField>().text;
        byte[] bytes = null;
        if (sendScreenshot) {
            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            try{
                float maxWidth = 1024f;
                // Screens wider than 1024 pixels are scaled down with the aspect ratio kept, so
                // 2048x1536 gives a factor of 2 and 1024x768. A resize error is only logged, and
                // the full-size image is sent.
                if (width > maxWidth) {
                    float scaleFactor = width / maxWidth;
                    int scaledHeight = (int)(height / scaleFactor);
                    TextureScaler.scale(tex, (int)maxWidth, scaledHeight, FilterMode.Bilinear);
                }
            }catch(System.Exception ex) {
                Utils.trace("Resize exception:"+ex.Message);
            }

            bytes = tex.EncodeToPNG();
            GameObject.Destroy(tex);
        }

        string version = _model.getAppVersion();
        string email = transform.Find("EmailInputField").GetComponent<InputField>().text;

        // Only the last 30000 characters of the trace log are sent, and shorter logs are sent
        // whole.
        string lastTraces = Utils.traceTexts.Substring(Mathf.Max(0, Utils.traceTexts.Length - 30000));
        string others = "[VERSION: " + version
            + " FPS: " + fps
            + " SCREEN: " + Screen.width + "x" + Screen.height
            + " RoomID: " + _model.roomID
            + " DEVICE [" + SystemInfo.deviceModel + "]"
            + " OS [" + SystemInfo.operatingSystem + "]"
            + " TRACES: [" + lastTraces + "]";

        WWWClient http = new WWWClient(this, Config.SUGGEST_URL);
        http.AddData("subject", subject);
        http.AddData("msg", subject + " | " + others);
        http.AddData("version", _model.getAppVersion());
        http.AddData("os", Config.OS);
        // Guests are labelled with the typed email, while logged users get their nickname and
        // email.
        http.AddData("username", _model.selfPlayerInfo.nickname == string.Empty ? "Guest " + email : _model.selfPlayerInfo.nickname + " | " + email);

        if (sendScreenshot) {
            string bytes64 = System.Convert.ToBase64String(bytes);
            http.AddData("image", bytes64);
        }

        http.OnDone = (www) => {
            Debug.Log ("Upload complete: "  + www.text);
            closeDisabled = false;
            onClose(null);
        };

        http.OnFail = (www) => {
            Debug.Log ("Upload FAILED: "  + www.error);
            closeDisabled = false;
            onClose(null);
        };

        http.OnDisposed = () => {
            closeDisabled = false;
            onClose(null);
        };

        // Set just before the request, so a tap on close during the upload is ignored until a
        // callback runs.
        closeDisabled = true;
        http.Request();
    }

    void onClose(Image img)
    {
        if (!closeDisabled) {
            // Hides the parent object, not the panel itself.
            this.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
}
