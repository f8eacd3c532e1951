/*
 * Quantity picker for a shop purchase. The caller activates it with a unit price and
 * accept/decline callbacks, the add and subtract buttons change the quantity, and accepting passes
 * the chosen quantity to the accept callback. The add button is enabled only while
 * LogHandler.BankBones can pay for one more unit, and subtract only while the quantity is above 1.
 * The price label shows unit price times quantity.
 */
using System;
using UnityEngine;

public class ShopCounterScript : MonoBehaviour {
    public GameObject Counter;

    public UILabel CounterLabel;
    public UISprite BonusIcon;

    public UIButton AddButton;
    public UIButton SubtractButton;

    public UILabel PriceLabel;

    /// <summary>
    /// Chosen quantity, reset to 1 on each activation.
    /// </summary>
    private int _currentValue = 1;
    private int _currentPrice;

    private bool _isActivated;

    private Action<int> OnAccept;
    private Action OnDecline;

    public void ActivateWithItem(string spriteName, int price, Action<int> accept, Action decline, bool withCounter) {
        _currentPrice = price;
        _currentValue = 1;
        CounterLabel.text = _currentValue.ToString();
        BonusIcon.spriteName = spriteName;
        OnAccept = accept;
        OnDecline = decline;
        
        SubtractButton.isEnabled = false;

        // Checks whether the next unit is affordable: with price 50 and 120 bones, 2×50=100 fits,
        // so Add is enabled; with 90 bones it is disabled.
        if(LogHandler.instance.BankBones >= (_currentValue + 1) * _currentPrice) AddButton.isEnabled = true;
        else AddButton.isEnabled = false;

        PriceLabel.text = (_currentPrice * _currentValue).ToString();

        if(withCounter) Counter.SetActive(true);

        AddButton.GetComponent<UISprite>().enabled = true;
        _isActivated = true;
    }

    /// <summary>
    /// Same as ActivateWithItem, but it leaves the icon sprite unchanged.
    /// </summary>
    public void ActivateWithUpgrade(int price, Action<int> accept, Action decline, bool withCounter) {
        _currentPrice = price;
        _currentValue = 1;
        CounterLabel.text = _currentValue.ToString();
        OnAccept = accept;
        OnDecline = decline;

        SubtractButton.isEnabled = false;

        if(LogHandler.instance.BankBones >= (_currentValue + 1) * _currentPrice) AddButton.isEnabled = true;
        else AddButton.isEnabled = false;

        PriceLabel.text = (_currentPrice * _currentValue).ToString();

        if(withCounter) Counter.SetActive(true);
        
        AddButton.GetComponent<UISprite>().enabled = true;
        _isActivated = true;
    }

    public void OnAddCounter() {
        _currentValue++;

        CounterLabel.text = _currentValue.ToString();
        PriceLabel.text = (_currentPrice * _currentValue).ToString();
        SubtractButton.isEnabled = true;

        if(LogHandler.instance.BankBones >= (_currentValue + 1) * _currentPrice) AddButton.isEnabled = true;
        else AddButton.isEnabled = false;
    }

    public void OnSubtractCounter() {
        _currentValue--;
        CounterLabel.text = _currentValue.ToString();
        PriceLabel.text = (_currentPrice * _currentValue).ToString();

        // Disables subtract once the quantity reaches 1; for example, going from 2 to 1 gives
        // 1-1=0, which is below 1.
        if(_currentValue - 1 < 1) SubtractButton.isEnabled = false;

        if(LogHandler.instance.BankBones >= (_currentValue + 1) * _currentPrice) AddButton.isEnabled = true;
        else AddButton.isEnabled = false;
    }

    public void OnAcceptPurchase() {
        // Runs the accept callback with the quantity first, then re-enables both buttons for the
        // next use.
        OnAccept(_currentValue);

        SubtractButton.isEnabled = true;
        AddButton.isEnabled = true;

        if(_isActivated) Counter.SetActive(false);
    }

    public void OnDeclinePurchase() {
        OnDecline();

        SubtractButton.isEnabled = true;
        AddButton.isEnabled = true;

        if(_isActivated) Counter.SetActive(false);
    }
}
