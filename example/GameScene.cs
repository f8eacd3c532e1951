/*
 * Builds a level scene at runtime, either the standard one or, with ar true, the AR one. Build
 * registers the resource prefabs, makes sure the database and the audio manager exist, builds the
 * prefab set, and then creates the camera joint, the play space and the UI, storing each part on a
 * single GameHandler. The order matters: later steps read fields that earlier steps set,
 * placeholders stand in for the character and the non-AR target handler while Wiring.FillAll runs
 * over the three roots, and the popups are hidden only once everything is built. Small helpers
 * make each widget with the components its script expects.
 */
using System.Reflection;
using UnityEngine;
using static Wiring;

/// <summary>
/// The level scenes: NoARGameSceneBone (standard mode) and ARGameScene. Builds what the scene file
/// holds: the camera joint, the play space (spawner, grid, borders), the HUD with its controls and
/// every popup GameHandler reaches, and GameHandler itself with its references and prefabs. The AR
/// parts are added by ARScene.Add.
/// </summary>
public static class GameScene
{
	public static void Build(bool ar)
	{
		// Registering first means every Prefabs/... resource path exists before the rest of the
		// scene is built.
		GamePrefabs.Register();
		// The menu opens the database first; a level scene loaded directly does it here.
		DatabaseHandler db = DatabaseHandler.Instance;
		// Init runs only when the handler is not yet initialized, so a scene reached from the menu
		// does not initialize it a second time.
		if (!db.IsInitialized) db.Init();
		// An AudioManager is created only when none can be found, so the scene keeps a single one.
		if (Object.FindObjectOfType<AudioManager>() == null) AddAudioManager();

		// The same prefab objects from this set are handed to the spawner, to GameHandler and to
		// the interface.
		GamePrefabs.Set set = GamePrefabs.Build();

		// Camera joint: Camera.main's parent, with a body the character turns.
		GameObject joint = new GameObject("CameraJoint");
		joint.AddComponent<Rigidbody>().useGravity = false;
		CameraJointScript cameraJoint = joint.AddComponent<CameraJointScript>();
		GameObject cam = Child(joint, "Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The camera sits 1.05 units behind the joint on local z.
		cam.transform.localPosition = new Vector3(0f, 0f, -1.05f);

		// Play space: the character's parent, holding the spawner, the grid and the borders.
		GameObject space = new GameObject("GameSpace");
		SpawnerScript spawner = Add<SpawnerScript>(space, "Spawner");
		// The spawn point sits 5 units past the spawner, which is itself 3 units into the space,
		// giving z = 8 when both are unrotated. The 180 degree turn about y makes it face back
		// toward negative z.
		spawner.transform.localPosition = new Vector3(0f, 0f, 3f);
		spawner.SpawnPoint = Child(spawner.gameObject, "SpawnPoint").transform;
		spawner.SpawnPoint.localPosition = new Vector3(0f, 0f, 5f);
		spawner.SpawnPoint.localEulerAngles = new Vector3(0f, 180f, 0f);
		spawner.Bones = new[] { set.Bone };
		spawner.Bonuses = set.Bonuses;
		spawner.Asteroids = set.Asteroids;
		spawner.Bombs = set.Bombs;
		spawner.Rockets = set.Rockets;
		spawner.Crystals = set.Crystals;
		spawner.Portals = set.Portals;
		LevelGridScript grid = Add<LevelGridScript>(space, "Grid");
		grid.LevelSpace = Child(grid.gameObject, "LevelSpace").transform;
		// LevelSpace is scaled 3 times and Pivot is the grid's own transform.
		grid.LevelSpace.localScale = Vector3.one * 3f;
		grid.Pivot = grid.transform;
		// Six tagged walls enclose roughly x from -4 to 4, y from -3 to 4 and z from -3 to 10;
		// each wall is 0.2 thick and its other two sides are long enough to cover that span.
		Border(space, new Vector3(-4f, 0f, 3f), new Vector3(0.2f, 8f, 14f));
		Border(space, new Vector3(4f, 0f, 3f), new Vector3(0.2f, 8f, 14f));
		Border(space, new Vector3(0f, -3f, 3f), new Vector3(8f, 0.2f, 14f));
		Border(space, new Vector3(0f, 4f, 3f), new Vector3(8f, 0.2f, 14f));
		Border(space, new Vector3(0f, 0.5f, -3f), new Vector3(8f, 8f, 0.2f));
		Border(space, new Vector3(0f, 0.5f, 10f), new Vector3(8f, 8f, 0.2f));

		GameObject ui = new GameObject("UI Root");
		ui.AddComponent<UIPanel>();
		MovePanelScript gamePanel = MenuScene.Panel(ui, "GamePanel");
		GameObject hud = MenuScene.Box(gamePanel);
		MovePanelScript pausePanel = MenuScene.Panel(ui, "PausePanel");
		MovePanelScript loadingPanel = MenuScene.Panel(ui, "LoadingPanel");
		MovePanelScript currencyPanel = MenuScene.Panel(ui, "CurrencyShopPanel");
		// The shop sits in its own box on the currency panel, and the back button sits in another;
		// that back button is later shared with the start shop and the fail popup.
		CurrencyShopHandler currencyShop = MenuScene.CurrencyShop(MenuScene.Box(currencyPanel));
		BackButtonScript currencyBack = Add<BackButtonScript>(MenuScene.Box(currencyPanel), "Back");
		currencyBack.gameObject.AddComponent<BoxCollider>();
		// Bank labels keep the currency shop's change events subscribed.
		Add<UILabel>(hud, "BankBones").gameObject.AddComponent<BankBonesLabelScript>();
		Add<UILabel>(hud, "BankCoins").gameObject.AddComponent<BankCoinsLabelScript>();

		GameObject gh = new GameObject("GameHandler");
		GameHandler h = gh.AddComponent<GameHandler>();
		h.IsAR = ar;
		h.BonusDuration = 10f;
		h.BonusTeleportTime = 5f;
		h.SpawnerHandler = spawner;
		h.GridHandler = grid;
		// The same grid component fills both GridHandler and LevelGridController.
		h.LevelGridController = grid;
		h.CameraJoint = cameraJoint;
		h.SimpleBonePrefab = set.Bone;
		h.Batteries = set.Batteries;
		h.Bonuses = set.Bonuses;
		// All five effect fields point to the one particle object from the set.
		h.Sparks = set.Effect;
		h.CreationParticles = set.Effect;
		h.DestroyParticles = set.Effect;
		h.CaughtBoneEffectPrefab = set.Effect;
		h.CameraSpherePrefab = set.Effect;
		h.BoughtBonusPrefab = set.BoughtBonus;
		h.GamePanel = gamePanel;
		h.PausePanel = pausePanel;
		h.LoadingPanel = loadingPanel;
		h.CurrencyShopPanel = currencyPanel;
		h.CloudHandler = Add<CloudPlaneScript>(space, "Clouds");
		// The clouds sit under the play space and start inactive.
		h.CloudHandler.gameObject.SetActive(false);

		// Controls: buttons, joysticks, camera slider; hidden with GameContainer while paused.
		h.GameContainer = Child(hud, "GameContainer");
		h.LeftButton = Control(h.GameContainer, "Left");
		h.RightButton = Control(h.GameContainer, "Right");
		h.ForwardButton = Control(h.GameContainer, "Forward");
		h.BackButton = Control(h.GameContainer, "Back");
		// The stop button sits one level deeper than the other controls, inside StopContainer, and
		// its sprite is set to "stop".
		h.StopButton = Control(Child(h.GameContainer, "StopContainer"), "Stop");
		h.StopButton.GetComponent<UISprite>().spriteName = "stop";
		h.StopButton.gameObject.AddComponent<StopButtonScript>();
		// The bool marks which side each joystick's MoveButtonScript handles: true for the left
		// joystick, false for the right.
		h.LeftJoystick = Joystick(h.GameContainer, "LeftJoystick", true);
		h.RightJoystick = Joystick(h.GameContainer, "RightJoystick", false);
		h.CameraSlider = Add<CameraSliderScript>(h.GameContainer, "CameraSlider");
		h.CameraSlider.gameObject.AddComponent<BoxCollider>();
		h.JoystickHints = new[] { Hint(hud, "LeftJoystickHint"), Hint(hud, "RightJoystickHint") };
		h.SliderHint = Hint(hud, "SliderHint");
		// The pause button is stored in ResetButton, and Interface below reads it from there as
		// its PauseButton.
		h.ResetButton = Button(hud, "PauseButton", h, "OnPauseButtonPressed");
		h.HintButton = Button(hud, "HintButton", h, "OnHintButtonPressed");
		h.TargetButton = Button(hud, "TargetButton", h, "SetTarget");
		// Must run after the five controls and ResetButton are set, because Interface reads those
		// fields from h.
		h.GameInterface = Interface(hud, h, set);

		// Pause menu.
		GameObject pause = MenuScene.Box(pausePanel);
		Button(pause, "Continue", h, "OnContinueGameButtonPressed");
		Button(pause, "Restart", h, "OnResetButtonPressed");
		Button(pause, "Replay", h, "OnReplayPressed");
		Button(pause, "Menu", h, "OnMenuButtonPressed");
		Button(pause, "Settings", h, "OnSettingsButtonPressed");

		// The settings panel is built first because FailPopup takes h.SettingsPanelHandler.
		h.SettingsPanelHandler = Settings(ui);
		h.StartShopHandler = StartShop(ui, set, currencyPanel, currencyShop, currencyBack);
		h.HintPopup = HintPopup(ui);
		h.MiniHintPopup = MiniHintPopup(ui);
		h.CountdownPanel = Countdown(ui);
		h.FailGamePopup = FailPopup(ui, gamePanel, currencyPanel, currencyBack, h.SettingsPanelHandler);
		// A single transition container is shared by the end popup and the gifts popup, and it is
		// hidden with the popups at the end.
		GameObject transition = Child(ui, "TransitionContainer");
		h.EndGamePopup = EndPopup(ui, gamePanel, transition);
		h.GiftsPopup = Gifts(ui, transition);
		h.RepProgressPopup = Add<RepairProgressPopup>(ui, "RepairProgressPopup");
		// Ok closes the popup through its own Close, while Repair goes to the handler's
		// OnRepairPressed.
		h.RepProgressPopup.OkButton = Button(h.RepProgressPopup.gameObject, "Ok", h.RepProgressPopup, "Close");
		h.RepProgressPopup.RepairButton = Button(h.RepProgressPopup.gameObject, "Repair", h, "OnRepairPressed");
		h.RatePopup = Add<RatePopupScript>(ui, "RatePopup");
		Button(h.RatePopup.gameObject, "Rate", h.RatePopup, "OnRatePressed");
		Button(h.RatePopup.gameObject, "Later", h.RatePopup, "OnLaterPressed");
		Button(h.RatePopup.gameObject, "Complaint", h.RatePopup, "OnComplaintPressed");
		h.CrackHandler = Add<CrackPanelScript>(ui, "Crack");

		// Set in code (the character) or only in the AR scene: held off while the rest is filled.
		h.Belka = Placeholder<BelkaController>();
		// ARScene.Add reads h.GamePanel's parent and h.TargetButton, so it must run after both are
		// set. Without AR, a placeholder fills TargetHandler until the filling below is done.
		if (ar) ARScene.Add(gh);
		else h.TargetHandler = Placeholder<TargetHandlerScript>();
		// Runs over the play space, the UI root and the handler object, after the AR parts have
		// been added under the UI root and while both placeholders still exist.
		Wiring.FillAll(space);
		Wiring.FillAll(ui);
		Wiring.FillAll(gh);
		// The placeholder objects are destroyed immediately and the fields reset to null, so after
		// Build the character and the non-AR target handler are empty.
		Object.DestroyImmediate(h.Belka.gameObject);
		h.Belka = null;
		if (!ar)
		{
			Object.DestroyImmediate(h.TargetHandler.gameObject);
			h.TargetHandler = null;
		}
		// The Transform of the transition container lets it join this component list; every popup
		// is hidden only after the filling steps above have run.
		foreach (Component popup in new Component[] { h.HintPopup, h.MiniHintPopup, h.FailGamePopup, h.EndGamePopup, h.GiftsPopup, h.RepProgressPopup, h.RatePopup, transition.transform })
			popup.gameObject.SetActive(false);
		h.StartShopHandler.InfoPopup.SetActive(false);
		h.BgPlane.SetActive(false);
		h.BonusTimeBarContainer.SetActive(false);
	}

	/// <summary>The persistent AudioManager (made by whichever scene loads first) with a clip for every SFXClips and MusicClips value.</summary>
	public static AudioManager AddAudioManager()
	{
		AudioManager am = new GameObject("AudioManager").AddComponent<AudioManager>();
		am._fadeInSpeed = 1f;
		am._fadeOutSpeed = 1f;
		// One SFX clip is made per SFXClips value, each named after the value cast from its index.
		am.SFX = new AudioClip[System.Enum.GetValues(typeof(SFXClips)).Length];
		for (int i = 0; i < am.SFX.Length; i++) am.SFX[i] = AudioClip.Create(((SFXClips)i).ToString(), 0.5f);
		// Music stops below NONE: if NONE were 3, clips would be made for values 0, 1 and 2 only.
		am.Music = new AudioClip[(int)MusicClips.NONE];
		for (int i = 0; i < am.Music.Length; i++) am.Music[i] = AudioClip.Create(((MusicClips)i).ToString(), 60f);
		return am;
	}

	/// <summary>
	/// The object is created inactive before the component is added, and it is named after the
	/// component type.
	/// </summary>
	static T Placeholder<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Reflection reaches both public and non-public instance fields. A field name that does not
	/// exist makes GetField return null, so the SetValue call throws.
	/// </summary>
	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	static void Border(GameObject space, Vector3 pos, Vector3 size)
	{
		GameObject b = Child(space, "Border");
		b.tag = "Border";
		b.transform.localPosition = pos;
		b.AddComponent<BoxCollider>().size = size;
	}

	/// <summary>A tappable button whose click calls target.method, as a scene's UIButton would.</summary>
	internal static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UISprite>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		return go;
	}

	/// <summary>A tween that waits to be played (tweens added in code start playing).</summary>
	static T Tween<T>(GameObject go, float duration = 0.5f) where T : UITweener
	{
		T t = go.AddComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	static ControllerScript Control(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UISprite>();
		go.AddComponent<BoxCollider>();
		return go.AddComponent<ControllerScript>();
	}

	static UIJoystick Joystick(GameObject parent, string name, bool left)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<MoveButtonScript>().Left = left;
		return go.AddComponent<UIJoystick>();
	}

	static HintContainerScript Hint(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		Tween<TweenAlpha>(go);
		return go.AddComponent<HintContainerScript>();
	}

	static FuelBarScript FuelBar(GameObject parent, string name)
	{
		// The bar is nested inside a child named name + "Container", for example
		// FuelBarContainer/FuelBar, with a Glow child under the bar.
		GameObject go = Child(Child(parent, name + "Container"), name);
		Tween<TweenColor>(go);
		Tween<TweenScale>(go);
		FuelBarScript f = go.AddComponent<FuelBarScript>();
		f.Glow = Child(go, "Glow");
		return f;
	}

	static GameInterfaceHandler Interface(GameObject hud, GameHandler h, GamePrefabs.Set set)
	{
		GameInterfaceHandler gi = Add<GameInterfaceHandler>(hud, "Interface");
		GameObject go = gi.gameObject;
		// Four score slots, each holding a label and an icon; index i of both arrays comes from
		// the child "Score" + i.
		gi.ScoreLabels = new UILabel[4];
		gi.ScoreIcons = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = Child(go, "Score" + i);
			gi.ScoreLabels[i] = Add<UILabel>(slot, "Label");
			gi.ScoreIcons[i] = Add<UISprite>(slot, "Icon");
		}
		gi.LivesContainer = Child(go, "Lives");
		gi.LivesLabel = Add<UILabel>(gi.LivesContainer, "Label");
		Tween<TweenColor>(gi.LivesLabel.gameObject);
		gi.LifeSprite = Add<UISprite>(gi.LivesContainer, "Life");
		Tween<TweenScale>(gi.LifeSprite.gameObject);
		gi.MinusLifeIcon = Child(go, "MinusLife");
		Tween<TweenScale>(gi.MinusLifeIcon);
		Tween<TweenPosition>(gi.MinusLifeIcon);
		gi.MinusLifePartIcon = Child(go, "MinusLifePart");
		Tween<TweenScale>(gi.MinusLifePartIcon);
		Tween<TweenPosition>(gi.MinusLifePartIcon);
		gi.MinusLifePartIcon.AddComponent<MinusLifePartIconScript>().Icon = Add<UISprite>(gi.MinusLifePartIcon, "Icon");
		// Both minus-life icons start hidden, with their scale and position tweens waiting.
		gi.MinusLifeIcon.SetActive(false);
		gi.MinusLifePartIcon.SetActive(false);
		gi.FuelBar = FuelBar(go, "FuelBar");
		gi.AdditionalFuelBar = FuelBar(go, "AdditionalFuelBar");
		gi.ComboTween = Tween<TweenScale>(Child(go, "Combo"));
		gi.ComboLabel = Add<UILabel>(gi.ComboTween.gameObject, "Label");
		gi.BoughtBonusPrefab = set.BoughtBonus;
		gi.PauseButton = h.ResetButton;
		gi.CameraResetButton = Button(go, "CameraReset", gi, "OnCameraReset");
		gi.TargetAimButton = Button(go, "TargetAim", gi, "OnTargetAim");
		gi.BatteryTargetIcon = Child(gi.TargetAimButton, "BatteryIcon");
		gi.ForwardButton = h.ForwardButton.gameObject;
		gi.ParlyzIcon = Add<UISprite>(go, "ParlyzIcon");
		gi.ParlyzMiniIcon = Add<UISprite>(go, "ParlyzMiniIcon");
		gi.ParlyzIcon.gameObject.SetActive(false);
		gi.ParlyzMiniIcon.gameObject.SetActive(false);
		// These private fields are set through reflection. The controller buttons are stored in
		// the order Left, Forward, Stop, Right, Back.
		SetField(gi, "_controllerButtons", new[] { h.LeftButton.transform, h.ForwardButton.transform, h.StopButton.transform, h.RightButton.transform, h.BackButton.transform });
		Transform spot = Child(Child(go, "Tutorial"), "Spotlight").transform;
		spot.gameObject.SetActive(false);
		SetField(gi, "_spotlight", spot);
		// The curve rises from 0 at time 0 to 1 at time 0.5 and falls back to 0 at time 1.
		SetField(gi, "_highlightCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
		return gi;
	}

	static SettingsPanelScript Settings(GameObject ui)
	{
		MovePanelScript panel = MenuScene.Panel(ui, "SettingsPanel");
		SettingsPanelScript s = panel.gameObject.AddComponent<SettingsPanelScript>();
		// Each language button is a sprite with a UIEventTrigger, and no handler is attached here.
		s.RusButton = Add<UISprite>(MenuScene.Box(panel), "Rus");
		s.RusButton.gameObject.AddComponent<UIEventTrigger>();
		s.EngButton = Add<UISprite>(MenuScene.Box(panel), "Eng");
		s.EngButton.gameObject.AddComponent<UIEventTrigger>();
		Button(MenuScene.Box(panel), "Close", s, "OnClose");
		return s;
	}

	static ChosenItemIconScript ChosenIcon(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UISprite>();
		return go.AddComponent<ChosenItemIconScript>();
	}

	static StartShopHandler StartShop(GameObject ui, GamePrefabs.Set set, MovePanelScript currencyPanel, CurrencyShopHandler currencyShop, BackButtonScript currencyBack)
	{
		MovePanelScript panel = MenuScene.Panel(ui, "StartShop");
		GameObject inside = MenuScene.Box(panel);
		StartShopHandler s = panel.gameObject.AddComponent<StartShopHandler>();
		s.CurrencyShopPanel = currencyPanel;
		s.CurrencyShopHandler = currencyShop;
		s.CurrencyBackButton = currencyBack;
		s.StartShopItemPrefab = set.StartShopItem;
		GameObject scroll = Child(inside, "Scroll");
		// The scroll area gets its own UIPanel and a scroll view, with the item grid under it.
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		s.ItemsGrid = Add<UIGrid>(scroll, "Grid");
		// Three slots each for passive and active items, named Passive0 to Passive2 and Active0 to
		// Active2.
		s.PassiveItemsIcons = new ChosenItemIconScript[3];
		s.ActiveItemsIcons = new ChosenItemIconScript[3];
		for (int i = 0; i < 3; i++)
		{
			s.PassiveItemsIcons[i] = ChosenIcon(inside, "Passive" + i);
			s.ActiveItemsIcons[i] = ChosenIcon(inside, "Active" + i);
		}
		s.StartButton = Button(inside, "Start", s, "OnStartGame");
		s.InfoPopup = Child(inside, "InfoPopup");
		Button(s.InfoPopup, "Close", s, "OnInfoClose");
		return s;
	}

	static MessagePopupScript HintPopup(GameObject ui)
	{
		MessagePopupScript p = Add<MessagePopupScript>(ui, "HintPopup");
		GameObject ok = Button(p.gameObject, "OkButton", p, "OnMessagePopupClosed");
		p.OkButtonTween = Tween<TweenScale>(ok);
		// When the OK button's scale tween finishes, it calls OnOkButtonOpened on the popup.
		p.OkButtonTween.onFinished.Add(new EventDelegate(p, "OnOkButtonOpened"));
		p.OkButtonLabel = Child(ok, "Label");
		p.AimsGrid = Add<UIGrid>(p.gameObject, "Aims");
		// Four aim slots under the Aims grid, each holding a count label and an icon.
		p.BonesCountLabels = new UILabel[4];
		p.BonesCountIcons = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = Child(p.AimsGrid.gameObject, "Aim" + i);
			p.BonesCountLabels[i] = Add<UILabel>(slot, "Count");
			p.BonesCountIcons[i] = Add<UISprite>(slot, "Icon");
		}
		return p;
	}

	static MiniMessagePopupScript MiniHintPopup(GameObject ui)
	{
		MiniMessagePopupScript p = Add<MiniMessagePopupScript>(ui, "MiniHintPopup");
		GameObject ok = Button(p.gameObject, "OkButton", p, "OnMessagePopupClosed");
		p.OkButtonTween = Tween<TweenScale>(ok);
		p.OkButtonTween.onFinished.Add(new EventDelegate(p, "OnOkButtonOpened"));
		p.OkButtonLabel = Child(ok, "Label");
		return p;
	}

	static CountdownPanelScript Countdown(GameObject ui)
	{
		MovePanelScript panel = MenuScene.Panel(ui, "CountdownPanel");
		CountdownPanelScript c = panel.gameObject.AddComponent<CountdownPanelScript>();
		c.Label = Add<UILabel>(MenuScene.Box(panel), "Number");
		// The number fades over 1 second, and each finished fade calls OnNumberFinished on the
		// panel.
		Tween<TweenAlpha>(c.Label.gameObject, 1f).onFinished.Add(new EventDelegate(c, "OnNumberFinished"));
		return c;
	}

	static FailGamePopupScript FailPopup(GameObject ui, MovePanelScript gamePanel, MovePanelScript currencyPanel, BackButtonScript currencyBack, SettingsPanelScript settings)
	{
		FailGamePopupScript f = Add<FailGamePopupScript>(ui, "FailPopup");
		GameObject go = f.gameObject;
		f.GamePanel = gamePanel;
		f.BuyCurrencyPanel = currencyPanel;
		f.CurrencyBackButton = currencyBack;
		f.SettingsPanelHandler = settings;
		f.ContinueContainer = Child(go, "ContinueContainer");
		// The continue containers stay visible here, while NoMoneyPopup and BuyEnergyPopup start
		// hidden.
		Button(f.ContinueContainer, "Continue", f, "OnContinuePressed");
		f.AdContinueContainer = Child(go, "AdContinueContainer");
		Button(f.AdContinueContainer, "AdContinue", f, "OnAdContinuePressed");
		f.RestoreContainer = Child(go, "RestoreContainer");
		Button(f.RestoreContainer, "Restore", f, "OnRestoreEnergyPressed");
		f.RetryButton = Button(go, "Retry", f, "OnReplayButtonPressed");
		Button(go, "Menu", f, "OnMenuButtonPressed");
		f.NoMoneyPopup = Child(go, "NoMoneyPopup");
		Button(f.NoMoneyPopup, "Close", f, "OnNoMoneyPopupClose");
		f.NoMoneyPopup.SetActive(false);
		Button(go, "BuyEnergy", f, "OnOpenEnergyPopup");
		f.BuyEnergyPopup = Child(go, "BuyEnergyPopup");
		Button(f.BuyEnergyPopup, "BuyOneEnergy", f, "OnBuyOneEnergy");
		Button(f.BuyEnergyPopup, "BuyAllEnergy", f, "OnBuyAllEnergy");
		Button(f.BuyEnergyPopup, "CancelBuyEnergy", f, "OnCancelBuyEnergy");
		f.BuyEnergyPopup.SetActive(false);
		GameObject timer = Child(Child(go, "EnergyTimerBox"), "EnergyTimer");
		timer.AddComponent<UILabel>();
		f.EnergyTimer = timer.AddComponent<EnergyTimerScript>();
		f.EnergyLabel = Add<EnergyLabelScript>(go, "Energy");
		// Five bar children, Bar0 to Bar4.
		f.EnergyLabel.Bars = new GameObject[5];
		for (int i = 0; i < 5; i++) f.EnergyLabel.Bars[i] = Child(f.EnergyLabel.gameObject, "Bar" + i);
		return f;
	}

	static EndGamePopupScript EndPopup(GameObject ui, MovePanelScript gamePanel, GameObject transition)
	{
		EndGamePopupScript e = Add<EndGamePopupScript>(ui, "EndGamePopup");
		GameObject go = e.gameObject;
		e.GamePanel = gamePanel;
		e.TransitionContainer = transition;
		e.NextLevelContainer = Child(go, "NextLevelContainer");
		Button(e.NextLevelContainer, "Next", e, "OnNextLevelButtonPressed");
		Button(go, "Replay", e, "OnReplayButtonPressed");
		Button(go, "Menu", e, "OnMenuButtonPressed");
		e.EndGameLamps = new UISprite[3];
		e.EndGameStars = new UISprite[3];
		e.Prizes = new UISprite[3];
		// Three lamps, stars and prizes; each star gets a waiting scale tween, and each prize gets
		// a Count label.
		for (int i = 0; i < 3; i++)
		{
			e.EndGameLamps[i] = Add<UISprite>(go, "Lamp" + i);
			e.EndGameStars[i] = Add<UISprite>(go, "Star" + i);
			Tween<TweenScale>(e.EndGameStars[i].gameObject);
			e.Prizes[i] = Add<UISprite>(go, "Prize" + i);
			Add<UILabel>(e.Prizes[i].gameObject, "Count");
		}
		GameObject bank = Child(go, "BankBones");
		Tween<TweenScale>(bank);
		e.BankBonesLabel = Add<UILabel>(bank, "Label");
		return e;
	}

	static GiftsPopupScript Gifts(GameObject ui, GameObject transition)
	{
		GiftsPopupScript g = Add<GiftsPopupScript>(ui, "GiftsPopup");
		g.TransitionContainer = transition;
		g.Grid = Add<UIGrid>(g.gameObject, "Grid");
		// Three gift icons in the grid, each with a Count label and waiting scale and position
		// tweens.
		g.Icons = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			g.Icons[i] = Add<UISprite>(g.Grid.gameObject, "Gift" + i);
			Add<UILabel>(g.Icons[i].gameObject, "Count");
			Tween<TweenScale>(g.Icons[i].gameObject);
			Tween<TweenPosition>(g.Icons[i].gameObject);
		}
		Button(g.gameObject, "Get", g, "OnGetPressed");
		return g;
	}
}
