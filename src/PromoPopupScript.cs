/*
 * Drives the promo code dialog. Sending passes the typed text to the promo handler, whose success
 * and error events swap the send view for a success or error view. Each of those views' OK buttons
 * returns to the send view.
 */
using UnityEngine;

public class PromoPopupScript : MonoBehaviour
{
    public UILabel InputLabel;

    public GameObject SendPopup;
    public GameObject ErrorPopup;
    public GameObject SuccessPopup;



    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled popup receives no results.
    /// </summary>
    public void OnEnable()
    {
        PromoCodesScript.onGetPromoFromServer += OnSuccess;
        PromoCodesScript.onPromoError += OnError;
    }

    public void OnDisable()
    {
        PromoCodesScript.onGetPromoFromServer -= OnSuccess;
        PromoCodesScript.onPromoError -= OnError;
    }

    public void OnSendPressed()
    {
        LogHandler.instance.PromoHandler.SendCodeToServer(InputLabel.text);
    }

    private void OnError()
    {
        SendPopup.SetActive(false);
        ErrorPopup.SetActive(true);
    }

    private void OnSuccess(string s)
    {
        Debug.Log("PROMO: " + s);

        SendPopup.SetActive(false);
        SuccessPopup.SetActive(true);
    }

    public void OnErrorOkayPressed()
    {
        ErrorPopup.SetActive(false);
        SendPopup.SetActive(true);
    }

    public void OnSuccessOkayPressed()
    {
        SuccessPopup.SetActive(false);
        SendPopup.SetActive(true);
    }

    public void OnBackPressed()
    {
        SendPopup.SetActive(false);
    }
}
