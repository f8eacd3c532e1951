/*
 * Shows one upgrade: its icon, a kind icon from the id, a localized name, a level bar, the next
 * price and a rank lock. The level comes from CurrentBonusUpgrades; at level n the next price is
 * Prices[n-1], and LevelCount + 1 means fully upgraded. Clicks pass type, price and
 * IncreaseUpgradeLevel to the handler, which calls back after payment.
 */
using UnityEngine;

public class ShopUpgradeScript : MonoBehaviour {

    public ShopUpgrade Upgrade;

    public GameObject Locker;
    public UILabel LockerLabel;
    public UISprite Icon;
    public UISprite UpgradeIcon;

    public UILabel Name;
    public UISprite UpgradeBar;

    public UILabel Price;

    private System.Action<ShopItemType, int, System.Action> OnPressed;

    private int _upgradeLevel;
    private int _upgradeBarWidth;

    public void Init(ShopUpgrade upgrade, System.Action<ShopItemType, int, System.Action> method)
    {
        Upgrade = upgrade;
        OnPressed = method;
        Icon.spriteName = upgrade.IconName;

        // Hundreds digit of the id: 301 gives 3, "Power"; 4 and 5 give "Count"; any other digit
        // leaves the sprite unchanged.
        switch (upgrade.Id / 100)
        {
            case 2:
                UpgradeIcon.spriteName = "Time";
                break;
            case 3:
                UpgradeIcon.spriteName = "Power";
                break;
            case 4:
            case 5:
                UpgradeIcon.spriteName = "Count";
                break;
        }

        if (LogHandler.instance.LanguageInternationalFlag)
        {
            Name.text = upgrade.Name;
        }
        else 
        {
            Name.text = upgrade.RuName;
        }

        UpgradeBar.GetComponent<UIStretch>().enabled = false;
        _upgradeBarWidth = UpgradeBar.width;

        // A type with no saved entry keeps level 0, the int default from TryGetValue.
        LogHandler.instance.CurrentBonusUpgrades.TryGetValue((ShopItemType)upgrade.Id, out _upgradeLevel);
        ChangeUpgradeBar(_upgradeLevel);

        // At LevelCount + 1 or above the price panel is hidden and the button disabled below.
        if (_upgradeLevel <= Upgrade.LevelCount)
        {
            Price.text = upgrade.Prices[_upgradeLevel - 1].ToString();
        }
        else
        {
            Price.transform.parent.gameObject.SetActive(false);
        }

        if (_upgradeLevel > Upgrade.LevelCount)
        {
            GetComponent<UIButton>().isEnabled = false;
        }

        if (LogHandler.instance.CurrentRank < Upgrade.Rank)
        {
            Locker.SetActive(true);
            if (LogHandler.instance.LanguageInternationalFlag)
            {
                LockerLabel.text = "Rank " + Upgrade.Rank.ToString();
            }
            else
            {
                LockerLabel.text = "Ранг " + Upgrade.Rank.ToString();
            }
        }
    }

    public void UpdateUpgrade()
    {
        if (LogHandler.instance.CurrentRank >= Upgrade.Rank)
        {
            Locker.SetActive(false);
        }
    }

    private void OnClick()
    {
        OnPressed((ShopItemType)Upgrade.Id, Upgrade.Prices[_upgradeLevel - 1], IncreaseUpgradeLevel);
    }

    private void IncreaseUpgradeLevel()
    {
        // With LevelCount 3: at level 2 the price shows Prices[2]; at level 3 the price hides, the
        // level becomes 4 and the button is disabled.
        if (_upgradeLevel < Upgrade.LevelCount + 1)
        {
            if (_upgradeLevel < Upgrade.LevelCount)
            {
                Price.text = Upgrade.Prices[_upgradeLevel].ToString();
            }
            else
            {
                Price.transform.parent.gameObject.SetActive(false);
            }
            _upgradeLevel++;
            ChangeUpgradeBar(_upgradeLevel);
            if(_upgradeLevel == Upgrade.LevelCount + 1)
            {
                GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    private void ChangeUpgradeBar(int level)
    {
        if (level > 0)
        {
            UpgradeBar.gameObject.SetActive(true);
            // Fills (level - 1) / LevelCount: with LevelCount 4, level 1 gives 0, level 3 gives
            // 0.5 and level 5 gives 1.0.
            GetComponent<UIProgressBar>().value = ((float)level / (float)Upgrade.LevelCount) - (1.0f / (float)(Upgrade.LevelCount));
            Debug.Log("UPGRADE BAR CHANGED " + level + " " + GetComponent<UIProgressBar>().value);
        }
        else
        {
            UpgradeBar.gameObject.SetActive(false);
        }
    }
}
