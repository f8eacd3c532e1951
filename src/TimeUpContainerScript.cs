/*
 * Shows a time-up panel with the given time and bones text, and shows the Yes button only when
 * allowFlag is true; Close hides the panel.
 */
using UnityEngine;

public class TimeUpContainerScript : MonoBehaviour {
    public UILabel TimeLabel;
    public UILabel BonesLabel;

    public GameObject YesButton;

    public void Init(string time, string bones, bool allowFlag) {
        gameObject.SetActive(true);
        TimeLabel.text = time;
        BonesLabel.text = bones;

        if(allowFlag) YesButton.SetActive(true);
        else YesButton.SetActive(false);
    }

    void Close() {
        gameObject.SetActive(false);
    }
}
