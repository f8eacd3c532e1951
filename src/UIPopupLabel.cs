/*
 * Shows a popup by playing the label's alpha and position tweens forward, optionally setting its
 * text first; Deactivate resets both tweens to their beginning.
 */
using UnityEngine;

public class UIPopupLabel : MonoBehaviour {
    public void Activate() {
        Debug.Log("NEW RANK POPUP ACTIVATED");
        GetComponent<TweenAlpha>().PlayForward();
        GetComponent<TweenPosition>().PlayForward();
    }

    public void Activate(string text) {
        GetComponent<UILabel>().text = text;

        Debug.Log("NEW RANK POPUP ACTIVATED");
        GetComponent<TweenAlpha>().PlayForward();
        GetComponent<TweenPosition>().PlayForward();
    }

    public void Deactivate() {
        GetComponent<TweenAlpha>().ResetToBeginning();
        GetComponent<TweenPosition>().ResetToBeginning();
    }
}
