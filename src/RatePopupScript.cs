/*
 * Rating prompt. Open writes a localized title with the collected battery count, marks the prompt
 * as shown and activates it. Each button hides the prompt and tells GameHandler it closed. Rating
 * also saves the rated flag and opens the store link, and the complaint button opens a support
 * email draft.
 */
using UnityEngine;

public class RatePopupScript : MonoBehaviour
{
    public UILabel TitleLabel;



    public void Open()
    {
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            TitleLabel.text = "You've already gathered " + LogHandler.instance.CollectedBones + " batteries! Is it enough to rate our app 5 stars?";
        }
        else
        {
            TitleLabel.text = "Ты собрал " + LogHandler.instance.CollectedBones + " батареек! Достаточно ли этого, чтобы поставить нам 5?";
        }

        LogHandler.instance.IsRateShown = true;

        gameObject.SetActive(true);
    }

    public void OnRatePressed()
    {
        gameObject.SetActive(false);

        // Setting the flag before SaveRatedState makes the saved state include it.
        LogHandler.instance.IsRated = true;
        LogHandler.instance.SaveRatedState();

        GameHandler.Instance.OnRatePopupClosed();

        Application.OpenURL(LogHandler.instance.RateURL_Android);
    }

    public void OnLaterPressed()
    {
        gameObject.SetActive(false);

        GameHandler.Instance.OnRatePopupClosed();
    }

    public void OnComplaintPressed()
    {
        gameObject.SetActive(false);

        GameHandler.Instance.OnRatePopupClosed();

        Application.OpenURL("mailto:support@garvelix.ru?subject=Email&body=from Unity");
    }
}
