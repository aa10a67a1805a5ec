/*
 * Shows and hides the main menu's UI by sliding one panel vertically from below and one from above
 * while fading a set of texts. Appear and Disappear animate over slideTime and fadeTime with
 * DOTween. The JumpTo methods set the same end states at once, keeping each panel's x and z.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuTransitions_MainMenu : MonoBehaviour {

    public RectTransform slideFromBottom;
    public float bottomYAppear;
    public float bottomYDisappear;
    public RectTransform slideFromTop;
    public float topYAppear;
    public float topYDisappear;
    public float slideTime;

    public UnityEngine.UI.Text[] fadeText;
    public float fadeTime;

    public void Appear() {
        foreach(UnityEngine.UI.Text t in fadeText) {
            t.DOFade(1, fadeTime);
        }
        slideFromBottom.DOLocalMoveY(bottomYAppear, slideTime);
        slideFromTop.DOLocalMoveY(topYAppear, slideTime);
    }

    public void JumpToAppear() {
        foreach (UnityEngine.UI.Text t in fadeText) {
            // Only alpha changes, so each text keeps the colour set in the inspector.
            t.color = new Color(t.color.r, t.color.g, t.color.b, 1);
        }

        slideFromBottom.localPosition = new Vector3(slideFromBottom.localPosition.x, bottomYAppear, slideFromBottom.localPosition.z);
        slideFromTop.localPosition = new Vector3(slideFromTop.localPosition.x, topYAppear, slideFromTop.localPosition.z);
    }

    public void Disappear() {
        foreach (UnityEngine.UI.Text t in fadeText) {
            t.DOFade(0, fadeTime);
        }
        slideFromBottom.DOLocalMoveY(bottomYDisappear, slideTime);
        slideFromTop.DOLocalMoveY(topYDisappear, slideTime);
    }

    public void JumpToDisappear() {
        foreach (UnityEngine.UI.Text t in fadeText) {
            t.color = new Color(t.color.r, t.color.g, t.color.b, 0);
        }

        // The main menu calls this at Start, so the panels begin in their hidden positions and the
        // texts invisible before the first Appear tween.
        slideFromBottom.localPosition = new Vector3(slideFromBottom.localPosition.x, bottomYDisappear, slideFromBottom.localPosition.z);
        slideFromTop.localPosition = new Vector3(slideFromTop.localPosition.x, topYDisappear, slideFromTop.localPosition.z);
    }
}
