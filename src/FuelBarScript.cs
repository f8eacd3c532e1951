/*
 * Shows fuel as a filled bar with a two-decimal count. It raises a one-time low-fuel warning of
 * colour and scale tweens, a glow and a sound at 20 percent or less. Reset clears the warning.
 * Init must run first, since it caches the tweens both methods use.
 */
using UnityEngine;

public class FuelBarScript : MonoBehaviour {
    public UILabel CountLabel;
    public UISprite Bar;
    public GameObject Glow;

    private bool _lowFuelFlag;
    private TweenColor _fuelColor;
    private TweenScale _fuelScale;
    
    public void Init() {
        Glow.SetActive(false);

        _lowFuelFlag = false;

        // Both tweens are taken from this same object, and are reset and disabled so they stay
        // still until the warning.
        _fuelColor = GetComponent<TweenColor>();
        _fuelScale = GetComponent<TweenScale>();

        _fuelColor.ResetToBeginning();
        _fuelScale.ResetToBeginning();

        _fuelColor.enabled = false;
        _fuelScale.enabled = false;
    }

    /// <summary>
    /// percent is the 0..1 fill fraction, value the amount shown with two decimals.
    /// </summary>
    public void OnValueChanged(float percent, float value) {
        // The warning starts once; Reset clears the flag so it can start again.
        if (!_lowFuelFlag && percent <= 0.2f) {
            _lowFuelFlag = true;
            // With 0.2 as the limit, a fraction of exactly 0.2 already triggers the warning.
            _fuelColor.PlayForward();
            _fuelScale.PlayForward();

            Glow.SetActive(true);

            AudioManager.instance.PlayWarningSFX();
        }

        Bar.fillAmount = percent;

        // The count is rounded to two decimals, so 3.456 shows as 3.46.
        CountLabel.text = value.ToString("0.00");
    }

    public void Reset() {
        // Clearing the flag lets the next drop to 20 percent or less warn again.
        _lowFuelFlag = false;
        _fuelColor.ResetToBeginning();
        _fuelScale.ResetToBeginning();

        _fuelColor.enabled = false;
        _fuelScale.enabled = false;

        Glow.SetActive(false);

        AudioManager.instance.StopWarningSFX();
    }
}
