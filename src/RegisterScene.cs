/*
 * Drives the account registration form. Start localises the labels, looks up every input, toggle
 * and error text by name, and wires the back, register, terms and privacy-policy handlers.
 * onRegisterClick checks every field locally. Only if all checks pass does it send the values to
 * the server as escaped URL path segments, with the register button disabled. onRegisterResult
 * maps the numeric reply to a field error or a popup; on code 9 it saves the credentials for
 * automatic login and returns to the online scene. The failure and disposal handlers re-enable the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Elnovex;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;
using System.Linq;
using System.Text.RegularExpressions;
using Oblalin.Client;

public class RegisterScene : OblalinMonoBehaviour {
	private Button backButton;
	private Button registerButton;
	private InputField usernameInput;
	private InputField passwordInput;
	private InputField password2Input;
	private InputField emailInput;
	private Toggle termsCheckbox;
    private Toggle consentCheckbox;
	private Text termsText;
	private Text emailErrorText;
	private Text passwordErrorText;
	private Text password2ErrorText;
	private Text usernameErrorText;
	private Text termsErrorText;
    private Text consentErrorText;
	private ModelLocator model = ModelLocator.getInstance ();	
	
	void Start () {
		GameObject UICanvasObject = GameObject.Find ("UI Canvas");
		GameObject popupManagerObject = Utils.FindInactiveGameObject (UICanvasObject, "PopupManager");
		// The popup manager is found even while inactive and is switched on before any popup is
		// shown.
		popupManagerObject.SetActive(true);

		Text title = GameObject.Find ("Title Text").GetComponent<Text> ();
		title.text = Texts.inst.get ("Registration").ToUpper ();
		GameObject.Find ("UI Canvas/UsernameText").GetComponent<Text> ().text = Texts.inst.get ("Username");
		GameObject.Find ("UI Canvas/PasswordText").GetComponent<Text> ().text = Texts.inst.get ("Password");
		GameObject.Find ("UI Canvas/Password2Text").GetComponent<Text> ().text = Texts.inst.get ("Password again");
		GameObject.Find ("UI Canvas/EmailText").GetComponent<Text> ().text = Texts.inst.get ("Email");
		GameObject.Find ("UI Canvas/TermsToggle/Label").GetComponent<Text> ().text = Texts.inst.get ("I accept");
        GameObject.Find("UI Canvas/ConsentToggle/Label").GetComponent<Text>().text = Texts.inst.get("I give consent to store my data, defined in");
        termsText = GameObject.Find ("TermsText").GetComponent<Text> ();
		termsText.text = Texts.inst.get ("terms of use");
		registerButton = GameObject.Find ("RegisterButton").GetComponent<Button>();
		registerButton.GetComponentInChildren<Text>().text = Texts.inst.get("Register me").ToUpper();

		usernameInput= GameObject.Find ("UsernameInput").GetComponent<InputField> ();
		passwordInput= GameObject.Find ("PasswordInput").GetComponent<InputField> ();
		password2Input= GameObject.Find ("Password2Input").GetComponent<InputField> ();
		emailInput= GameObject.Find ("EmailInput").GetComponent<InputField> ();
		termsCheckbox = GameObject.Find ("TermsToggle").GetComponent<Toggle> ();
        consentCheckbox = GameObject.Find("ConsentToggle").GetComponent<Toggle>();
		usernameErrorText = GameObject.Find ("UsernameErrorText").GetComponent<Text> ();
		passwordErrorText = GameObject.Find ("PasswordErrorText").GetComponent<Text> ();
		password2ErrorText = GameObject.Find ("Password2ErrorText").GetComponent<Text> ();
		emailErrorText = GameObject.Find ("EmailErrorText").GetComponent<Text> ();
		termsErrorText = GameObject.Find ("TermsErrorText").GetComponent<Text> ();
        consentErrorText = GameObject.Find("ConsentErrorText").GetComponent<Text>();
        backButton = GameObject.Find ("BackButton").GetComponent<Button> ();
		backButton.onClick.AddListener (() => {onBackClick();});

		// Clicking the terms text opens the terms page; the privacy-policy text below opens the
		// privacy page.
		Utils.addEventListener (termsText, onTermsClick);
		Utils.addEventListener (registerButton, onRegisterClick);


        Utils.addEventListener(GameObject.Find("PrivacyPolicyText").GetComponent<Text>(), onConsentClick);

    }
	
	private void onTermsClick(Text terms) {
		Application.OpenURL(Config.TERMS_URL);
	}

    private void onConsentClick(Text privacyPolicy) {
        Application.OpenURL(Config.PRIVACY_POLICY_URL);
    }

    private void onRegisterClick(Button registerBtn) {
		bool hasErrors = false;
		// All six error labels are cleared first, so messages from an earlier attempt do not
		// linger.
		usernameErrorText.text = passwordErrorText.text = password2ErrorText.text = emailErrorText.text = termsErrorText.text = consentErrorText.text = "";
		// Each check below runs whatever the earlier ones found, so every invalid field gets its
		// message in one pass.
		if (!RegexUtilities.IsValidEmail (emailInput.text)) {
			hasErrors = true;
			emailErrorText.text = Texts.inst.get ("Invalid email");
		} 
		// Username must be 4 to 16 ASCII letters, digits or underscores: "ab_1" passes, while
		// "abc" or a 17-character name fails.
		Regex usernameRegex = new Regex("^[a-zA-Z0-9_]{4,16}$");
		if ((usernameInput.text.Length < 4) || !usernameRegex.IsMatch (usernameInput.text)) {
			hasErrors = true;
			
			usernameErrorText.text = Texts.inst.get ("Enter at least 4 symbols") + "\n" + Texts.inst.get ("Enter only letters and digits");
		}
		// Password only needs 4 characters; what they are is not restricted.
		if ((passwordInput.text.Length < 4)) {
			hasErrors = true;
			passwordErrorText.text = Texts.inst.get ("Enter at least 4 symbols");
		}
		if ((passwordInput.text != password2Input.text)) {
			hasErrors = true;
			password2ErrorText.text =  Texts.inst.get ("Password does not match");
		}
		if (!termsCheckbox.isOn) {
			hasErrors = true;
			termsErrorText.text =  Texts.inst.get ("Please accept terms of use");
		}
        if (!consentCheckbox.isOn) {
            hasErrors = true;
            consentErrorText.text = Texts.inst.get("Please consent to privacy policy");
        }
		if (!hasErrors) {
			
			// Disabled to block repeat submissions. The failure and dispose handlers and any
			// unsuccessful result turn it back on; a successful result leaves the scene instead.
			registerButton.interactable = false;
			// Each value is escaped as a path segment, so a password "a/b c" is sent as
			// "a%2Fb%20c" and cannot split the URL.
			WWWClient request = new WWWClient(this, Config.REGISTER_URL+"/username/"+Uri.EscapeDataString(usernameInput.text)+"/password/"+Uri.EscapeDataString(passwordInput.text)+"/password2/"+Uri.EscapeDataString(password2Input.text)+"/email/"+Uri.EscapeDataString(emailInput.text));
			request.OnDone = delegate(WWW www) {
				onRegisterResult(www);
			};
			request.Request();
			request.OnFail = delegate(WWW www) {
				onRegisterFailed(www);
			};
			// OnDisposed is treated as a timeout and shows the same message as a failure.
			request.OnDisposed = delegate() {
				onRegisterTimeout();
			};
			request.Timeout = 8;
		}
	}
	
	private void onBackClick () {
		Scenes.Load ("OnlineScene");
	}
	
	private void onRegisterResult(WWW www) {
		// The reply body is parsed as an integer status code.
		int nResult = Utils.parseInt(www.text);
		usernameErrorText.text = termsErrorText.text = emailErrorText.text = password2ErrorText.text = passwordErrorText.text = "";
		switch (nResult)
		{
		// Codes 1 to 4 mark the matching field; code 5 reports too many registrations from one
		// address.
		case 1:
			password2ErrorText.text = Texts.inst.get ("Password does not match");
			break;
		case 2:
			usernameErrorText.text = Texts.inst.get ("Enter at least 4 symbols") + "\n" + Texts.inst.get ("Enter only letters and digits");
			break;
		case 3:
			emailErrorText.text = Texts.inst.get ("Email is taken");
			break;
		case 4:
			usernameErrorText.text = Texts.inst.get ("Username is taken");
			break;
        case 5:
                PopupManager.instance.ShowPopup("Multiple registrations from this IP. Please try again in few minutes");
            break;
        }
		
		//login success
		if (nResult == 9) {
			Debug.Log ("registered" );
			// Code 9 stores the new credentials in the shared model and in PlayerPrefs with
			// remember-me on, so the online scene can log in with them; rememberMeID is reset to
			// 0.
			model.selfPlayerInfo.nickname = usernameInput.text;
			model.selfPlayerInfo.password = passwordInput.text;
			PlayerPrefs.SetInt ("rememberMe", 1);
			PlayerPrefs.SetString ("rememberMeUsername", usernameInput.text);
			PlayerPrefs.SetString ("rememberMePassword", passwordInput.text);
            PlayerPrefs.SetInt("rememberMeID", 0);
            Scenes.Load("OnlineScene");
		}
		else
			registerButton.interactable = true;
	}
	
	private void onRegisterTimeout() {
		registerButton.interactable = true;
		PopupManager.instance.ShowPopup (Texts.inst.get("Register failed. Please ensure you have internet and try again"));
	}
	
	private void onRegisterFailed(WWW www) {
		registerButton.interactable = true;
		PopupManager.instance.ShowPopup (Texts.inst.get("Register failed. Please ensure you have internet and try again"));
	}
	
	
	protected override void OblalinUpdate() {
		base.OblalinUpdate ();
		
		// Escape returns to the online scene, the same as the back button.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			onBackClick ();
		}
	}
}
