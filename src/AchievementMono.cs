/*
 * Fills an achievement-unlocked panel and removes it on close. setData writes localized headings,
 * the achievement's text, the completed/total count, the stored XP, an icon and the XP and coin
 * rewards. Start wires the close image, whose click destroys this object's parent, not just this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.server;

public class AchievementMono : MonoBehaviour {
	
	void Start () {
		Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
	}
		
	void Update () {
			
	}

	public void setData(Achievement achievement) {
		transform.Find("TitleText").GetComponent<Text>().text = Texts.inst.get("achievement");
		transform.Find("SubTitleText").GetComponent<Text>().text = Texts.inst.get("achievement_unlocked");
		transform.Find("Text").GetComponent<Text>().text = Texts.inst.get(achievement.id);
		int total = AchievementsManager.getInstance().numTotalAchievements;
		int completed = AchievementsManager.getInstance().numCompletedAchievements;
		transform.Find("TotalProgressText").GetComponent<Text>().text =  Texts.inst.get("completed")+" "+completed+"/"+total ;
		transform.Find("XPTotalProgressText").GetComponent<Text>().text =  Texts.inst.get("XP")+" "+PlayerPrefs.GetInt("xp", 0);
		// The icon is loaded by achievement id, so each id needs a sprite at
		// Images/Achievements/<id> under a Resources folder, or the Image gets no sprite.
		transform.Find("IconImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Achievements/"+achievement.id);
		transform.Find("XPText").GetComponent<Text>().text = "+ "+achievement.xp;
		transform.Find("CashIconText").GetComponent<Text>().text = "+ "+achievement.coinsGive;
	}

	void onClose(Image img = null) {
		Destroy(gameObject.transform.parent.gameObject);
	}
}
