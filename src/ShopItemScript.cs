/*
 * Shows one shop item: Init fills the icon, localized name, description and price and keeps the
 * handler's callback; NGUI's OnClick message passes the stored item back to that callback.
 */
using UnityEngine;

public class ShopItemScript : MonoBehaviour {

    public ShopItem Item;

    public GameObject Locker;
    public UILabel LockerLabel;
    public UISprite Icon;

    public UILabel Name;
    public UILabel Description;

    public UILabel Price;

    private System.Action<ShopItem> OnPressed;

    public void Init(ShopItem item, System.Action<ShopItem> method)
    {
        Item = item;
        OnPressed = method;
        Icon.spriteName = item.IconName;
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            Name.text = item.Name;
            Description.text = item.Description;
        }
        else
        {
            Name.text = item.RuName;
            Description.text = item.RuDescription;
        }
        Price.text = item.Price.ToString();
    }

    public void UpdateItem()
    {
    }

    /// <summary>
    /// Sent by NGUI when the widget is clicked; the callback must have been set by Init.
    /// </summary>
    private void OnClick()
    {
        OnPressed(Item);
    }
}
