/*
 * Builds its popup lazily the first time one is shown: a panel with a message text, an input field
 * and two buttons, each created as a new child object with components added. Every public overload
 * funnels into show, which fills the message, shows or hides the input, labels and shows one
 * button per label, and stores a single callback. A click hides the panel and then passes the
 * input's text and the button's index to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Elnovex {

	/// <summary>
	/// Modal popup of a scene, on the scene's PopupManager object: a message, an optional input
	/// field and up to two buttons (PopupButton0, PopupButton1). The callback gets the index of the
	/// pressed button (0 = first); the popup hides first.
	/// </summary>
	public class PopupManager : ElnovexSingleton<PopupManager> {

		private GameObject panel;
		private Text messageText;
		private InputField input;
		private Button[] buttons;
		private Action<string, int> onButton;

		public void ShowPopup(string text) {
			ShowPopup(text, Texts.inst.get("OK"), null);
		}

		public void ShowPopup(string text, UnityAction<int> callback) {
			ShowPopup(text, Texts.inst.get("OK"), callback);
		}

		public void ShowPopup(string text, string button0, UnityAction<int> callback) {
			// An index-only callback is wrapped so that the input text is dropped, while a null
			// callback stays null, so a click then only hides the popup.
			show(text, false, string.Empty, new string[] { button0 }, callback == null ? null : (Action<string, int>)((s, i) => callback(i)));
		}

		public void ShowPopup(string text, string button0, string button1, UnityAction<int> callback) {
			show(text, false, string.Empty, new string[] { button0, button1 }, callback == null ? null : (Action<string, int>)((s, i) => callback(i)));
		}

		public void ShowInputPopup(string text, string inputText, string placeholder, string okText, Action<string, int> callback) {
			show(text, true, inputText, new string[] { okText }, callback);
		}

		public void ShowInputPopup2(string text, string inputText, string placeholder, string button0, string button1, Action<string, int> callback) {
			show(text, true, inputText, new string[] { button0, button1 }, callback);
		}

		public void HidePopup() {
			if (panel != null)
				panel.SetActive(false);
		}

		private void show(string text, bool withInput, string inputText, string[] labels, Action<string, int> callback) {
			build();
			panel.SetActive(true);
			messageText.text = text;
			input.gameObject.SetActive(withInput);
			input.text = inputText;
			// Only two buttons exist, so labels past the second are ignored. With one label, as
			// ShowPopup(text) gives, button 0 shows the OK text and button 1 is hidden with its
			// text cleared.
			for (int i = 0; i < buttons.Length; i++) {
				buttons[i].gameObject.SetActive(i < labels.Length);
				buttons[i].GetComponentInChildren<Text>().text = i < labels.Length ? labels[i] : string.Empty;
			}
			// A later show replaces any pending callback, so the earlier popup's caller is never
			// called.
			onButton = callback;
		}

		private void onClick(int index) {
			// The callback is taken and cleared before hiding and calling it, so a callback that
			// opens another popup keeps that popup's new callback instead of having it wiped.
			Action<string, int> callback = onButton;
			onButton = null;
			HidePopup();
			// The input's text is passed even when the input was hidden; it then holds the
			// inputText of the last show, which is empty for plain popups.
			if (callback != null)
				callback(input.text, index);
		}

		private void build() {
			// A set panel means the objects already exist, so show can call build every time.
			if (panel != null)
				return;
			panel = child(transform, "PopupPanel").gameObject;
			messageText = child(panel.transform, "PopupText").gameObject.AddComponent<Text>();
			input = child(panel.transform, "PopupInput").gameObject.AddComponent<InputField>();
			buttons = new Button[2];
			for (int i = 0; i < buttons.Length; i++) {
				Transform b = child(panel.transform, "PopupButton" + i);
				child(b, "Text").gameObject.AddComponent<Text>();
				buttons[i] = b.gameObject.AddComponent<Button>();
				// The loop variable is copied because each lambda would otherwise share it and see
				// 2 after the loop, so both buttons would report index 2.
				int index = i;
				buttons[i].onClick.AddListener(() => onClick(index));
			}
		}

		/// <summary>
		/// This always creates a new empty object under parent rather than looking one up; false
		/// keeps its local position, rotation and scale as they are.
		/// </summary>
		private static Transform child(Transform parent, string name) {
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.transform;
		}
	}
}
