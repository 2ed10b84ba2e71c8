/*
 * Base behaviour whose Update runs the client loop once per frame. Each frame it performs any
 * scene change requested through the static pendingScene, pumps the shared connection and handles
 * at most one packet from the static globalCommandsQueue. Any code can set or append to these two
 * statics, so the next frame of whichever instance is live acts on them. Awake registers the
 * newest instance as the model's current scene. Subclasses extend OblalinUpdate, and an override
 * that skips the base call stops all this work.
 */
using UnityEngine;

using Oblalin.Client;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine.SceneManagement;

namespace Oblalin.Client
{
	public class OblalinMonoBehaviour : MonoBehaviour
	{
		
		private ModelLocator model = ModelLocator.getInstance();

		public static string pendingScene = string.Empty;
		public static List<Packet> globalCommandsQueue = new List<Packet>();
		
		protected virtual void Awake() {
			model.currentMonoScene = this;
		}
		
		protected virtual void OblalinUpdate() {
			if (OblalinMonoBehaviour.pendingScene != string.Empty) {
				Utils.trace("[SCENE] " + pendingScene);
				// The active scene must have a root object named Scripts, or scriptsObject is null
				// and the GetComponent call throws. The first MonoBehaviour on that object gets a
				// public parameterless OnSceneExit call through reflection, if it has one.
				GameObject scriptsObject = GameObject.Find("/Scripts");
				MonoBehaviour scripts = scriptsObject.GetComponent<MonoBehaviour>();
				Type scriptsClass = scripts.GetType();
				var onSceneExit = scriptsClass.GetMethod("OnSceneExit", BindingFlags.Instance | BindingFlags.Public);
				if (onSceneExit != null) {
					onSceneExit.Invoke(scripts, new object[]{});
				}
	
				if (OblalinMonoBehaviour.pendingScene == "MonopolyScene") {
					// Only this scene turns background running on, and nothing here turns it off
					// again.
					Application.runInBackground = true;
				}
	
				Scenes.currentSceneName = pendingScene;
				SceneManager.LoadScene(OblalinMonoBehaviour.pendingScene);
				// Cleared so the change is requested once. LoadScene finishes on a later frame, so
				// the rest of this update still runs in the old scene.
				OblalinMonoBehaviour.pendingScene = string.Empty;
			}

			if (model.connection != null) {
				model.connection.update();
			}

			if (OblalinMonoBehaviour.globalCommandsQueue.Count > 0) {
				// Packets are taken first in, first out, one per frame, so three queued packets
				// take three frames.
				Packet packet = OblalinMonoBehaviour.globalCommandsQueue[0];
				OblalinMonoBehaviour.globalCommandsQueue.RemoveAt(0);
				handleCommand(packet.name, packet.message);
			}
		}

		private void handleCommand(string name, Message message) {
			if (name == Commands.ACCEPT_FB_GAME_RESPONSE) {
				FBGameResponseCmd gameResp = ((FBGameResponseCmd)message);
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(
					Texts.inst.get("Do you accept a new game from")+" "+gameResp.creatorNickname + " ?",
					Texts.inst.get("Yes"),
					Texts.inst.get("No"), 
					(buttonIndex) => {
						// Index 0 is the first button, Yes. The answer may come many frames later,
						// so the connection is checked again before replying.
						if (buttonIndex == 0) {
							if (model.connection != null) {
								model.connection.Send("fb game response",new FireSocket.Packets.FBInviteGameResponse(true,gameResp.creatorID));
								model.facebookWaiting = true;
							}
						}else{
							if (model.connection != null) {
								model.connection.Send("fb game response",new FireSocket.Packets.FBInviteGameResponse(false,gameResp.creatorID));
							}
						}
					});
			}

			if (name == Commands.FB_GAME_ABORTED_RESPONSE) {
				FBGameAbortedCmd resp = ((FBGameAbortedCmd)message);
				model.facebookWaiting = false;
				//IF DISCONECT - no one canceled else - canceled
				string nickname = ((resp.abandonerID != "0") && resp.abandonerID != string.Empty) ? resp.abandonerNickname : Texts.inst.get("timeout");
				ElnovexSingleton<Elnovex.PopupManager>.instance.ShowPopup(Texts.inst.get("The game is aborted by")+" "+nickname);
			}
		}

		/// <summary>
		/// Private, so subclasses customise per-frame work through OblalinUpdate.
		/// </summary>
		private void Update()
		{
			OblalinUpdate();
		}
	}
}
