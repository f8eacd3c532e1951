/*
 * Runs the pre-level shop panel, where the player picks passive bone items and active coin items
 * for the next run. Initialize must run first: it builds the pick lists and fills one grid with
 * rows from the database. Each row calls back into OnChosen, OnBought, OnCancelChoice and
 * OnInfoOpen, which share the pick lists and the icon slots and hide the choose buttons once a
 * kind reaches its cap for the level. When an item first unlocks on an unrated level in standard
 * mode, the start button stays hidden until that item is picked. OnStartGame destroys the rows and
 * hands the picks and that required item id to GameHandler.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartShopHandler : MonoBehaviour
{
    #region Variables

    public MovePanelScript CurrencyShopPanel;
    public CurrencyShopHandler CurrencyShopHandler;
    public BackButtonScript CurrencyBackButton;

    public GameObject StartShopItemPrefab;

    public UIGrid ItemsGrid;
    public UIProgressBar Bar;

    public ChosenItemIconScript[] PassiveItemsIcons;
    public ChosenItemIconScript[] ActiveItemsIcons;

    public UISprite Character;

    public GameObject StartButton;

    /// <summary>
    /// These are the pick caps for bone and coin items, set by Initialize. Reaching a cap blocks
    /// further picks of that kind, and a cap of zero or less means no rows of that kind are built.
    /// </summary>
    public int LevelLevelItemsCount;
    public int LevelActionItemsCount;

    public UILabel LevelLabel;
    public UILabel BonesCount;
    public UILabel CoinsCount;

    public GameObject InfoPopup;
    public UILabel InfoLabel;

    public GameObject FgOne;
    public GameObject FgTwo;

    /// <summary>
    /// These hold the spawned row scripts, kept so the rows can be blocked, unblocked and destroyed
    /// by kind.
    /// </summary>
    private List<StartShopItemScript> _currentBoneItems;
    private List<StartShopItemScript> _currentCoinItems;

    /// <summary>
    /// These hold the picks in the order they were made, which matches the order of the filled icon
    /// slots.
    /// </summary>
    private List<ShopItemType> _chosenBoneItems;
    private List<ShopItemType> _chosenCoinItems;

    private int _levelId;

    private bool _needToChooseFlag;
    /// <summary>
    /// A value of -1 means no item is required. The value is passed to StartGame as it is.
    /// </summary>
    private int _needToChooseId = -1;

    private MovePanelScript _thisPanel;

    #endregion

    #region Init

    private void Awake()
    {
        _thisPanel = GetComponent<MovePanelScript>();
    }

    public void Initialize(int levelId, int levelLevelItemsCount, int levelActionItemsCount)
    {
        Debug.Log("START SHOP INIT!!");
        // The currency shop is set up and the back button re-armed on every opening, so closing
        // the currency shop returns to this panel.
        CurrencyShopHandler.Init();
        CurrencyBackButton.Activate(OnCurrencyShopClose);
        // Reset before the scans below, which set them when an item unlocks on this level and the
        // level has not been rated yet.
        _needToChooseFlag = false;
        _needToChooseId = -1;
        if (FgOne != null)
        {
            FgOne.SetActive(false);
        }
        if (FgTwo != null)
        {
            FgTwo.SetActive(false);
        }
        _levelId = levelId;
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            LevelLabel.text = "Galaxy " + _levelId;
        }
        else
        {
            LevelLabel.text = "Галактика " + _levelId;
        }
        LevelLevelItemsCount = levelLevelItemsCount;
        LevelActionItemsCount = levelActionItemsCount;
        StartButton.SetActive(true);

        _currentBoneItems = new List<StartShopItemScript>();
        _currentCoinItems = new List<StartShopItemScript>();

        _chosenBoneItems = new List<ShopItemType>();
        _chosenCoinItems = new List<ShopItemType>();

        // Ids 0 to 3 each get a centred sprite, id 4 a sprite moved 30 units right, and any other
        // id the last sprite moved 20 units left.
        if (LogHandler.instance.CurrentCharacterId == 0)
        {
            Character.spriteName = "icon_nolik";
            Character.transform.localPosition = Vector3.zero;
        }
        else if (LogHandler.instance.CurrentCharacterId == 1)
        {
            Character.spriteName = "icon_simka";
            Character.transform.localPosition = Vector3.zero;
        }
        else if (LogHandler.instance.CurrentCharacterId == 2)
        {
            Character.spriteName = "icon_verta";
            Character.transform.localPosition = Vector3.zero;
        }
        else if (LogHandler.instance.CurrentCharacterId == 3)
        {
            Character.spriteName = "icon_shpulya";
            Character.transform.localPosition = Vector3.zero;
        }
        else if (LogHandler.instance.CurrentCharacterId == 4)
        {
            Character.spriteName = "icon_dedus";
            Character.transform.localPosition = new Vector3(30f, 0f, 0f);
        }
        else
        {
            Character.spriteName = "icon_firer";
            Character.transform.localPosition = new Vector3(-20f, 0f, 0f);
        }

        List<ShopItem> itemsData = new List<ShopItem>();

        // Type 1 rows are the bone kind, since OnChosen routes ShopTypeId 1 to the bone picks and
        // the passive icon slots.
        List<ShopItem> boneItems = DatabaseHandler.Instance.GetShopItemsData(1, levelId);

        // With a cap of zero or less, itemsData stays empty, so no bone rows are built even though
        // the data was read.
        if (levelLevelItemsCount > 0)
        {
            for (int i = 0; i < boneItems.Count; i++)
            {
                // An item that unlocks on this level, in standard mode, on a level still rated 0
                // becomes the required pick and goes to the front. If several qualify, the last
                // one scanned sets _needToChooseId and ends up first, since each Insert(0) pushes
                // the earlier ones back.
                if (LogHandler.instance.IsARGameMode == false && levelId == boneItems[i].FromLevel && LogHandler.instance.LevelRatings[levelId] == 0)
                {
                    _needToChooseFlag = true;
                    _needToChooseId = boneItems[i].Items[0];
                    FgOne.SetActive(true);
                    itemsData.Insert(0, boneItems[i]);
                }
                else
                {
                    itemsData.Add(boneItems[i]);
                }
            }
        }

        // Every slot is shown and emptied before new rows are added, so picks from an earlier
        // opening do not remain.
        for (int i = 0; i < PassiveItemsIcons.Length; i++)
        {
            PassiveItemsIcons[i].gameObject.SetActive(true);
            PassiveItemsIcons[i].Deinit(0);
        }

        for (int i = 0; i < itemsData.Count; i++)
        {
            int index;

            // Rows get 0 for the first, 2 for the last and 1 for those between. Three items give
            // 0, 1, 2; two give 0, 2; a single item gives 0, because the first test wins.
            if (i == 0)
            {
                index = 0;
            }
            else if (i == itemsData.Count - 1)
            {
                index = 2;
            }
            else
            {
                index = 1;
            }

            // NGUITools.AddChild instantiates the prefab under the grid, and the row is wired to
            // this panel's callbacks.
            GameObject newShopItem = NGUITools.AddChild(ItemsGrid.gameObject, StartShopItemPrefab);
            newShopItem.GetComponent<StartShopItemScript>().Init(itemsData[i], OnChosen, OnBought, OnCancelChoice,
                                                              OnInfoOpen, index);
            _currentBoneItems.Add(newShopItem.GetComponent<StartShopItemScript>());
        }

        itemsData = new List<ShopItem>();

        // Coin rows are built the same way from type 2 data, under the same grid and after the
        // bone rows, with the active slots reset by Deinit(1).
        List<ShopItem> coinItems = DatabaseHandler.Instance.GetShopItemsData(2, levelId);

        if (levelActionItemsCount > 0)
        {
            for (int i = 0; i < coinItems.Count; i++)
            {
                if (LogHandler.instance.IsARGameMode == false && levelId == coinItems[i].FromLevel && LogHandler.instance.LevelRatings[levelId] == 0)
                {
                    _needToChooseFlag = true;
                    _needToChooseId = coinItems[i].Items[0];
                    FgOne.SetActive(true);
                    itemsData.Insert(0, coinItems[i]);
                }
                else
                {
                    itemsData.Add(coinItems[i]);
                }
            }
        }

        for (int i = 0; i < ActiveItemsIcons.Length; i++)
        {
            ActiveItemsIcons[i].gameObject.SetActive(true);
            ActiveItemsIcons[i].Deinit(1);
        }

        for (int i = 0; i < itemsData.Count; i++)
        {
            int index;

            if (i == 0)
            {
                index = 0;
            }
            else if (i == itemsData.Count - 1)
            {
                index = 2;
            }
            else
            {
                index = 1;
            }

            GameObject newShopItem = NGUITools.AddChild(ItemsGrid.gameObject, StartShopItemPrefab);
            newShopItem.GetComponent<StartShopItemScript>().Init(itemsData[i], OnChosen, OnBought, OnCancelChoice,
                                                              OnInfoOpen, index);
            _currentCoinItems.Add(newShopItem.GetComponent<StartShopItemScript>());
        }

        // The start button stays hidden while a required pick is pending; OnChosen shows it again
        // once that item is picked.
        if (_needToChooseFlag)
        {
            StartButton.SetActive(false);
        }
        else
        {
            StartButton.SetActive(true);
        }

        // Both kinds share the grid, so required rows are moved to the front of the child list.
        // After each RemoveAt and Insert(0), the entry at i is one that was already checked, so
        // none is skipped. Example: [A, B, R1, C, R2] becomes [R1, A, B, C, R2], then [R2, R1, A,
        // B, C].
        List<Transform> transforms = ItemsGrid.GetChildList();

        for (int i = 0; i < transforms.Count; i++)
        {
            if (LogHandler.instance.IsARGameMode == false && levelId == transforms[i].GetComponent<StartShopItemScript>().Item.FromLevel && LogHandler.instance.LevelRatings[levelId] == 0)
            {
                Transform chosen = transforms[i];
                transforms.RemoveAt(i);
                transforms.Insert(0, chosen);
            }
        }

        for (int i = 0; i < transforms.Count; i++)
        {
            // Each transform is re-added in the new order before Reposition lays out the grid.
            ItemsGrid.AddChild(transforms[i]);
        }

        ItemsGrid.Reposition();
        // The scroll view goes back to its start, so the first rows, including any required one,
        // are in view.
        ItemsGrid.GetComponentInParent<UIScrollView>().ResetPosition();

        Bar.ForceUpdate();

        // char shop
        {
            BonesCount.text = LogHandler.instance.BankBones.ToString();
            CoinsCount.text = LogHandler.instance.BankCoins.ToString();
        }

        UpdateShopLabels();

        GetComponent<MovePanelScript>().Appear();
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Hides the panel, saves the bonus counts, settles the coin picks, destroys the rows and then
    /// starts the run.
    /// </summary>
    public void OnStartGame()
    {
        GetComponent<MovePanelScript>().Disappear();

        LogHandler.instance.SaveCurrentBonuses();

        // With no required item, the coin picks are replaced by the owned bonuses: slot 0 adds
        // MAGNET, slot 3 adds SCOREMULTIPLIER and slot 5 adds SHIELD, each only when its count is
        // above zero. With a required item, the coin picks the player made are kept.
        if (_needToChooseId < 0)
        {
            _chosenCoinItems = new List<ShopItemType>();

            if (LogHandler.instance.CurrentBonuses[0] > 0)
            {
                _chosenCoinItems.Add(ShopItemType.MAGNET);
            }

            if (LogHandler.instance.CurrentBonuses[3] > 0)
            {
                _chosenCoinItems.Add(ShopItemType.SCOREMULTIPLIER);
            }

            if (LogHandler.instance.CurrentBonuses[5] > 0)
            {
                _chosenCoinItems.Add(ShopItemType.SHIELD);
            }
        }

        // The row objects are destroyed but the lists are not cleared; the next Initialize
        // replaces them with new lists.
        foreach (var item in _currentBoneItems)
        {
            Destroy(item.gameObject);
        }

        foreach (var item in _currentCoinItems)
        {
            Destroy(item.gameObject);
        }

        // The game is unpaused before StartGame receives the picks.
        GameHandler.Instance.UnpauseGameOutside();
        GameHandler.Instance.StartGame(_chosenBoneItems, _chosenCoinItems, _needToChooseId);
    }

    public void OnCurrencyShopOpen(bool withBones)
    {
        // In a demo build nothing happens, and that includes the calls OnBought makes when funds
        // are short.
        if (!LogHandler.instance.IsDemoBuild)
        {
            _thisPanel.Disappear();
            CurrencyShopPanel.Appear();

            if (withBones)
            {
                CurrencyShopHandler.OnBonesShopChosen();
            }
            else
            {
                CurrencyShopHandler.OnCoinsShopChosen();
            }
        }
    }

    /// <summary>
    /// This is the back button action set in Initialize. It shows this panel again and hides the
    /// currency shop.
    /// </summary>
    public void OnCurrencyShopClose()
    {
        GetComponent<MovePanelScript>().Appear();
        CurrencyShopPanel.Disappear();
    }

    /// <summary>
    /// Appends Items[0], cast to ShopItemType, to the list of its kind and puts the icon in slot
    /// Count-1, so picks fill the slots from 0. The icon arrays need at least as many slots as the
    /// cap. Example: with a cap of 2, the second bone pick fills slot 1 and blocks the rest of the
    /// bone rows.
    /// </summary>
    private void OnChosen(ShopItem si)
    {
        if (si.ShopTypeId == 1)
        {
            _chosenBoneItems.Add((ShopItemType)si.Items[0]);

            // Once the cap is reached, the choose button is hidden on every unpicked row of this
            // kind. Picked rows keep their button so the pick can still be cancelled.
            if (_chosenBoneItems.Count >= LevelLevelItemsCount)
            {
                BlockItems(1);
            }

            PassiveItemsIcons[_chosenBoneItems.Count - 1].Init(si.IconName);
        }
        else if (si.ShopTypeId == 2)
        {
            _chosenCoinItems.Add((ShopItemType)si.Items[0]);

            if (_chosenCoinItems.Count >= LevelActionItemsCount)
            {
                BlockItems(2);
            }

            ActiveItemsIcons[_chosenCoinItems.Count - 1].Init(si.IconName);
        }

        // Picking the required item shows the start button and swaps the FgOne foreground for
        // FgTwo.
        if (_needToChooseFlag == true && _needToChooseId == si.Items[0])
        {
            StartButton.SetActive(true);
            FgOne.SetActive(false);
            FgTwo.SetActive(true);
        }

        UpdateShopLabels();
    }

    /// <summary>
    /// When funds are short, opens the currency shop on the matching tab and changes nothing.
    /// Otherwise it takes the price, saves the bank, raises the item's bonus count, hands the new
    /// count to the row's callback so the row redraws, and logs an analytics event.
    /// </summary>
    private void OnBought(ShopItem si, System.Action<int> callback)
    {
        // The last level when no level is locked. Example: ratings [3,1,-1] gives 1, the last open
        // level, logged below as "max open lvl".
        int maxOpenLevelId = LogHandler.instance.LevelRatings.Count - 1;

        for (int i = 0; i < LogHandler.instance.LevelRatings.Count; i++)
        {
            // found the first locked level
            if (LogHandler.instance.LevelRatings[i] == -1)
            {
                maxOpenLevelId = i - 1;
                break;
            }
        }

        // Any currency other than bones is charged as coins.
        if (si.CurrencyId == (int)CurrencyType.BONES)
        {
            if (LogHandler.instance.BankBones < si.Price)
            {
                OnCurrencyShopOpen(true);
            }
            else
            {
                LogHandler.instance.BankBones -= si.Price;
                LogHandler.instance.SaveBankBones();
                // Bone purchases also add to the running total of bones spent.
                LogHandler.instance.SpentBones += si.Price;
                LogHandler.instance.SaveSpentBones();

                BonesCount.text = LogHandler.instance.BankBones.ToString();
                // Item ids map to bonus slots by subtracting 100, so item id 103 is counted in
                // slot 3.
                LogHandler.instance.CurrentBonuses[si.Items[0] - 100] += 1;
                LogHandler.instance.SaveCurrentBonuses();

                AudioManager.instance.PlaySFX(SFXClips.Buying);

                callback(LogHandler.instance.CurrentBonuses[si.Items[0] - 100]);

                Dictionary<string, string> flurryParams = new Dictionary<string, string>();

                flurryParams.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
                flurryParams.Add("name", si.Name);
                flurryParams.Add("max open lvl", maxOpenLevelId.ToString());

                FlurryHandler.instance.LogEvent("BoosterShop", flurryParams);
            }
        }
        else
        {
            if (LogHandler.instance.BankCoins < si.Price)
            {
                OnCurrencyShopOpen(false);
            }
            else
            {
                LogHandler.instance.BankCoins -= si.Price;
                LogHandler.instance.SaveBankCoins();

                CoinsCount.text = LogHandler.instance.BankCoins.ToString();
                LogHandler.instance.CurrentBonuses[si.Items[0] - 100] += 1;

                AudioManager.instance.PlaySFX(SFXClips.Buying);

                callback(LogHandler.instance.CurrentBonuses[si.Items[0] - 100]);

                Dictionary<string, string> flurryParams = new Dictionary<string, string>();

                flurryParams.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
                flurryParams.Add("name", si.Name);
                flurryParams.Add("max open lvl", maxOpenLevelId.ToString());

                FlurryHandler.instance.LogEvent("BoosterShop", flurryParams);
            }
        }
    }

    /// <summary>
    /// Clears the picked icon, shortens the pick list and unblocks the rows of the item's kind.
    /// </summary>
    private void OnCancelChoice(ShopItem si)
    {
        if (si.ShopTypeId == 1)
        {
            // The icons after the cancelled one move down a slot, so they keep the list order.
            for (int i = _chosenBoneItems.IndexOf((ShopItemType)si.Items[0]); i < _chosenBoneItems.Count - 1; i++)
            {
                PassiveItemsIcons[i].Init(PassiveItemsIcons[i + 1].Icon.spriteName);
            }
            // IndexOf and Count are read before Remove, so the shift and the clearing of the last
            // filled slot see the old list. Example: with picks [A, B, C], cancelling A copies B's
            // icon into slot 0 and C's into slot 1, clears slot 2 and leaves [B, C].
            PassiveItemsIcons[_chosenBoneItems.Count - 1].Deinit(0);
            _chosenBoneItems.Remove((ShopItemType)si.Items[0]);
            // After a cancel, the kind is below its cap, so all its rows are unblocked.
            UnblockItems(1);
        }
        else if (si.ShopTypeId == 2)
        {
            for (int i = _chosenCoinItems.IndexOf((ShopItemType)si.Items[0]); i < _chosenCoinItems.Count - 1; i++)
            {
                ActiveItemsIcons[i].Init(ActiveItemsIcons[i + 1].Icon.spriteName);
            }
            ActiveItemsIcons[_chosenCoinItems.Count - 1].Deinit(1);
            _chosenCoinItems.Remove((ShopItemType)si.Items[0]);
            UnblockItems(2);
        }

        UpdateShopLabels();
    }

    /// <summary>
    /// t is 1 for bone rows and 2 for coin rows; any other value does nothing.
    /// </summary>
    private void BlockItems(int t)
    {
        if (t == 1)
        {
            foreach (StartShopItemScript item in _currentBoneItems)
            {
                item.BlockItem();
            }
        }
        else if (t == 2)
        {
            foreach (StartShopItemScript item in _currentCoinItems)
            {
                item.BlockItem();
            }
        }
    }

    private void UnblockItems(int t)
    {
        if (t == 1)
        {
            foreach (StartShopItemScript item in _currentBoneItems)
            {
                item.UnblockItem();
            }
        }
        else if (t == 2)
        {
            foreach (StartShopItemScript item in _currentCoinItems)
            {
                item.UnblockItem();
            }
        }
    }

    /// <summary>
    /// The row passes in its description, already picked for the current language.
    /// </summary>
    private void OnInfoOpen(string d)
    {
        InfoPopup.SetActive(true);
        InfoLabel.text = d;
    }

    public void OnInfoClose()
    {
        InfoPopup.SetActive(false);
    }

    /// <summary>
    /// Sends the picks as two analytics events, each listing names followed by a space, for example
    /// "MAGNET SHIELD ". Then it starts the run with the picks and the required id, and hides the
    /// panel.
    /// </summary>
    private void OnStartButtonPressed()
    {
        string passiveBonuses = string.Empty;

        foreach (ShopItemType sit in _chosenBoneItems)
        {
            passiveBonuses += sit.ToString() + " ";
        }

        string activeBonuses = string.Empty;

        foreach (ShopItemType sit in _chosenCoinItems)
        {
            activeBonuses += sit.ToString() + " ";
        }

        Dictionary<string, string> flurryParams = new Dictionary<string, string>();

        flurryParams.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
        flurryParams.Add("mode", LogHandler.instance.IsARGameMode == false ? "standard" : "ar");
        flurryParams.Add("use", passiveBonuses);

        FlurryHandler.instance.LogEvent("BoosterPassive", flurryParams);
        // The same dictionary is cleared and reused for the active-item event.
        flurryParams.Clear();

        flurryParams.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
        flurryParams.Add("mode", LogHandler.instance.IsARGameMode == false ? "standard" : "ar");
        flurryParams.Add("use", activeBonuses);

        FlurryHandler.instance.LogEvent("BoosterActive", flurryParams);

        Debug.Log("NEED TO CHOOSE ID: " + _needToChooseId);

        GameHandler.Instance.StartGame(_chosenBoneItems, _chosenCoinItems, _needToChooseId);
        GetComponent<MovePanelScript>().Disappear();
    }

    private void UpdateShopLabels()
    {
    }

    #endregion
}
