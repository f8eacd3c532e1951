/*
 * Builds the main menu's object tree in code. Build hangs every panel, container, button and popup
 * under one UI root and stores each object in the MenuHandler or helper-script field that reads
 * it. Buttons are wired by method name through EventDelegate, so each string must name a method on
 * its target. Once the explicit wiring is done, Wiring.FillAll gives every still-unset reference a
 * new object. Only after that are tweens disabled, repair buttons deactivated and some objects
 * hidden, so those last steps also reach the filled objects.
 */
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
		// Everything under this root is reached by FillAll at the end; the AudioManager and
		// FacebookController made below are not under it.
		GameObject root = new GameObject("UI Root");
		// MenuHandler is the target of most button delegates below; any of its reference fields
		// not assigned here are given new objects by FillAll.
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
		// GlobalLevelsPanel gets the four segment buttons and LevelPanel the segments themselves,
		// both in the level-map section below.
		m.GlobalLevelsPanel = Panel(root, "GlobalLevelsPanel");

		// Box returns the Container widget that Panel added, so everything added under main sits
		// inside the widget that starts off screen.
		GameObject main = Box(m.MainMenuPanel);
		m.MainMenuContainer = Wiring.Child(main, "MainMenuContainer");
		m.NewGameContainer = Wiring.Child(main, "NewGameContainer");
		m.CharacterContainer = Wiring.Child(main, "CharacterContainer");
		// With MainMenuContainer also hidden a few lines below, only the title and its start
		// button are visible when the scene starts.
		m.NewGameContainer.SetActive(false);
		m.CharacterContainer.SetActive(false);
		// The title: its start button plays the logo's tween, which opens the main menu when it ends.
		m.LogoTween = Wiring.Add<TweenPosition>(main, "Logo");
		// Screen.height is read once, while the scene is built, so the tween's end point is one
		// screen height up at that resolution.
		m.LogoTween.to = new Vector3(0f, Screen.height, 0f);
		// Every UITweener is disabled at the end of Build, so this tween and its OnMenuOpen call
		// wait until it is played.
		m.LogoTween.onFinished.Add(new EventDelegate(m, "OnMenuOpen"));
		Button(m.LogoTween.gameObject, "TitleStartButton", m, "OnStartButtonPressed");
		m.MainMenuContainer.SetActive(false);
		Button(m.MainMenuContainer, "StartButton", m, "OnGameStart");
		Button(m.MainMenuContainer, "SettingsButton", m, "OnSettingsOpen");
		Button(m.MainMenuContainer, "ShopButton", m, "OnShopOpen");
		// The target here is the panel's MovePanelScript itself rather than MenuHandler;
		// AboutCloseButton calls Disappear on the same script.
		Button(m.MainMenuContainer, "AboutButton", m.AboutPanel, "Appear");
		Button(m.NewGameContainer, "NoARPlayButton", m, "OnNoARSelected");
		Button(m.NewGameContainer, "NewGameBackButton", m, "OnNewGameMenuClose");
		// Unlike the Button helper, this gets no click delegate and no collider, only a
		// UIEventTrigger and the click sound; MenuHandler receives the object through
		// ARPlayButton.
		m.ARPlayButton = Wiring.Child(m.NewGameContainer, "ARPlayButton");
		m.ARPlayButton.AddComponent<UIEventTrigger>();
		m.ARPlayButton.AddComponent<ButtonSoundScript>();
		Button(m.CharacterContainer, "LeftButton", m, "OnLeftSelected");
		Button(m.CharacterContainer, "RightButton", m, "OnRightSelected");
		// Button returns the GameObject, so these three are both wired to MenuHandler and kept in
		// its fields.
		m.PlayButton = Button(m.CharacterContainer, "PlayButton", m, "OnCharacterPressed");
		m.RestoreButton = Button(m.CharacterContainer, "RestoreButton", m, "OnRestoreEnergyPressed");
		m.BuyButton = Button(m.CharacterContainer, "BuyButton", m, "OnBuyCharPressed");
		Button(m.CharacterContainer, "CharacterBackButton", m, "OnCharacterMenuClose");
		m.CharacterPrice = Wiring.Add<UILabel>(Wiring.Child(m.CharacterContainer, "PriceGroup"), "CharacterPrice");
		// The label gets its UILabel on the same object as LabelLanguageScript, which carries both
		// language texts.
		LabelLanguageScript title = Wiring.Add<LabelLanguageScript>(m.MainMenuContainer, "Title");
		title.gameObject.AddComponent<UILabel>();
		title.InternationalText = "Play";
		title.RussianText = "Играть";
		SpriteLanguageScript titleSprite = Wiring.Add<SpriteLanguageScript>(m.MainMenuContainer, "TitleSprite");
		titleSprite.gameObject.AddComponent<UISprite>();
		titleSprite.InternationalSpriteName = "title_eng";
		titleSprite.RussianSpriteName = "title_rus";

		// Bank labels and the energy bar with its timer group.
		m.BankBonesLabel = Wiring.Add<UILabel>(main, "BankBones");
		// The coins label on the next line gets its own script but is not stored on MenuHandler.
		m.BankBonesLabel.gameObject.AddComponent<BankBonesLabelScript>();
		Wiring.Add<UILabel>(main, "BankCoins").gameObject.AddComponent<BankCoinsLabelScript>();
		m.EnergyLabel = Wiring.Add<EnergyLabelScript>(main, "EnergyLabel");
		// Five bars, Bar0 to Bar4, one per unit of LogHandler's MAX_ENERGY of 5.
		m.EnergyLabel.Bars = new GameObject[5];
		for (int i = 0; i < 5; i++) m.EnergyLabel.Bars[i] = Wiring.Child(m.EnergyLabel.gameObject, "Bar" + i);
		m.EnergyTimer = Wiring.Add<EnergyTimerScript>(Wiring.Child(main, "EnergyTimerGroup"), "EnergyTimer");
		m.EnergyTimer.gameObject.AddComponent<UILabel>();
		// The EnergyTimerGroup parent, not the label, starts hidden; LogHandler raises
		// onEnergyTimerStateChanged(true) when an energy restore interval starts.
		m.EnergyTimer.transform.parent.gameObject.SetActive(false);
		Button(main, "EnergyButton", m, "OnOpenEnergyPopup");
		m.BuyEnergyPopup = Popup(root, "BuyEnergyPopup");
		Button(m.BuyEnergyPopup, "BuyOneEnergyButton", m, "OnBuyOneEnergy");
		Button(m.BuyEnergyPopup, "BuyAllEnergyButton", m, "OnBuyAllEnergy");
		Button(m.BuyEnergyPopup, "CancelBuyEnergyButton", m, "OnCancelBuyEnergy");
		m.BuyCharPopup = Popup(root, "BuyCharPopup");
		Button(m.BuyCharPopup, "BuyCharAcceptButton", m, "OnBuyCharAccepted");
		Button(m.BuyCharPopup, "BuyCharCancelButton", m, "OnBuyCharCanceled");
		m.BuyCharNoMoneyPopup = Popup(root, "BuyCharNoMoneyPopup");
		Button(m.BuyCharNoMoneyPopup, "BuyCharNoMoneyCloseButton", m, "OnBuyCharNoMoneyClose");
		Button(m.BuyCharNoMoneyPopup, "BuyCharBuyMoneyButton", m, "OnBuyCharBuyMoney");
		m.ARForbiddenPopup = Popup(root, "ARForbiddenPopup");
		UISprite band = Wiring.Add<UISprite>(m.ARForbiddenPopup, "TitleBand");
		band.spriteName = "band_forbidden";
		band.gameObject.AddComponent<BandTitleScript>();
		Button(m.ARForbiddenPopup, "ARForbiddenCloseButton", m, "OnARForbiddenClose");
		RankContainerScript rank = Wiring.Add<RankContainerScript>(main, "RankContainer");
		rank.RankInfoLabel = Wiring.Add<UILabel>(rank.gameObject, "RankInfo");
		// This TweenAlpha is disabled along with every other tween at the end of Build.
		rank.RankInfoLabel.gameObject.AddComponent<TweenAlpha>();

		// Characters on the platforms, shown by the character screen.
		GameObject platforms = Wiring.Child(root, "Platforms");
		// Six platforms, matching LogHandler's CHARS_COUNT and the six names in
		// Prefabs.Characters; each starts hidden.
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
		// The same PromoPopupScript is stored on both MenuHandler and SettingsPanelScript.
		m.PromoPopup = settings.PromoPopup = Promo(settingsBox);
		Button(settingsBox, "PromoButton", settings, "OnPromoPressed");
		// The delete button's target is a SaveFilesHandler made inline on its own SaveFiles child.
		Button(settingsBox, "DeleteSavesButton", Wiring.Add<SaveFilesHandler>(settingsBox, "SaveFiles"), "DeleteAllPlayerPrefs");
		Button(settingsBox, "CloseButton", m, "OnSettingsClose");
		Wiring.Add<OpenLinkScript>(Box(m.AboutPanel), "SiteLink").URL = "http://example.com/";
		// Box returns child 0 on every call, so this lands in the same container as the link
		// above.
		Button(Box(m.AboutPanel), "AboutCloseButton", m.AboutPanel, "Disappear");

		CurrencyShopHandler shop = m.CurrencyShop = CurrencyShop(Box(m.CurrencyShopPanel));
		// BonusShop makes its own panel under root and puts its opening button in the main menu
		// container.
		BonusShop(root, m.MainMenuContainer);

		// Achievements: a grid in a scroll view, the shared info popup, the item prefab; the
		// main menu's button shows the panel and fills it.
		AchievementsHandler ach = Wiring.Add<AchievementsHandler>(Box(m.AchievementsPanel), "Achievements");
		// InitAchievements is added after Appear, so one click shows the panel and then fills it.
		Button(m.MainMenuContainer, "AchievementsButton", m.AchievementsPanel, "Appear").GetComponent<UIButton>().onClick.Add(new EventDelegate(ach, "InitAchievements"));
		// The close button runs CloseAchievementsPanel first, then the panel's Disappear.
		Button(ach.gameObject, "AchievementsCloseButton", ach, "CloseAchievementsPanel").GetComponent<UIButton>().onClick.Add(new EventDelegate(m.AchievementsPanel, "Disappear"));
		ach.Grid = Wiring.Add<UIGrid>(Wiring.Add<UIScrollView>(ach.gameObject, "ScrollView").gameObject, "Grid");
		// The grid lays out three achievement items per row.
		ach.Grid.maxPerLine = 3;
		ach.InfoPopup = Wiring.Add<AchievementInfoPopup>(ach.gameObject, "InfoPopup").gameObject;
		ach.InfoPopup.AddComponent<TweenScale>();
		// The item prefab is built by AchievementItem below, with its references already filled.
		ach.AchievementPrefab = Engine.Asset(() => AchievementItem());

		// Level map: four segment buttons, four segments whose levels follow RepairStage.
		GameObject global = Box(m.GlobalLevelsPanel), levels = Box(m.LevelPanel);
		LevelPanelScript levelPanel = levels.AddComponent<LevelPanelScript>();
		Button(levels, "InfBonesButton", levelPanel, "OnInfBonesPressed");
		levelPanel.InfBonesPopup = Popup(levels, "InfBonesPopup");
		Button(levelPanel.InfBonesPopup, "InfBonesCloseButton", levelPanel, "OnInfBonesPopupClose");
		Button(global, "GlobalLevelsCloseButton", m, "OnGlobalLevelsClose");
		Button(levels, "LevelSegmentCloseButton", m, "OnLevelSegmentClose");
		m.LevelsSegments = new LevelsSegmentScript[4];
		m.LevelsSegmentButtons = new LevelsSegmentButtonScript[4];
		m.LevelIconsContainers = new GameObject[4];
		m.LevelIconsPrefab = Engine.Asset(() => LevelIcons());
		for (int s = 0; s < 4; s++)
		{
			m.LevelsSegmentButtons[s] = Wiring.Add<LevelsSegmentButtonScript>(global, "SegmentButton" + s);
			m.LevelsSegmentButtons[s].SegmentId = s;
			// Every locked button calls the same MenuHandler method; only SegmentButton's
			// SegmentId tells the segments apart.
			m.LevelsSegmentButtons[s].LockedButton = Button(m.LevelsSegmentButtons[s].gameObject, "LockedButton", m, "OnLockedSegmentClicked");
			// Segment s runs from stages[s - 1] (0 for s = 0) to stages[s] - 1; with RepairStage {
			// 6, 12, 18, 24 } that gives 0–5, 6–11, 12–17 and 18–23, which covers LogHandler's 24
			// levels.
			m.LevelsSegments[s] = Segment(levels, s, s == 0 ? 0 : stages[s - 1], stages[s] - 1);
			m.LevelIconsContainers[s] = Wiring.Child(m.LevelsSegments[s].gameObject, "LevelIcons");
		}
		// Each of these popups starts hidden and closes itself through its own ClosePopupScript.
		m.NewSegmentPopup = ClosablePopup(global, "NewSegmentPopup");
		m.EndGamePopup = ClosablePopup(global, "EndGamePopup");
		m.LockedSegmentPopup = ClosablePopup(global, "LockedSegmentPopup");
		RepairPopupScript repair = Wiring.Add<RepairPopupScript>(levels, "RepairPopup");
		m.RepairPopup = repair.gameObject;
		repair.FixButton = Button(repair.gameObject, "FixButton", repair, "OnFixPressed");
		repair.CancelButton = Button(repair.gameObject, "CancelButton", repair, "OnCancelPressed");
		repair.Models = new GameObject[4];
		// Model0 to Model3, one per level segment.
		for (int i = 0; i < 4; i++) repair.Models[i] = Wiring.Child(repair.gameObject, "Model" + i);
		repair.BatteryIcon = Wiring.Add<UISprite>(Wiring.Child(repair.gameObject, "Battery"), "BatteryIcon");

		// Outside the menu: the privacy gate, the server time, the persistent audio and Facebook.
		LockPrivacy privacy = Wiring.Add<LockPrivacy>(root, "LockPrivacy");
		// Both privacy answers go to LockPrivacy, whose Block child holds the buttons.
		privacy.Block = Wiring.Child(privacy.gameObject, "Block");
		Button(privacy.Block, "PrivacyYesButton", privacy, "ClickYes");
		Button(privacy.Block, "PrivacyReadButton", privacy, "ClickRead");
		Wiring.Add<ServerTime>(root, "ServerTime");
		// Both checks stop a second persistent object from being made on a later load of this
		// scene.
		if (!AudioManager.instance) GameScene.AddAudioManager();
		if (!UnityEngine.Object.FindObjectOfType<FacebookController>()) new GameObject("FacebookController").AddComponent<FacebookController>();

		// This must follow the explicit assignments: Fill skips fields that already hold a live
		// object, so only the ones still unset get new children, inactive objects included.
		Wiring.FillAll(root);
		// Disabling after FillAll also catches tweens that Fill created; the true argument
		// includes inactive objects such as the hidden popups.
		foreach (UITweener t in root.GetComponentsInChildren<UITweener>(true)) t.enabled = false;
		foreach (RepairButtonScript r in root.GetComponentsInChildren<RepairButtonScript>(true)) r.Deactivate();
		// m.SoonLabel and repair.Lightning are never assigned in Build; they exist only once
		// FillAll has run, and Hide would throw on a null.
		Hide(m.RepairPopup, m.SoonLabel, repair.Lightning, ach.InfoPopup);
	}

	/// <summary>
	/// Both anchors are offset by twice the screen width: on a 1080-pixel-wide screen, 2160.
	/// </summary>
	internal static MovePanelScript Panel(GameObject parent, string name)
	{
		GameObject go = Wiring.Child(parent, name);
		go.AddComponent<UIPanel>();
		// Box relies on this Container being the panel's first child, so nothing may be added to
		// the panel object before it.
		UIWidget box = Wiring.Add<UIWidget>(go, "Container");
		box.leftAnchor.absolute = box.rightAnchor.absolute = 2 * Screen.width;
		return go.AddComponent<MovePanelScript>();
	}

	internal static GameObject Box(MovePanelScript panel)
	{
		// Only valid for objects built by Panel, whose child 0 is the Container widget.
		return panel.transform.GetChild(0).gameObject;
	}

	/// <summary>A button whose onClick calls target.method, with the click sound.</summary>
	static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		GameObject go = Wiring.Child(parent, name);
		// The BoxCollider is what lets NGUI pick up the click; callers needing the UIButton call
		// GetComponent on the returned object.
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		go.AddComponent<ButtonSoundScript>();
		return go;
	}

	static UISprite LanguageButton(GameObject parent, string name)
	{
		UISprite sprite = Wiring.Add<UISprite>(parent, name);
		// The sprite gets a UIEventTrigger but no UIButton or delegate; SettingsPanelScript
		// receives the sprite.
		sprite.gameObject.AddComponent<UIEventTrigger>();
		return sprite;
	}

	static UILabel[] Labels(GameObject parent, string name)
	{
		UILabel[] labels = new UILabel[3];
		// Three labels named name0 to name2, one per shop row.
		for (int i = 0; i < 3; i++) labels[i] = Wiring.Add<UILabel>(parent, name + i);
		return labels;
	}

	static GameObject AchievementItem()
	{
		AchievementItemScript item = new GameObject("AchievementItem").AddComponent<AchievementItemScript>();
		item.gameObject.AddComponent<BoxCollider>();
		// Fill creates the item's referenced children, so UnlockedIcon and Locker exist only after
		// this line.
		Wiring.Fill(item);
		Hide(item.UnlockedIcon, item.Locker);
		return item.gameObject;
	}

	static GameObject LevelIcons()
	{
		LevelIconsContainer icons = new GameObject("LevelIcons").AddComponent<LevelIconsContainer>();
		icons.Icons = new UISprite[3];
		// Icon0 to Icon2; each is a UISprite.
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
		// RepairPosition is set to the same 600 in every segment.
		seg.RepairPosition = 600;
		seg.LevelScrollView = Wiring.Add<UIScrollView>(seg.gameObject, "LevelScrollView");
		seg.LevelContainer = Wiring.Child(seg.LevelScrollView.gameObject, "Levels").transform;
		for (int l = from; l <= to; l++)
		{
			LevelButtonScript b = Wiring.Add<LevelButtonScript>(seg.LevelContainer.gameObject, "Level" + l);
			b.LevelID = l;
			// Buttons are 200 apart starting at x = 0: in segment 1 (levels 6–11), level 8 is at x
			// = 400.
			b.transform.localPosition = new Vector3(200 * (l - from), 0, 0);
			b.gameObject.AddComponent<BoxCollider>();
			b.Stars = new UISprite[3];
			for (int i = 0; i < 3; i++) b.Stars[i] = Wiring.Add<UISprite>(b.gameObject, "Star" + i);
		}
		RepairButtonScript repair = Wiring.Add<RepairButtonScript>(seg.LevelContainer.gameObject, "RepairButton");
		repair.gameObject.AddComponent<BoxCollider>();
		// The repair button goes one slot after the last level: for 6–11, 200 × (11 − 6 + 1) =
		// 1200.
		repair.transform.localPosition = new Vector3(200 * (to - from + 1), 0, 0);
		return seg;
	}

	static void Hide(params GameObject[] objects)
	{
		// Any null entry throws, so every object passed here must already exist.
		foreach (GameObject go in objects) go.SetActive(false);
	}

	/// <summary>The store's catalogue (the billing plug-in's own settings): the packs a shop sells.</summary>
	static void Catalogue(string[] ids, string title)
	{
		decimal[] prices = { 59m, 283m, 590m };
		// Pack i gets prices[i] and the title plus its 1-based number, giving "Coins 1", "Coins 2"
		// and "Coins 3".
		for (int i = 0; i < ids.Length; i++) Unibiller.AddProduct(ids[i], title + " " + (i + 1), prices[i]);
	}

	/// <summary>A popup that starts hidden.</summary>
	static GameObject Popup(GameObject parent, string name)
	{
		GameObject go = Wiring.Child(parent, name);
		// A deactivated object is still found by the GetComponentsInChildren(true) calls at the
		// end of Build.
		go.SetActive(false);
		return go;
	}

	/// <summary>A hidden popup that its own ClosePopupScript closes from its close button.</summary>
	static GameObject ClosablePopup(GameObject parent, string name)
	{
		GameObject go = Popup(parent, name);
		// ClosePopupScript sits on the popup itself, and the close button is named after the
		// popup, as in NewSegmentPopupCloseButton.
		Button(go, name + "CloseButton", go.AddComponent<ClosePopupScript>(), "OnClose");
		return go;
	}

	/// <summary>
	/// The currency shop, in the menu and in the level scenes: its tabs, three rows for bones and
	/// three for coins, and its popups with their buttons.
	/// </summary>
	public static CurrencyShopHandler CurrencyShop(GameObject parent)
	{
		CurrencyShopHandler shop = Wiring.Add<CurrencyShopHandler>(parent, "CurrencyShop");
		// Reflection reads the private _shopCoinsIds from the handler just added; renaming that
		// field makes GetField return null and this line throw.
		Catalogue((string[])typeof(CurrencyShopHandler).GetField("_shopCoinsIds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop), "Coins");
		// Button returns the GameObject, so each tab's UISprite is added on the same object as its
		// UIButton.
		shop.CoinsTitle = Button(shop.gameObject, "CoinsTab", shop, "OnCoinsShopChosen").AddComponent<UISprite>();
		shop.BonesTitle = Button(shop.gameObject, "BonesTab", shop, "OnBonesShopChosen").AddComponent<UISprite>();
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
			// Row i gets the enum value numbered i in both enums.
			shop.BuyBonesButtons[i].Type = (ShopBonesType)i;
			shop.BuyCoinsButtons[i] = Wiring.Add<BuyCoinsButtonScript>(shop.CoinsContainer, "BuyCoins" + i);
			shop.BuyCoinsButtons[i].Type = (ShopCoinsType)i;
		}
		shop.AcceptBonesPopup = Popup(shop.gameObject, "AcceptBonesPopup");
		shop.AcceptBonesLabel = Wiring.Add<UILabel>(shop.AcceptBonesPopup, "AcceptBonesLabel");
		Button(shop.AcceptBonesPopup, "AcceptBonesButton", shop, "OnBonesPurchaseAccept");
		Button(shop.AcceptBonesPopup, "DeclineBonesButton", shop, "OnBonesPurchaseDecline");
		shop.AcceptCoinsPopup = Popup(shop.gameObject, "AcceptCoinsPopup");
		shop.AcceptCoinsLabel = Wiring.Add<UILabel>(shop.AcceptCoinsPopup, "AcceptCoinsLabel");
		Button(shop.AcceptCoinsPopup, "AcceptCoinsCloseButton", shop, "OnAcceptCoinsClose");
		shop.NotEnoughMoneyPopup = Popup(shop.gameObject, "NotEnoughMoneyPopup");
		Button(shop.NotEnoughMoneyPopup, "NoMoneyCloseButton", shop, "OnNoMoneyPopupClose");
		shop.NoConnectionPopup = Popup(shop.gameObject, "NoConnectionPopup");
		Button(shop.NoConnectionPopup, "NoConnectionCloseButton", shop, "OnNoConnectionPopupClose");
		return shop;
	}

	/// <summary>The promo popup: the send popup with the code's input, and the two result popups.</summary>
	static PromoPopupScript Promo(GameObject parent)
	{
		PromoPopupScript promo = Wiring.Add<PromoPopupScript>(parent, "PromoPopup");
		promo.SendPopup = Popup(promo.gameObject, "SendPopup");
		promo.InputLabel = Wiring.Add<UILabel>(promo.SendPopup, "InputLabel");
		Button(promo.SendPopup, "SendButton", promo, "OnSendPressed");
		Button(promo.SendPopup, "PromoBackButton", promo, "OnBackPressed");
		promo.ErrorPopup = Popup(promo.gameObject, "ErrorPopup");
		Button(promo.ErrorPopup, "ErrorOkayButton", promo, "OnErrorOkayPressed");
		promo.SuccessPopup = Popup(promo.gameObject, "SuccessPopup");
		Button(promo.SuccessPopup, "SuccessOkayButton", promo, "OnSuccessOkayPressed");
		return promo;
	}

	/// <summary>
	/// The bonus and upgrade shop (ShopHandler) on a panel of its own, which a main-menu button
	/// shows and fills: three sections with arrows, the bones packs, and the buy popup's counter.
	/// </summary>
	static void BonusShop(GameObject root, GameObject menu)
	{
		MovePanelScript panel = Panel(root, "BonusShopPanel");
		GameObject box = Box(panel);
		ShopHandler shop = Wiring.Add<ShopHandler>(box, "BonusShop");
		// Must run before the loop below, which looks up prices for these same ids.
		Catalogue(shop.ShopBonesIds, "Bones");
		// The panel is filled on its first opening only.
		EventDelegate.Add(Button(menu, "BonusShopButton", panel, "Appear").GetComponent<UIButton>().onClick, new EventDelegate(shop, "InitShop"), true);
		Button(box, "BonusShopCloseButton", panel, "Disappear");
		Button(box, "NextSectionButton", shop, "OnNextSectionPressed");
		Button(box, "PreviousSectionButton", shop, "OnPreviousSectionPressed");

		// The buy popup is itself built by Panel, so it has an off-screen container; the counter
		// script sits on the panel object and its buttons in that container.
		shop.BuyPopup = Panel(box, "BuyPopup");
		ShopCounterScript counter = shop.BuyPopup.gameObject.AddComponent<ShopCounterScript>();
		GameObject popup = Box(shop.BuyPopup);
		counter.Counter = Popup(popup, "Counter");
		// AddButton is stored as the UIButton component rather than the GameObject.
		counter.AddButton = Button(counter.Counter, "AddButton", counter, "OnAddCounter").GetComponent<UIButton>();
		counter.AddButton.gameObject.AddComponent<UISprite>();
		counter.SubtractButton = Button(counter.Counter, "SubtractButton", counter, "OnSubtractCounter").GetComponent<UIButton>();
		Button(popup, "AcceptPurchaseButton", counter, "OnAcceptPurchase");
		Button(popup, "DeclinePurchaseButton", counter, "OnDeclinePurchase");

		GameObject view = Wiring.Add<UIScrollView>(box, "ScrollView").gameObject;
		shop.ItemsSection = Wiring.Add<UIGrid>(view, "BONUSES").gameObject;
		shop.UpgradesSection = Wiring.Add<UIGrid>(view, "UPGRADES").gameObject;
		shop.BonesSection = Wiring.Add<UIGrid>(view, "BONES").gameObject;
		// The sections are listed as bonuses, upgrades, bones; only ItemsSection stays visible
		// after the Hide call below.
		shop.ShopSections = new[] { shop.ItemsSection, shop.UpgradesSection, shop.BonesSection };
		string[] names = { "Handful of bones", "Bag of bones", "Vault of bones" }, ruNames = { "Горсть костей", "Мешок костей", "Хранилище костей" };
		for (int i = 0; i < 3; i++)
		{
			ShopBonesScript bones = Wiring.Add<ShopBonesScript>(shop.BonesSection, "Bones" + i);
			bones.Type = (ShopBonesType)i;
			bones.Name = names[i];
			bones.RuName = ruNames[i];
			// 5000 << i gives 5000, 10000 and 20000 bones for the three packs.
			bones.Description = (5000 << i) + " bones";
			bones.RuDescription = (5000 << i) + " костей";
			// The price string comes from the billing catalogue under the id Catalogue registered
			// above.
			bones.Price = Unibiller.GetPurchasableItemById(shop.ShopBonesIds[i]).localizedPriceString;
		}
		Hide(shop.UpgradesSection, shop.BonesSection);
		shop.BonesLabels = new[] { Wiring.Add<UILabel>(box, "BonesLabel") };
		shop.AchievementNotificator = Wiring.Add<AchievementNotificationScript>(box, "AchievementNotification");
		shop.AchievementNotificator.gameObject.AddComponent<TweenPosition>();
		shop.ShopItemPrefab = Engine.Asset(() =>
		{
			GameObject go = new GameObject("ShopItem");
			go.AddComponent<UIStretch>();
			// Fill creates the children that ShopItemScript references on the prefab.
			Wiring.Fill(go.AddComponent<ShopItemScript>());
			return go;
		});
		shop.ShopUpgradePrefab = Engine.Asset(() =>
		{
			GameObject go = new GameObject("ShopUpgrade");
			go.AddComponent<UIStretch>();
			go.AddComponent<UIButton>();
			go.AddComponent<UIProgressBar>();
			ShopUpgradeScript up = go.AddComponent<ShopUpgradeScript>();
			up.UpgradeBar = Wiring.Add<UISprite>(go, "UpgradeBar");
			up.UpgradeBar.gameObject.AddComponent<UIStretch>();
			up.Price = Wiring.Add<UILabel>(Wiring.Child(go, "PriceGroup"), "Price");
			Wiring.Fill(up);
			// Locker is one of the objects Fill just created, so it can only be hidden after that
			// call.
			up.Locker.SetActive(false);
			return go;
		});
	}
}
