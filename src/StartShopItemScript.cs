/*
 * Drives one shop row. Init copies the item into the row's icon, name, price and owned count, and
 * stores the panel's callbacks. The choose button's click handler switches between OnChoose and
 * OnCancelChoice, so one button both picks and cancels. Buying passes UpdateItemCount to the
 * panel, which calls it back with the new count. The _isChosen flag is read by BlockItem and
 * UnblockItem, so a picked row always keeps its button.
 */
using System;
using UnityEngine;

public class StartShopItemScript : MonoBehaviour
{
    public ShopItem Item;

    public UISprite Icon;
    public UISprite IconBg;
    public UILabel Count;
    public UILabel Name;
    public UILabel Price;
    public UISprite CurrencyIcon;

    public UISprite ChooseButton;
    public UISprite BuyButton;
    public UISprite ChooseButtonIcon;

    private Action<ShopItem> OnChosen;
    private Action<ShopItem, Action<int>> OnBought;
    private Action<ShopItem> OnCanceled;
    private Action<string> OnInfoOpen;

    private int _itemCount;
    private bool _isChosen;

    public void Init(ShopItem item, Action<ShopItem> onChosen, Action<ShopItem, Action<int>> onBuy, Action<ShopItem> onCancelChoice, Action<string> onInfoOpen, int index)
    {
        Item = item;
        OnChosen = onChosen;
        OnBought = onBuy;
        OnCanceled = onCancelChoice;
        OnInfoOpen = onInfoOpen;

        BuyButton.GetComponent<UIButtonClickEvent>().Clicked = OnBuy;

        Icon.spriteName = item.IconName;

        // The owned count is read from the bonus slot at Items[0] - 100. With zero, the count
        // turns red and the choose button gets no click handler, so an unowned item cannot be
        // picked.
        int itemCount = LogHandler.instance.CurrentBonuses[item.Items[0] - 100];

        _itemCount = itemCount;

        if (itemCount == 0)
        {
            Count.color = Color.red;
            ChooseButtonIcon.spriteName = string.Empty;
            ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = null;
        }
        else
        {
            Count.color = Color.white;
            ChooseButtonIcon.spriteName = string.Empty;
            ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = OnChoose;
        }

        Count.text = itemCount.ToString();

        if (LogHandler.instance.LanguageInternationalFlag)
        {
            Name.text = item.Name;
        }
        else
        {
            Name.text = item.RuName;
        }

        // The frame follows the kind (1 or 2) and the currency icon follows bones or coins. Any
        // other value leaves the prefab's sprite as it is.
        if (item.ShopTypeId == 1)
        {
            IconBg.spriteName = "frame_item_1";
        }
        else if (item.ShopTypeId == 2)
        {
            IconBg.spriteName = "frame_item_2";
        }

        if (item.CurrencyId == (int)CurrencyType.BONES)
        {
            CurrencyIcon.spriteName = "icon_battery";
        }
        else if (item.CurrencyId == (int)CurrencyType.COINS)
        {
            CurrencyIcon.spriteName = "icon_money";
        }

        Price.text = item.Price.ToString();

        // The row stretches against its grandparent, the object that holds the grid.
        GetComponent<UIStretch>().container = transform.parent.parent.gameObject;
    }

    /// <summary>
    /// This is called by the panel after a purchase with the raised count. A picked row keeps its
    /// cancel handler, and an unpicked row gets the choose handler back once it owns at least one.
    /// </summary>
    private void UpdateItemCount(int c)
    {
        _itemCount = c;

        if (c == 0)
        {
            Count.color = Color.red;
            ChooseButtonIcon.spriteName = string.Empty;
            ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = null;
        }
        else
        {
            Count.color = Color.white;
            if (_isChosen == false)
            {
                ChooseButtonIcon.spriteName = string.Empty;
                ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = OnChoose;
            }
        }

        Count.text = c.ToString();
    }

    /// <summary>
    /// A picked row is never hidden, so its pick can still be cancelled when the kind is full.
    /// </summary>
    public void BlockItem()
    {
        if (_isChosen == false)
        {
            ChooseButton.gameObject.SetActive(false);
        }
    }

    public void UnblockItem()
    {
        if (_isChosen == false)
        {
            ChooseButton.gameObject.SetActive(true);
        }
    }

    public void OnInfoPressed()
    {
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            OnInfoOpen(Item.Description);
        }
        else
        {
            OnInfoOpen(Item.RuDescription);
        }
    }

    /// <summary>
    /// The flag is set before OnChosen runs, because that call may run BlockItems, which must skip
    /// this row so its button stays visible to cancel the pick.
    /// </summary>
    private void OnChoose()
    {
        _isChosen = true;

        OnChosen(Item);
        ChooseButtonIcon.spriteName = "icon_okay";
        ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = OnCancelChoice;
    }

    private void OnBuy()
    {
        OnBought(Item, UpdateItemCount);
    }

    /// <summary>
    /// The flag is cleared before the panel is told, so the row counts as unpicked while the panel
    /// unblocks the rows of its kind.
    /// </summary>
    private void OnCancelChoice()
    {
        _isChosen = false;

        OnCanceled(Item);
        ChooseButtonIcon.spriteName = string.Empty;
        ChooseButton.GetComponent<UIButtonClickEvent>().Clicked = OnChoose;
    }
}
