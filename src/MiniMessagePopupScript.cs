/*
 * Shows a short message popup whose OK button scales in. The button's collider and label stay off
 * until OnOkButtonOpened, so the button ignores clicks until then. Closing notifies GameHandler
 * that the hint closed.
 */
using UnityEngine;

public class MiniMessagePopupScript : MonoBehaviour
{
    public TweenScale OkButtonTween;
    public GameObject OkButtonLabel;

    public UILabel MessageLabel;

    private string str;

    public void Init(string message)
    {
        MessageLabel.text = message;

        OkButtonTween.ResetToBeginning();
        OkButtonTween.Play();

        OkButtonTween.collider.enabled = false;
        OkButtonLabel.SetActive(false);

        gameObject.SetActive(true);
    }

    public void OnOkButtonOpened()
    {
        OkButtonTween.collider.enabled = true;
        OkButtonLabel.SetActive(true);
    }

    public void OnMessagePopupClosed()
    {
        gameObject.SetActive(false);

        GameHandler.Instance.OnHintClose();
    }
}
