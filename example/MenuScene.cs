using System.Reflection;
using UnityEngine;

/// <summary>
/// MenuScene, the first scene: the main menu with its panels (main, settings, shop, achievements,
/// level map and level segments, loading), the character platforms, the privacy gate and the
/// persistent AudioManager. References a scene file would hold are set here; the rest are filled
/// by Wiring.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		// The persistent LogHandler comes first (a new one wakes before the menu reads it).
		int[] stages = LogHandler.instance.RepairStage;
		GameObject root = new GameObject("UI Root");
		MenuHandler m = root.AddComponent<MenuHandler>();

		// Panels: each has a UIPanel and a first child widget whose anchor offsets place it off
		// screen until MovePanelScript.Appear zeroes them.
		m.MainMenuPanel = Panel(root, "MainMenuPanel");
		m.SettingsPanel = Panel(root, "SettingsPanel");
		m.CurrencyShopPanel = Panel(root, "CurrencyShopPanel");
		m.AchievementsPanel = Panel(root, "AchievementsPanel");
		m.LoadingPanel = Panel(root, "LoadingPanel");
		m.AboutPanel = Panel(root, "AboutPanel");
		m.LevelPanel = Panel(root, "LevelPanel");
		m.GlobalLevelsPanel = Panel(root, "GlobalLevelsPanel");

		GameObject main = Box(m.MainMenuPanel);
		m.MainMenuContainer = Wiring.Child(main, "MainMenuContainer");
		m.NewGameContainer = Wiring.Child(main, "NewGameContainer");
		m.CharacterContainer = Wiring.Child(main, "CharacterContainer");
		m.NewGameContainer.SetActive(false);
		m.CharacterContainer.SetActive(false);
		Button(m.MainMenuContainer, "StartButton", m, "OnGameStart");
		Button(m.MainMenuContainer, "SettingsButton", m, "OnSettingsOpen");
		Button(m.MainMenuContainer, "ShopButton", m, "OnShopOpen");
		Button(m.NewGameContainer, "NoARPlayButton", m, "OnNoARSelected");
		m.ARPlayButton = Wiring.Child(m.NewGameContainer, "ARPlayButton");
		m.ARPlayButton.AddComponent<UIEventTrigger>();
		m.ARPlayButton.AddComponent<ButtonSoundScript>();
		Button(m.CharacterContainer, "LeftButton", m, "OnLeftSelected");
		Button(m.CharacterContainer, "RightButton", m, "OnRightSelected");
		m.PlayButton = Button(m.CharacterContainer, "PlayButton", m, "OnCharacterPressed");
		m.RestoreButton = Button(m.CharacterContainer, "RestoreButton", m, "OnRestoreEnergyPressed");
		m.BuyButton = Button(m.CharacterContainer, "BuyButton", m, "OnBuyCharPressed");
		m.CharacterPrice = Wiring.Add<UILabel>(Wiring.Child(m.CharacterContainer, "PriceGroup"), "CharacterPrice");
		LabelLanguageScript title = Wiring.Add<LabelLanguageScript>(m.MainMenuContainer, "Title");
		title.gameObject.AddComponent<UILabel>();
		title.InternationalText = "Play";
		title.RussianText = "Играть";

		// Bank labels and the energy bar with its timer group.
		m.BankBonesLabel = Wiring.Add<UILabel>(main, "BankBones");
		m.BankBonesLabel.gameObject.AddComponent<BankBonesLabelScript>();
		Wiring.Add<UILabel>(main, "BankCoins").gameObject.AddComponent<BankCoinsLabelScript>();
		m.EnergyLabel = Wiring.Add<EnergyLabelScript>(main, "EnergyLabel");
		m.EnergyLabel.Bars = new GameObject[5];
		for (int i = 0; i < 5; i++) m.EnergyLabel.Bars[i] = Wiring.Child(m.EnergyLabel.gameObject, "Bar" + i);
		m.EnergyTimer = Wiring.Add<EnergyTimerScript>(Wiring.Child(main, "EnergyTimerGroup"), "EnergyTimer");
		m.EnergyTimer.gameObject.AddComponent<UILabel>();
		m.EnergyTimer.transform.parent.gameObject.SetActive(false);
		RankContainerScript rank = Wiring.Add<RankContainerScript>(main, "RankContainer");
		rank.RankInfoLabel = Wiring.Add<UILabel>(rank.gameObject, "RankInfo");
		rank.RankInfoLabel.gameObject.AddComponent<TweenAlpha>();

		// Characters on the platforms, shown by the character screen.
		GameObject platforms = Wiring.Child(root, "Platforms");
		m.CharDogs = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			m.CharDogs[i] = Wiring.Child(platforms, "CharDog" + i);
			m.CharDogs[i].AddComponent<Animator>();
			m.CharDogs[i].SetActive(false);
		}

		// Settings with its toggles, language buttons and promo popup.
		SettingsPanelScript settings = m.SettingsPanel.gameObject.AddComponent<SettingsPanelScript>();
		GameObject settingsBox = Box(m.SettingsPanel);
		settings.RusButton = LanguageButton(settingsBox, "RusButton");
		settings.EngButton = LanguageButton(settingsBox, "EngButton");
		m.PromoPopup = settings.PromoPopup = Wiring.Add<PromoPopupScript>(settingsBox, "PromoPopup");
		Wiring.Add<SaveFilesHandler>(settingsBox, "DeleteSavesButton");
		Button(settingsBox, "CloseButton", m, "OnSettingsClose");
		Wiring.Add<OpenLinkScript>(Box(m.AboutPanel), "SiteLink").URL = "http://example.com/";

		// Currency shop: three rows for bones, three for coins.
		CurrencyShopHandler shop = m.CurrencyShop = Wiring.Add<CurrencyShopHandler>(Box(m.CurrencyShopPanel), "CurrencyShop");
		Catalogue(shop);
		shop.CoinsContainer = Wiring.Child(shop.gameObject, "CoinsContainer");
		shop.BonesContainer = Wiring.Child(shop.gameObject, "BonesContainer");
		shop.CoinCounts = Labels(shop.CoinsContainer, "CoinCount");
		shop.CoinsPrices = Labels(shop.CoinsContainer, "CoinsPrice");
		shop.BonesCounts = Labels(shop.BonesContainer, "BonesCount");
		shop.BonesPrices = Labels(shop.BonesContainer, "BonesPrice");
		shop.BuyBonesButtons = new BuyBonesButtonScript[3];
		shop.BuyCoinsButtons = new BuyCoinsButtonScript[3];
		for (int i = 0; i < 3; i++)
		{
			shop.BuyBonesButtons[i] = Wiring.Add<BuyBonesButtonScript>(shop.BonesContainer, "BuyBones" + i);
			shop.BuyBonesButtons[i].Type = (ShopBonesType)i;
			shop.BuyCoinsButtons[i] = Wiring.Add<BuyCoinsButtonScript>(shop.CoinsContainer, "BuyCoins" + i);
			shop.BuyCoinsButtons[i].Type = (ShopCoinsType)i;
		}

		// Achievements: a grid in a scroll view, the shared info popup, the item prefab.
		AchievementsHandler ach = Wiring.Add<AchievementsHandler>(Box(m.AchievementsPanel), "Achievements");
		ach.Grid = Wiring.Add<UIGrid>(Wiring.Add<UIScrollView>(ach.gameObject, "ScrollView").gameObject, "Grid");
		ach.Grid.maxPerLine = 3;
		ach.InfoPopup = Wiring.Add<AchievementInfoPopup>(ach.gameObject, "InfoPopup").gameObject;
		ach.InfoPopup.AddComponent<TweenScale>();
		ach.AchievementPrefab = Engine.Asset(() => AchievementItem());

		// Level map: four segment buttons, four segments whose levels follow RepairStage.
		GameObject global = Box(m.GlobalLevelsPanel), levels = Box(m.LevelPanel);
		levels.AddComponent<LevelPanelScript>();
		m.LevelsSegments = new LevelsSegmentScript[4];
		m.LevelsSegmentButtons = new LevelsSegmentButtonScript[4];
		m.LevelIconsContainers = new GameObject[4];
		m.LevelIconsPrefab = Engine.Asset(() => LevelIcons());
		for (int s = 0; s < 4; s++)
		{
			m.LevelsSegmentButtons[s] = Wiring.Add<LevelsSegmentButtonScript>(global, "SegmentButton" + s);
			m.LevelsSegmentButtons[s].SegmentId = s;
			m.LevelsSegments[s] = Segment(levels, s, s == 0 ? 0 : stages[s - 1], stages[s] - 1);
			m.LevelIconsContainers[s] = Wiring.Child(m.LevelsSegments[s].gameObject, "LevelIcons");
		}
		RepairPopupScript repair = Wiring.Add<RepairPopupScript>(levels, "RepairPopup");
		m.RepairPopup = repair.gameObject;
		repair.Models = new GameObject[4];
		for (int i = 0; i < 4; i++) repair.Models[i] = Wiring.Child(repair.gameObject, "Model" + i);
		repair.BatteryIcon = Wiring.Add<UISprite>(Wiring.Child(repair.gameObject, "Battery"), "BatteryIcon");

		// Outside the menu: the privacy gate, the persistent audio and Facebook.
		Wiring.Add<LockPrivacy>(root, "LockPrivacy");
		if (!AudioManager.instance) GameScene.AddAudioManager();
		if (!UnityEngine.Object.FindObjectOfType<FacebookController>()) new GameObject("FacebookController").AddComponent<FacebookController>();

		Wiring.FillAll(root);
		foreach (UITweener t in root.GetComponentsInChildren<UITweener>(true)) t.enabled = false;
		foreach (RepairButtonScript r in root.GetComponentsInChildren<RepairButtonScript>(true)) r.Deactivate();
		Hide(m.RepairPopup, m.NewSegmentPopup, m.EndGamePopup, m.LockedSegmentPopup, m.BuyEnergyPopup, m.BuyCharPopup,
			m.BuyCharNoMoneyPopup, m.ARForbiddenPopup, m.SoonLabel, repair.Lightning, shop.AcceptBonesPopup, shop.AcceptCoinsPopup,
			shop.NotEnoughMoneyPopup, shop.NoConnectionPopup, m.PromoPopup.SendPopup, m.PromoPopup.ErrorPopup,
			m.PromoPopup.SuccessPopup, levels.GetComponent<LevelPanelScript>().InfBonesPopup, ach.InfoPopup);
	}

	static MovePanelScript Panel(GameObject parent, string name)
	{
		GameObject go = Wiring.Child(parent, name);
		go.AddComponent<UIPanel>();
		UIWidget box = Wiring.Add<UIWidget>(go, "Container");
		box.leftAnchor.absolute = box.rightAnchor.absolute = 2 * Screen.width;
		return go.AddComponent<MovePanelScript>();
	}

	static GameObject Box(MovePanelScript panel)
	{
		return panel.transform.GetChild(0).gameObject;
	}

	/// <summary>A button whose onClick calls target.method, with the click sound.</summary>
	static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		GameObject go = Wiring.Child(parent, name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		go.AddComponent<ButtonSoundScript>();
		return go;
	}

	static UISprite LanguageButton(GameObject parent, string name)
	{
		UISprite sprite = Wiring.Add<UISprite>(parent, name);
		sprite.gameObject.AddComponent<UIEventTrigger>();
		return sprite;
	}

	static UILabel[] Labels(GameObject parent, string name)
	{
		UILabel[] labels = new UILabel[3];
		for (int i = 0; i < 3; i++) labels[i] = Wiring.Add<UILabel>(parent, name + i);
		return labels;
	}

	static GameObject AchievementItem()
	{
		AchievementItemScript item = new GameObject("AchievementItem").AddComponent<AchievementItemScript>();
		item.gameObject.AddComponent<BoxCollider>();
		Wiring.Fill(item);
		Hide(item.UnlockedIcon, item.Locker);
		return item.gameObject;
	}

	static GameObject LevelIcons()
	{
		LevelIconsContainer icons = new GameObject("LevelIcons").AddComponent<LevelIconsContainer>();
		icons.Icons = new UISprite[3];
		for (int i = 0; i < 3; i++) icons.Icons[i] = Wiring.Add<UISprite>(icons.gameObject, "Icon" + i);
		return icons.gameObject;
	}

	/// <summary>A segment of levels from..to: one button per level, then the repair button last.</summary>
	static LevelsSegmentScript Segment(GameObject parent, int id, int from, int to)
	{
		LevelsSegmentScript seg = Wiring.Add<LevelsSegmentScript>(parent, "Segment" + id);
		seg.Id = id;
		seg.FromLevel = from;
		seg.ToLevel = to;
		seg.RepairPosition = 600;
		seg.LevelScrollView = Wiring.Add<UIScrollView>(seg.gameObject, "LevelScrollView");
		seg.LevelContainer = Wiring.Child(seg.LevelScrollView.gameObject, "Levels").transform;
		for (int l = from; l <= to; l++)
		{
			LevelButtonScript b = Wiring.Add<LevelButtonScript>(seg.LevelContainer.gameObject, "Level" + l);
			b.LevelID = l;
			b.transform.localPosition = new Vector3(200 * (l - from), 0, 0);
			b.gameObject.AddComponent<BoxCollider>();
			b.Stars = new UISprite[3];
			for (int i = 0; i < 3; i++) b.Stars[i] = Wiring.Add<UISprite>(b.gameObject, "Star" + i);
		}
		RepairButtonScript repair = Wiring.Add<RepairButtonScript>(seg.LevelContainer.gameObject, "RepairButton");
		repair.gameObject.AddComponent<BoxCollider>();
		repair.transform.localPosition = new Vector3(200 * (to - from + 1), 0, 0);
		return seg;
	}

	static void Hide(params GameObject[] objects)
	{
		foreach (GameObject go in objects) go.SetActive(false);
	}

	/// <summary>The store's catalogue (the billing plug-in's own settings): the coin packs the shop sells.</summary>
	static void Catalogue(CurrencyShopHandler shop)
	{
		string[] ids = (string[])typeof(CurrencyShopHandler).GetField("_shopCoinsIds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop);
		decimal[] prices = { 59m, 283m, 590m };
		for (int i = 0; i < ids.Length; i++) Unibiller.AddProduct(ids[i], "Coins " + (i + 1), prices[i]);
	}
}
