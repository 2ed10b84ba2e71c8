/*
 * Shows the rules screen. Start activates the desktop view, sets the title and wires the back,
 * video and tutorial buttons. It then hides every language's help panel and shows the one for the
 * current language, making it the scroll view's content. The tutorial button starts a
 * single-player game with fixed settings in tutorial mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Elnovex;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Oblalin.Client;
using Oblalin;

public class RulesScene : OblalinMonoBehaviour {

	private ModelLocator _model = ModelLocator.getInstance ();
    private bool exitedBack = false;
    private int KEYCODE_ESCAPE = 4;
    /// <summary>
    /// Codes are matched to panels named "Content_" plus the code, such as Content_DE.
    /// </summary>
    private string[] supportedHelpLangs = new string[] { "EN", "DE", "ID", "BG", "ES", "RU", "ZH", "IT", "CS", "HI", "FR", "PT", "PL", "JA", "TR" };

    void Start () {

    GameObject canvas = GameObject.Find ("Init Canvas");
    Utils.FindInactiveGameObject(canvas, "DesktopView").SetActive(true);
		string title = Texts.inst.get ("Rules");
		GameObject.Find ("Init Canvas/DesktopView/TitleText").GetComponent<Text> ().text = title;
	
		Button backButton = GameObject.Find ("BackButton").GetComponent<Button> ();
		backButton.onClick.AddListener (() => onBackClick());

        Button youTubeButton = GameObject.Find("YouTubeButton").GetComponent<Button>();
        youTubeButton.onClick.AddListener(() => onYouTubeClick());

        Button tutorialButton = GameObject.Find("TutorialButton").GetComponent<Button>();
        tutorialButton.onClick.AddListener(() => onTutorialClick());

        var holder = GameObject.Find("Init Canvas/DesktopView/HolderImage/");

        // Hide all lang's
        foreach (string lang in supportedHelpLangs)
        {
            Debug.Log("Iter" + lang);
            GameObject content = Utils.FindInactiveGameObject(holder, "Content_" + lang);
            // Missing panels are skipped here, so a listed language without a panel does not stop
            // the loop.
            if(content != null)
                 content.SetActive(false);
        }
        
        //setHelpLang
        {
            {
                // The lookup compares Texts.inst.lang as is against the upper-case codes: "DE"
                // shows Content_DE, while a value not in the list falls back to Content_EN.
                string currentLang = (System.Array.IndexOf(supportedHelpLangs, Texts.inst.lang) != -1) ? Texts.inst.lang.ToUpper() : "EN";

                GameObject content = Utils.FindInactiveGameObject(holder, "Content_" + currentLang);
                content.SetActive(true);

                RectTransform rectTransform = content.GetComponent<RectTransform>();
                // Pointing the ScrollRect at the shown panel makes scrolling move that language's
                // text.
                GameObject.Find("Init Canvas/DesktopView/HolderImage/").GetComponent<ScrollRect>().content = rectTransform;
            }
        }

    }

    private void onYouTubeClick() {
        Application.OpenURL(Config.YOUTUBE_GAMEPLAY);
    }

    private void onTutorialClick() {
            RollGenerator.resetTutorial();
	
		        // Two robot levels of "0" are joined as "0|0" for robotLevels.
		        List<string> levels = new List<string> ();
		            levels.Add ("0");
		            levels.Add ("0");

		        _model.gameType="regular";

		        // These settings go to MonopolyScene through Scenes.Load: three players with
		        // robots, 2000 starting money and tutorialMode on.
		        Dictionary<string, string> param = new Dictionary<string, string> ();
		            param.Add ("isSinglePlayer", "true");
		            param.Add ("startMoney", "2000");
		            param.Add ("numPlayers", "3");
		            param.Add ("isRobots", "true");
		            param.Add ("robotLevels", string.Join ("|", levels.ToArray ()));
		            param.Add ("rentInJail", "true");
		            param.Add ("parkingPays", "true");
		            param.Add ("preboughtLands", "false");
		            param.Add ("playerName", Texts.inst.get ("Player"));
		            param.Add ("tutorialMode", "true");
	
		        Scenes.Load ("MonopolyScene", param);



    }

	private void onBackClick () {
		Scenes.Load ("InitScene");
	}

}
