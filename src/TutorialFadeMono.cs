/*
 * Fades a panel by tweening one value with iTween, which calls setAlpha on each update to set the
 * alpha of the Images and Texts under this object. Finishing a fade-out deactivates the object.
 * Cancel stops its tweens, so a newly started fade does not fight an old one.
 */
using UnityEngine;
using UnityEngine.UI;

class TutorialFadeMono : MonoBehaviour {

    public void FadeOut(float time = 0.3f, float delaySecs = 0f) {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "oncomplete", "FadeOutComplete", "time", time, "delay", delaySecs, "easetype", "linear", "onupdate", "setAlpha"));
    }

    public void FadeIn(float time = 0.5f, float delaySecs = 0f) {
        // Alpha is set to zero at once, so the panel does not flash at full opacity while the
        // delay runs.
        setAlpha(0f);
        // The tween names its callbacks as strings, so the method names must keep matching.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "oncomplete", "FadeInComplete", "time", time, "delay", delaySecs, "onupdate", "setAlpha"));
    }

    public void FadeInComplete() {

    }

    public void FadeOutComplete() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps each color's RGB and replaces only its alpha. By Unity's default, inactive children
    /// are skipped.
    /// </summary>
    public void setAlpha(float newAlpha) {
        var images = GetComponentsInChildren<Image>();
        foreach (var image in images) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, newAlpha);
        }

        var texts = GetComponentsInChildren<Text>();
        foreach (var text in texts) {
            text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
        }
    }

    public void Cancel() {
        iTween.Stop(gameObject);
    }
}
