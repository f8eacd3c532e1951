/*
 * Runs the in-game shop, where players spend banked bones on bonuses and upgrades and buy bone
 * packs with real money. InitShop must run first: it hooks Unibill events, starts billing, builds
 * item and upgrade widgets from DatabaseHandler data, wires the bone-pack buttons and fills lookup
 * tables. A bones purchase is two steps: a press handler saves the pending item or upgrade in
 * fields and opens BuyPopup, and the accept callback later reads those fields and spends
 * LogHandler.instance.BankBones. A real-money pack is credited only after its Unibill receipt is
 * posted to the server and the reply passes the state and salted-hash check.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJsonOLD;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ShopHandler : MonoBehaviour {
    /// <summary>
    /// Confirmation popup; its ShopCounterScript component receives the accept and decline
    /// callbacks for each purchase.
    /// </summary>
    public MovePanelScript BuyPopup;

    public UILabel ShopSectionLabel;

    public GameObject ItemsSection;
    public GameObject UpgradesSection;
    public GameObject BonesSection;

    /// <summary>
    /// Panels cycled by the next and previous buttons, one active at a time; _currentSection
    /// indexes this array and also the three-entry _sectionsRuNames.
    /// </summary>
    public GameObject[] ShopSections;

    public GameObject ShopItemPrefab;
    public GameObject ShopUpgradePrefab;

    public UILabel[] BonesLabels;

    /// <summary>
    /// Store product ids chosen by pack type in OnShopBonesUpgradeButtonPressed: index 0 for a
    /// handful, 1 for a bag, 2 for a vault.
    /// </summary>
    public string[] ShopBonesIds = {"com.elnovia.belkastrelka.handfulofbones", "com.elnovia.belkastrelka.bagofbones", "com.elnovia.belkastrelka.vaultofbones"};

    /// <summary>
    /// Set only by onInitialized on success; until then bone-pack clicks start no purchase.
    /// </summary>
    public bool UnibillIsInitialised = false;

	public AchievementNotificationScript AchievementNotificator;

	private List<AchievementType> _unlockedAchievements;

    /// <summary>
    /// Section titles shown when LanguageInternationalFlag is false, indexed by _currentSection.
    /// </summary>
    private string[] _sectionsRuNames = { "БОНУСЫ", "УЛУЧШЕНИЯ", "КОСТИ" };

    private static readonly string CheckPurchaseURL = "http://api.example/api/chiap.php";
    /// <summary>
    /// Appended before hashing, both for the outgoing request hash and when checking the server's
    /// reply hash.
    /// </summary>
    private static readonly string Salt = "<SALT>";

    private int _currentSection = 0;
    
    /// <summary>
    /// Pending item, set by OnShopItemButtonPressed and read by OnItemPurchaseAccept.
    /// </summary>
    private ShopItem _currentItem = null;

    /// <summary>
    /// Pending upgrade price and type, set on press and read by OnUpgradePurchaseAccept.
    /// </summary>
    private int _currentUpgradePrice = 0;
    private ShopItemType _currentUpgradeType;

    /// <summary>
    /// Bones for the pack clicked last, credited by OnBonesPurchaseAccept; it follows the latest
    /// click, not the item in the completion event.
    /// </summary>
    private int _bonesCount;

    /// <summary>
    /// Widget callback, IncreaseUpgradeLevel from ShopUpgradeScript, run after an upgrade is paid
    /// so the widget moves up a level.
    /// </summary>
    private Action _purchaseAction;

    /// <summary>
    /// Maximum level count per upgrade type, keyed by the database id cast to ShopItemType.
    /// </summary>
    private Dictionary<ShopItemType, int> _upgradeLevels;
	private Dictionary<int, AchievementType> _upgradeAchievements;
    /// <summary>
    /// Groups the upgrade types under one index, e.g. 0 holds magnet time and magnet power.
    /// </summary>
    private Dictionary<int, ShopItemType[]> _upgradesByIndex;

    private List<ShopItemScript> _currentItems;
    private List<ShopUpgradeScript> _currentUpgrades;

    // Use this for initialization
    public void InitShop()
	{
		GameObject tempObject;

		List<ShopItem> shopItemsData = new List<ShopItem>();
		List<ShopUpgrade> shopUpgradesData = new List<ShopUpgrade>();

        _currentItems = new List<ShopItemScript>();
        _currentUpgrades = new List<ShopUpgradeScript>();

        // The handlers are attached before Initialise so they are in place when billing reports
        // ready or a purchase completes.
        Unibiller.onBillerReady += onInitialized;
        Unibiller.onPurchaseComplete += onPurchaseCompleted;
		
		Unibiller.Initialise();

        shopItemsData = DatabaseHandler.Instance.GetShopItemsData();
        foreach (ShopItem item in shopItemsData)
        {
            // Each widget is parented under ItemsSection and stretched against its grandparent;
            // Init stores OnShopItemButtonPressed as its click callback.
            tempObject = NGUITools.AddChild(ItemsSection, ShopItemPrefab);
            tempObject.GetComponent<ShopItemScript>().Init(item, OnShopItemButtonPressed);
            tempObject.GetComponent<UIStretch>().container = tempObject.transform.parent.parent.gameObject;
            _currentItems.Add(tempObject.GetComponent<ShopItemScript>());
        }
        // Lays out the grid once every child has been added.
        ItemsSection.GetComponent<UIGrid>().Reposition();

        _upgradeLevels = new Dictionary<ShopItemType, int>();
		_unlockedAchievements = new List<AchievementType> ();

        shopUpgradesData = DatabaseHandler.Instance.GetShopUpgradesData();
        foreach (ShopUpgrade upgrade in shopUpgradesData)
        {
            tempObject = NGUITools.AddChild(UpgradesSection, ShopUpgradePrefab);
            tempObject.GetComponent<ShopUpgradeScript>().Init(upgrade, OnShopUpgradeButtonPressed);
            tempObject.GetComponent<UIStretch>().container = tempObject.transform.parent.parent.gameObject;
            _currentUpgrades.Add(tempObject.GetComponent<ShopUpgradeScript>());
            // Dictionary.Add throws if two upgrades share an id.
            _upgradeLevels.Add((ShopItemType)upgrade.Id, upgrade.LevelCount);
        }
        UpgradesSection.GetComponent<UIGrid>().Reposition();

        // Bone-pack buttons are existing children of BonesSection, not prefabs, so each child must
        // carry a ShopBonesScript.
        for (int i = 0; i < BonesSection.transform.childCount; i++)
        {
            BonesSection.transform.GetChild(i).GetComponent<ShopBonesScript>().Init(OnShopBonesUpgradeButtonPressed);
        }
        
        // Scrolls the current section's container back to its start.
        ShopSections[_currentSection].transform.parent.GetComponent<UIScrollView>().ResetPosition();

		_upgradeAchievements = new Dictionary<int, AchievementType>();

		//Def upgrades
		_upgradeAchievements.Add(0, AchievementType.FullMagnetUpgrade);
		_upgradeAchievements.Add(1, AchievementType.FullBalloonsUpgrade);
		_upgradeAchievements.Add(2, AchievementType.FullBoneMultiplierUpgrade);
		_upgradeAchievements.Add(3, AchievementType.FullScoreMultiplierUpgrade);
		
		//Add bonuses
		_upgradeAchievements.Add(5, AchievementType.FullShieldUpgrade);
		_upgradeAchievements.Add(6, AchievementType.FullSlowMoUpgrade);
		_upgradeAchievements.Add(7, AchievementType.FullSpeedBoosterUpgrade);
		
		//New upgrades
		_upgradeAchievements.Add(9, AchievementType.FullMedkitUpgrade);
		_upgradeAchievements.Add(10, AchievementType.MaxLivesUpgrade);
        
        //New aggregated structure
        _upgradesByIndex = new Dictionary<int, ShopItemType[]>();
        //Def upgrades
        _upgradesByIndex.Add(0, new ShopItemType[] { ShopItemType.MAGNETUPDATE_TIME, ShopItemType.MAGNETUPDATE_POWER });
        _upgradesByIndex.Add(1, new ShopItemType[] { ShopItemType.BALLOONSUPDATE_TIME });
        _upgradesByIndex.Add(2, new ShopItemType[] { ShopItemType.BONEMULTIPLIER_TIME, ShopItemType.BONEMULTIPLIER_COUNT });
        _upgradesByIndex.Add(3, new ShopItemType[] { ShopItemType.SCOREMULTIPLIER_TIME, ShopItemType.SCOREMULTIPLIER_COUNT });
        //Add bonuses
        _upgradesByIndex.Add(5, new ShopItemType[] { ShopItemType.SHIELD_TIME });
        _upgradesByIndex.Add(6, new ShopItemType[] { ShopItemType.SLOWMO_TIME });
        _upgradesByIndex.Add(7, new ShopItemType[] { ShopItemType.SPEEDBOOSTER_TIME });
        //New structure
        _upgradesByIndex.Add(9, new ShopItemType[] { ShopItemType.MEDKIT_POWER });
        _upgradesByIndex.Add(10, new ShopItemType[] { ShopItemType.MAX_LIVES });

        // Writes the starting balance into every bones label.
        OnBankBonesChanged();
	}

    //Shop functions
    public void UpdateShop()
    {
        // Item widgets update nothing; upgrade widgets drop their rank lock once the player's rank
        // reaches it.
        foreach (ShopItemScript item in _currentItems)
        {
            item.UpdateItem();
        }
        foreach (ShopUpgradeScript upgrade in _currentUpgrades)
        {
            upgrade.UpdateUpgrade();
        }
    }

    public void OnNextSectionPressed()
    {
        // Hides the current panel and moves forward with wrap-around: with three sections, index 2
        // goes to 3 and then resets to 0.
        ShopSections[_currentSection].SetActive(false);
        _currentSection++;
        if (_currentSection > ShopSections.Length - 1)
            _currentSection = 0;
        ShopSections[_currentSection].SetActive(true);
        ShopSections[_currentSection].GetComponent<UIGrid>().Reposition();

        ShopSections[_currentSection].transform.parent.GetComponent<UIScrollView>().ResetPosition();
        // The international label is the panel GameObject's name; otherwise the matching
        // _sectionsRuNames entry.
        if (LogHandler.instance.LanguageInternationalFlag)
            ShopSectionLabel.text = ShopSections[_currentSection].name;
        else
            ShopSectionLabel.text = _sectionsRuNames[_currentSection];
    }

    public void OnPreviousSectionPressed()
    {
        ShopSections[_currentSection].SetActive(false);
        // Moves back with wrap-around: from 0 the index becomes -1 and resets to Length - 1.
        _currentSection--;
        if (_currentSection < 0)
            _currentSection = ShopSections.Length - 1;
        ShopSections[_currentSection].SetActive(true);
        ShopSections[_currentSection].GetComponent<UIGrid>().Reposition();
        ShopSections[_currentSection].transform.parent.GetComponent<UIScrollView>().ResetPosition();
        if (LogHandler.instance.LanguageInternationalFlag)
            ShopSectionLabel.text = ShopSections[_currentSection].name;
        else
            ShopSectionLabel.text = _sectionsRuNames[_currentSection];
    }

    public void OnShopItemButtonPressed(ShopItem item)
    {
        // Opens the popup only if the balance covers one unit; otherwise the press does nothing.
        if (LogHandler.instance.BankBones >= item.Price)
        {
            BuyPopup.Appear();
            _currentItem = item;
            Debug.Log("CURRENT ITEM PRICE: " + _currentItem.Price);
            // The popup counter is set up only when the item holds exactly one bonus id.
            if (item.Items.Count == 1)
            {
                BuyPopup.GetComponent<ShopCounterScript>().ActivateWithItem(item.IconName, item.Price, OnItemPurchaseAccept, OnPurchaseDecline, true);
            }
        }
    }

    public void OnShopUpgradeButtonPressed(ShopItemType type, int price, Action callback)
    {
        if (LogHandler.instance.BankBones >= price)
        {
            // Replaces any callback kept from an earlier upgrade press.
            _purchaseAction = null;
            _purchaseAction = callback;
            BuyPopup.Appear();
            _currentUpgradePrice = price;
            _currentUpgradeType = type;
            Debug.Log("CURRENT UPGRADE PRICE: " + price);
            BuyPopup.GetComponent<ShopCounterScript>().ActivateWithUpgrade(price, OnUpgradePurchaseAccept, OnPurchaseDecline, false);
        }
    }

    public void OnShopBonesUpgradeButtonPressed(ShopBonesType type)
    {
        string id = string.Empty;
		// "Favourite mode" holds the larger of the two mode counts, not a mode name: Standard 4
		// and AR 7 give "7".
		Dictionary<string, string> flurryEventParameters = new Dictionary<string, string>();
		flurryEventParameters.Add("Current bones", LogHandler.instance.BankBones.ToString());
		flurryEventParameters.Add("Favourite mode", LogHandler.instance.StandardModeCount < LogHandler.instance.ARModeCount ? LogHandler.instance.ARModeCount.ToString() : LogHandler.instance.StandardModeCount.ToString());
        
        // Picks the product id and bone amount; any other type leaves id empty, so no purchase
        // starts.
        switch (type)
        {
			case ShopBonesType.HANDFULOFBONES:
				id = ShopBonesIds[0];
				_bonesCount = 5000;
				FlurryHandler.instance.LogEvent ("IAP Click 5000", flurryEventParameters);
				break;
			case ShopBonesType.BAGOFBONES:
				id = ShopBonesIds[1];
				_bonesCount = 10000;
				FlurryHandler.instance.LogEvent ("IAP Click 10000", flurryEventParameters);
				break;
			case ShopBonesType.VAULTOFBONES:
				id = ShopBonesIds[2];
				_bonesCount = 20000;
				FlurryHandler.instance.LogEvent ("IAP Click 20000", flurryEventParameters);
				break;
        }
        
		if (UnibillIsInitialised && !string.IsNullOrEmpty(id))
		{
			Unibiller.initiatePurchase(id);
		}
    }

    public void OnItemPurchaseAccept(int count)
    {
        // Takes the unit price times the chosen count, e.g. 300 × 3 = 900 bones.
        LogHandler.instance.BankBones -= _currentItem.Price * count;
        LogHandler.instance.SaveBankBones();
		foreach (var bonusId in _currentItem.Items)
        {
			// Ids below 200 are bonuses stored at slot id - 100, so 102 adds count to slot 2;
			// other ids add nothing here.
			if (bonusId < 200)
                LogHandler.instance.CurrentBonuses[bonusId - 100] = LogHandler.instance.CurrentBonuses[bonusId - 100] + count;
        }
        Dictionary<string, string> dictParams = new Dictionary<string, string>();
		// Analytics describe only the first bonus id of the item.
		dictParams.Add("Bonus name", ((ShopItemType)_currentItem.Items[0]).ToString());
		if (LogHandler.instance.CurrentBonusUpgrades.ContainsKey((ShopItemType)_currentItem.Items[0]))
            dictParams.Add("Bonus level", LogHandler.instance.CurrentBonusUpgrades[(ShopItemType)_currentItem.Items[0]].ToString());
        dictParams.Add("Bonus count", count.ToString());
        FlurryHandler.instance.LogEvent("Bought bonus", dictParams);
        LogHandler.instance.SaveCurrentBonuses();
        // Adds one per purchase, whatever the count.
        LogHandler.instance.TotalBoughtBonuses++;
        LogHandler.instance.SaveTotalBoughtBonuses();
        OnBankBonesChanged();
        AudioManager.instance.PlaySFX(SFXClips.Buying);
        BuyPopup.Disappear();
    }

    public void OnUpgradePurchaseAccept(int count)
    {
        // The count argument is ignored: each purchase costs one price and raises the level by
        // one.
        LogHandler.instance.BankBones -= _currentUpgradePrice;
        LogHandler.instance.SaveBankBones();
        // The ++ on the indexer throws if the type has no entry in CurrentBonusUpgrades.
        LogHandler.instance.CurrentBonusUpgrades[_currentUpgradeType]++;
        Dictionary<string, string> dictParams = new Dictionary<string, string>();
        dictParams.Add("Upgrade name", _currentUpgradeType.ToString());
        dictParams.Add("Upgrade level", LogHandler.instance.CurrentBonusUpgrades[_currentUpgradeType].ToString());
        FlurryHandler.instance.LogEvent("Bought upgrade", dictParams);
        LogHandler.instance.SaveCurrentBonuses();
        OnBankBonesChanged();
        // Advances the pressed widget's level display after the new level is saved.
        _purchaseAction();
        AudioManager.instance.PlaySFX(SFXClips.Buying);
        BuyPopup.Disappear();
    }

    public void OnBonesPurchaseAccept()
    {
        // Called only from SendOnServer once the reply is verified.
        LogHandler.instance.BankBones += _bonesCount;
        LogHandler.instance.SaveBankBones();
		Dictionary<string, string> flurryEventParameters = new Dictionary<string, string>();
		flurryEventParameters.Add("Current bones", LogHandler.instance.BankBones.ToString());
		flurryEventParameters.Add("Favourite mode", LogHandler.instance.StandardModeCount < LogHandler.instance.ARModeCount ? LogHandler.instance.ARModeCount.ToString() : LogHandler.instance.StandardModeCount.ToString());
		// Logged under the same "IAP Click" event names the click handler uses.
		FlurryHandler.instance.LogEvent ("IAP Click " + _bonesCount.ToString(), flurryEventParameters);
		AudioManager.instance.PlaySFX (SFXClips.Buying);
        OnBankBonesChanged();
    }

    public void OnPurchaseDecline()
    {
        BuyPopup.Disappear();
    }

    public void OnBankBonesChanged()
    {
        foreach (var textField in BonesLabels)
        {
            textField.text = LogHandler.instance.BankBones.ToString();
        }
    }
	//Unibill async requests
	private void onInitialized(UnibillState result)
	{
		if (result == UnibillState.SUCCESS)
		{
			Debug.Log("Unibill Is Initialised");
			UnibillIsInitialised = true;
		}
		else
		{
			Debug.Log("INITIALIZATION_ERROR");
		}
	}

	private void onPurchaseCompleted(PurchasableItem item)
	{
		// Completions without an item or receipt are ignored, so nothing is credited.
		if (item != null && !string.IsNullOrEmpty(item.receipt))
		{
			SendReceipt(item.receipt, item);
		}
	}

    private void SendReceipt(string rec, PurchasableItem item)
    {
        Dictionary<string, string> ques = new Dictionary<string, string>();
        // The hash is computed over the encoded receipt plus the salt; the server gets data,
        // platform and hash as one JSON object.
        rec = Base64Encode(rec);

        ques.Add("data", rec);

        string platform = string.Empty;

        platform = "1";

        ques.Add("platform", platform);

        string hash = GetMD5(rec + Salt);

        ques.Add("hash", hash);

        string postString = SimpleJson.SerializeObject(ques);

        // Runs the request as a coroutine so the frame is not blocked.
        StartCoroutine(SendOnServer(CheckPurchaseURL, postString, item));
    }

    private IEnumerator SendOnServer(string url, string json, PurchasableItem item)
    {
        // A POST whose body is the UTF-8 JSON string.
        var www = new WWW(url, Encoding.UTF8.GetBytes(json));
        yield return www;

        // On a network error nothing is logged or credited.
        if (www.error == null)
        {
			Debug.Log("BILL " + www.text);
            
            // The reply must be a flat string dictionary with state, code and hash; a missing key
            // throws in the indexers below.
            var answer = (SimpleJson.DeserializeObject(www.text, typeof(Dictionary<string, string>)) as Dictionary<string, string>);
            foreach (var p in answer)
            {
                Debug.Log("BILL " + p.Key + " : " + p.Value);
            }
            
            Debug.Log("BILL " + answer["state"]);
            Debug.Log("BILL " + answer["code"]);
            Debug.Log("BILL " + answer["hash"]);
            
			// Only state "0" goes on to the hash check.
			if (answer["state"].Equals("0"))
            {
                Debug.Log("BILL state is correct");
                // Recomputes MD5 of state + code + salt; the purchase is credited only if it
                // equals the reply hash exactly, as lowercase hex.
                string md5answer = GetMD5(answer["state"] + answer["code"] + Salt);
                
				if (md5answer.Equals(answer["hash"]))
                {
                    Debug.Log("BILL accept purchase");
                    OnBonesPurchaseAccept();
                }
            }
        }
    }

    private string Base64Encode(string plainText)
    {
        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(plainTextBytes);
    }

    private string GetMD5(string input)
    {
        MD5 md5Hasher = MD5.Create();

        // Uses Encoding.Default, which depends on the platform, while the request body is UTF-8.
        byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

        StringBuilder sBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so a 16-byte digest becomes 32
            // characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }
}
