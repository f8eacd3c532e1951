/*
 * Runs the main menu scene of a Unity game whose UI is built with NGUI. It moves the player
 * between the main menu, settings, currency shop, a character carousel, the level segment map and
 * a loading screen by making panels and containers appear or disappear. Energy, coins, unlocked
 * characters, level ratings and repair stages live on LogHandler.instance; the handlers here read
 * them, change them and save them right away. The usual path is a mode choice, then
 * OnGameTypeSelected builds a three-slot carousel that Update animates, then OnCharacterSelected,
 * OnLevelSegmentSelected and OnLevelSelected, which starts an async scene load whose progress
 * Update shows through OnLoading. The AdMob banner is shown or hidden on most screen changes, and
 * Flurry events are logged at key choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-level controller wired to buttons and panels in the inspector; public On* methods serve as
/// UI callbacks.
/// </summary>
public class MenuHandler : MonoBehaviour
{
	/// <summary>
	/// Static access point set in Awake; any later Awake of another MenuHandler replaces it.
	/// </summary>
	public static MenuHandler instance;

    public CurrencyShopHandler CurrencyShop;

	public GameObject Background, LevelsBackground;
	public GameObject MainMenuContainer, NewGameContainer, CharacterContainer;
	public UILabel BankBonesLabel;
	public UIProgressBar LoadingBar;
	public UILabel LoadingLabel;
	public TweenPosition LogoTween;

    public GameObject ARPlayButton, ARForbiddenPopup;
    /// <summary>
    /// Count of levels with a rating above zero, computed in Start to decide whether the AR button
    /// opens the game or a refusal popup.
    /// </summary>
    private int _unlockedLevelsCount;
    
    public GameObject LevelIconsPrefab;
	public UILabel CharacterName, CharacterPrice;
    public MovePanelScript AchievementsPanel, CurrencyShopPanel, MainMenuPanel, LoadingPanel, SettingsPanel, AboutPanel, LevelPanel, GlobalLevelsPanel;
    public PromoPopupScript PromoPopup;
    /// <summary>
    /// Scene load started by LoadGame; OnLoading reads its progress each frame while _isLoadingGame
    /// is set.
    /// </summary>
    private AsyncOperation _asynco;
	/// <summary>
	/// Pixel size of the main menu UIPanel, captured in Start.
	/// </summary>
	public float Width, Height;
    /// <summary>
    /// The two decorative characters on the main menu, created in Start and hidden while the
    /// carousel or level map is shown.
    /// </summary>
    public GameObject[] Dogs;
	/// <summary>
	/// Carousel characters indexed by character id; ids wrap around modulo CharDogs.Length, and
	/// three of them sit on the platforms at a time.
	/// </summary>
	public GameObject[] CharDogs;
	/// <summary>
	/// Buttons and label under the carousel; which one shows depends on UnlockedChars for the
	/// centered character and on CurrentEnergy.
	/// </summary>
	public GameObject SoonLabel, PlayButton, RestoreButton, BuyButton;
	/// <summary>
	/// Level map segments, indexed by segment id 0 to 3, matching the thresholds in RepairStage.
	/// </summary>
	public LevelsSegmentScript[] LevelsSegments;
	/// <summary>
	/// Buttons that open each segment; InitGlobalLevelsPopup enables them by the number of open
	/// levels.
	/// </summary>
	public LevelsSegmentButtonScript[] LevelsSegmentButtons;
    public GameObject[] LevelIconsContainers, AboutLabels;
	public Material LevelLineMaterial;
	private List<AchievementType> _unlockedAchievements;
	private Transform[] _levelIcons;
	private List<GameObject> _levelPaths;
    /// <summary>
    /// Segment opened last by OnLevelSegmentSelected, so OnLevelSegmentClose knows which one to
    /// close.
    /// </summary>
    private int LevelsSegmentId;
    public EnergyLabelScript EnergyLabel;
    public EnergyTimerScript EnergyTimer;
    public GameObject BuyEnergyPopup;
    public UILabel AllEnergyPrice, OneEnergyPrice;
    public GameObject BuyCharPopup, BuyCharNoMoneyPopup;
    public UILabel BuyCharLabel;
    public GameObject RepairPopup, NewSegmentPopup, EndGamePopup, LockedSegmentPopup;
    private readonly int[] _platformIndexes = new int[] { 0, 1, 2 };
	/// <summary>
	/// Local positions of the left, center and right carousel slots (slots 0, 1 and 2).
	/// </summary>
	private readonly Vector3[] _platformPositions = new Vector3[] { new Vector3(-430.0f, -260, -300), new Vector3(0.0f, -260, -300), new Vector3(430.0f, -260, -300) };
	/// <summary>
	/// Resource names under Prefabs/MenuFixies for the main menu characters; Start picks from
	/// indices 0, 1, 3 and 4 only.
	/// </summary>
	private readonly string[] _menuFixiesPaths = new string[] { "Nolik", "Simka", "Verta", "Shpulya", "Dedus", "Firer" };
	/// <summary>
	/// First six entries are display names by character id, the next six are the Russian names; the
	/// Russian name is found at CharDogs.Length + id, so this lookup holds only while CharDogs has
	/// six entries.
	/// </summary>
	private readonly string[] _charNames = new string[] { "Nolik", "Simka", "Verta", "Shpulya", "Dedus", "Firer", "Нолик", "Симка", "Верта", "Шпуля", "Дедус", "Файер" };

    /// <summary>
    /// Back button of the currency shop; each opening path hands it the close handler to run.
    /// </summary>
    public BackButtonScript CurrencyBackButton;

	/// <summary>
	/// Sets the singleton before anything else, starts ads and energy displays, and subscribes to
	/// energy changes (undone in OnLevelSelected).
	/// </summary>
	private void Awake()
	{
		instance = this;
        AdsHandler.instance.Init();
		EnergyTimer.Init();
		EnergyLabel.Init();
		LogHandler.instance.onCurrentEnergyUpdated += OnEnergyRestored;
	    // Segments need the database; if it is not ready yet, their setup waits for its init
	    // callback instead.
	    if (DatabaseHandler.Instance.IsInitialized)
	    {
		    OnDatabaseEnabled();
	    }
	    else
	    {
		    DatabaseHandler.Instance.initCallback += OnDatabaseEnabled;
	    }
	}

	/// <summary>
	/// Builds the menu scene: shop, push setup, decorative characters, settings, music, banner,
	/// energy timers and the AR button's click handler, then may jump straight back to the level
	/// map.
	/// </summary>
	private void Start()
	{
        CurrencyShop.Init();
		InitOneSignal();

		MainMenuPanel.Appear();

		// Replaces whatever the inspector held in Dogs with the two characters spawned below.
		Dogs = new GameObject[2];

		List<int> _indexes;
		int _index;
		GameObject _tempGO;

		// Candidate indices into _menuFixiesPaths; the first pick is removed so both characters
		// differ. Example: Random.Range(0, 4) returns 2, picks path index 3, and the second draw
		// then comes from {0, 1, 4}.
		_indexes = new List<int>();
		_indexes.Add(0);
		_indexes.Add(1);
		_indexes.Add(3);
		_indexes.Add(4);
		_index = Random.Range(0, _indexes.Count);
		_tempGO = Instantiate(Resources.Load<GameObject>("Prefabs/MenuFixies/" + _menuFixiesPaths[_indexes[_index]])) as GameObject;
		_tempGO.transform.position = new Vector3(0.77f, 0.83f, -8.46f);
		Dogs[0] = _tempGO;
		_indexes.RemoveAt(_index);
		_index = Random.Range(0, _indexes.Count);
		_tempGO = Instantiate(Resources.Load<GameObject>("Prefabs/MenuFixies/" + _menuFixiesPaths[_indexes[_index]])) as GameObject;
		_tempGO.transform.position = new Vector3(-0.77f, 0.83f, -8.46f);
		Dogs[1] = _tempGO;

		// Width and Height are read after MainMenuPanel.Appear has been called above.
		Width = MainMenuPanel.GetComponent<UIPanel>().width;
		Height = MainMenuPanel.GetComponent<UIPanel>().height;

		SettingsPanel.GetComponent<SettingsPanelScript>().Init();
        
        AudioManager.instance.PlayMusic(MusicClips.Menu, false);

		// A stored level id of zero or more and energy left means the player came back from a
		// game, so the menu reopens the level map instead of counting a new session.
		if (LogHandler.instance.CurrentLevelId >= 0 && LogHandler.instance.CurrentEnergy > 0)
		{
            ReturnToLevelMenu();
		}
		else
		{
            LogHandler.instance.SessionsCount += 1;

			// The banner is created only when ads are not turned off and the stored privacy flag
			// is 1; the banner size depends on screen width, with 1920 pixels or less counting as
			// a phone.
			if (!LogHandler.instance.AdsOffFlag)
			{
				AdMobAndroidAd _adSize;
				if (Screen.width <= 1920)
					_adSize = AdMobAndroidAd.phone320x50;
				else
					_adSize = AdMobAndroidAd.tablet728x90;
				if (PlayerPrefs.GetInt("IsPrivacyAgree") == 1)
					AdMobAndroid.createBanner(LogHandler.instance.AdBannerId_Android, _adSize, AdMobAdPlacement.TopCenter);
            }
            // Passing false to hideBanner shows the banner, whether or not it was created just
            // above.
            AdMobAndroid.hideBanner(false);
        }

        LogHandler.instance.LoadAdMobAd();

        LogHandler.instance.UpdateCurrentEnergyLabels();
        // A positive EnergyTime means a refill countdown is running, so the timers are resumed.
        if (LogHandler.instance.EnergyTime > 0.0d)
        {
            LogHandler.instance.ChangeEnergyTimersState(true);
        }

        PromoPopup.OnEnable();

        _unlockedLevelsCount = 0;

        // Counts levels with a rating above zero. Example: ratings {3, 2, 0, -1} give 2, which is
        // under 4, so the AR button opens the refusal popup.
        for (int i = 0; i < LogHandler.instance.LevelRatings.Count; ++i)
        {
            if (LogHandler.instance.LevelRatings[i] > 0)
            {
                ++_unlockedLevelsCount;
            }
        }
        if (_unlockedLevelsCount < 4)
        {
            EventDelegate.Add(ARPlayButton.GetComponent<UIEventTrigger>().onClick, OnARForbidden);
        }
        else
        {
            EventDelegate.Add(ARPlayButton.GetComponent<UIEventTrigger>().onClick, OnARSelected);
        }
    }

    private void InitOneSignal()
    {
        OneSignal.Init("YOUR_ONESIGNAL_APP_ID",
            "YOUR_GOOGLE_PROJECT_NUMBER",
            HandleNotification);
    }

    private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
    }

    private void OnARForbidden()
    {
        ARForbiddenPopup.SetActive(true);
    }

    public void OnARForbiddenClose()
    {
        ARForbiddenPopup.SetActive(false);
    }

    /// <summary>
    /// Runs Init on every level segment once the database is ready, either from Awake or from the
    /// database's init callback.
    /// </summary>
    private void OnDatabaseEnabled()
    {
	    for (int i = 0; i < LevelsSegments.Length; i++)
	    {
		    LevelsSegments[i].Init();
	    }
    }

    /// <summary>
    /// Rebuilds the screens the player went through before the game: hides the banner, restores the
    /// mode flag, shows the carousel and then the segment buttons, and after a repair also opens
    /// the matching segment and repair popup.
    /// </summary>
    private void ReturnToLevelMenu()
	{
        AdMobAndroid.hideBanner(true);

        // Restores _loadARFlag from the saved mode, because OnLevelSelected picks the scene from
        // this field and not from IsARGameMode.
        if (LogHandler.instance.IsARGameMode)
		{
            _loadARFlag = true;
		}
		else
		{
            _loadARFlag = false;
		}

		Dogs[0].SetActive(false);
		Dogs[1].SetActive(false);

        OnGameTypeSelected();
        OnCharacterSelected();

        // RepairFlag is consumed here so the repair popup shows once; the segment is the first one
        // whose RepairStage threshold is above the current level id. Example: stages {10, 20, 30}
        // and level 15 give segment 1.
        if (LogHandler.instance.RepairFlag)
        {
            LogHandler.instance.RepairFlag = false;
            if (LogHandler.instance.CurrentLevelId < LogHandler.instance.RepairStage[0])
            {
                OnLevelSegmentSelected(0);
                RepairPopup.GetComponent<RepairPopupScript>().Open(0);
            }
            else if (LogHandler.instance.CurrentLevelId < LogHandler.instance.RepairStage[1])
            {
                OnLevelSegmentSelected(1);
                RepairPopup.GetComponent<RepairPopupScript>().Open(1);
            }
            else if (LogHandler.instance.CurrentLevelId < LogHandler.instance.RepairStage[2])
            {
                OnLevelSegmentSelected(2);
                RepairPopup.GetComponent<RepairPopupScript>().Open(2);
            }
            else
            {
                OnLevelSegmentSelected(3);
                RepairPopup.GetComponent<RepairPopupScript>().Open(3);
            }
        }
	}

	/// <summary>
	/// Progress of a carousel slide from 0 to 1; one slide takes 0.5 seconds.
	/// </summary>
	private float _moveDelta;
	private bool _isCharsMoveLeft, _isCharsMoveRight, _isLoadingGame;
    private bool _loadARFlag;
    /// <summary>
    /// While a slide runs, moves two carousel characters by linear interpolation; once _moveDelta
    /// reaches 1, snaps all three slots and commits the new CurrentCharacterId. Otherwise it
    /// refreshes the loading display.
    /// </summary>
    private void Update()
	{
		if (_isCharsMoveLeft)
		{
			// Dividing by 0.5 makes _moveDelta reach 1 after half a second of frames.
			_moveDelta += Time.deltaTime / 0.5f;
			if (_moveDelta >= 1.0f)
			{
				// End of a left slide: the old center ends on the right, the previous id in the
				// center, and the id two back is placed on the left and shown. Example with six
				// characters and id 0: previous is 5, two back is 6 + (0 - 2) = 4, and the new id
				// is 5.
				CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = _platformPositions[2];
				CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].transform.localPosition = _platformPositions[1];
				CharDogs[LogHandler.instance.CurrentCharacterId - 2 < 0 ? CharDogs.Length + (LogHandler.instance.CurrentCharacterId - 2) : LogHandler.instance.CurrentCharacterId - 2].transform.localPosition = _platformPositions[0];
				CharDogs[LogHandler.instance.CurrentCharacterId - 2 < 0 ? CharDogs.Length + (LogHandler.instance.CurrentCharacterId - 2) : LogHandler.instance.CurrentCharacterId - 2].SetActive(true);
				LogHandler.instance.CurrentCharacterId = LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1;
				_moveDelta = 0.0f;
				_isCharsMoveLeft = false;
			}
			else
			{
				// During a left slide the center character moves to the right slot and the
				// previous one moves from the left slot to the center.
				CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = Vector3.Lerp(_platformPositions[1], _platformPositions[2], _moveDelta);
				CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].transform.localPosition = Vector3.Lerp(_platformPositions[0], _platformPositions[1], _moveDelta);
			}
		}
		else if (_isCharsMoveRight)
		{
			_moveDelta += Time.deltaTime / 0.5f;
			if (_moveDelta >= 1.0f)
			{
				// End of a right slide, mirrored with modulo wrapping. Example with six characters
				// and id 5: id 0 ends in the center, id 1 is shown on the right, and the new id is
				// 0.
				CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = _platformPositions[0];
				CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].transform.localPosition = _platformPositions[1];
				CharDogs[(LogHandler.instance.CurrentCharacterId + 2) % CharDogs.Length].transform.localPosition = _platformPositions[2];
				CharDogs[(LogHandler.instance.CurrentCharacterId + 2) % CharDogs.Length].SetActive(true);
				LogHandler.instance.CurrentCharacterId = (LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length;
				_moveDelta = 0.0f;
				_isCharsMoveRight = false;
			}
			else
			{
				// During a right slide the center character moves to the left slot and the next
				// one moves from the right slot to the center.
				CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = Vector3.Lerp(_platformPositions[1], _platformPositions[0], _moveDelta);
				CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].transform.localPosition = Vector3.Lerp(_platformPositions[2], _platformPositions[1], _moveDelta);
			}
		}
		else if (_isLoadingGame)
		{
			OnLoading();
		}
	}

	public void OnStartButtonPressed()
	{
		LogoTween.PlayForward();
	}

	public void OnMenuOpen()
	{
		MainMenuContainer.SetActive(true);
	}

	/// <summary>
	/// In demo builds the shop does not open; otherwise the banner is hidden and the shop replaces
	/// the main menu.
	/// </summary>
	public void OnShopOpen()
	{
		if (!LogHandler.instance.IsDemoBuild)
		{
            AdMobAndroid.hideBanner(true);

            MainMenuPanel.Disappear();
            CurrencyShopPanel.Appear();
            CurrencyBackButton.Activate(OnShopClose);
        }
	}

	public void OnShopClose()
	{
        AdMobAndroid.hideBanner(false);

        CurrencyShopPanel.Disappear();
		MainMenuPanel.Appear();
	}

	public void OnSettingsOpen()
	{
        AdMobAndroid.hideBanner(true);

        MainMenuPanel.Disappear();
		SettingsPanel.Appear();

        // Logs the current TotalBones along with the settings click.
        Dictionary<string, string> _events = new Dictionary<string, string>();
        _events.Add("bones", LogHandler.instance.TotalBones.ToString());
        FlurryHandler.instance.LogEvent("Button click [settings]", _events);
    }

	public void OnSettingsClose()
	{
        AdMobAndroid.hideBanner(false);

        SettingsPanel.Disappear();
		MainMenuPanel.Appear();
	}

	public void OnBankBonesChanged()
	{
		BankBonesLabel.text = LogHandler.instance.BankBones.ToString();
	}

	public void OnNewGameMenuClose()
	{
		NewGameContainer.SetActive(false);
		MainMenuContainer.SetActive(true);
	}

	public void OnCharacterMenuClose()
	{
        AdMobAndroid.hideBanner(false);

        Dogs[0].SetActive(true);
		Dogs[1].SetActive(true);
		CharacterContainer.SetActive(false);
		NewGameContainer.SetActive(true);
    }

	/// <summary>
	/// Spends EnergyPiecePrice coins for one energy point, saves coins, energy and a refill time
	/// set to CurrentTime, then goes straight on to the segment buttons; without enough coins it
	/// opens the shop, except in demo builds.
	/// </summary>
	public void OnRestoreEnergyPressed()
	{
		if (LogHandler.instance.BankCoins >= LogHandler.instance.EnergyPiecePrice)
		{
			LogHandler.instance.BankCoins -= LogHandler.instance.EnergyPiecePrice;
			LogHandler.instance.SaveBankCoins();
			CurrencyShopHandler.OnBankCoinsChanged.Invoke();

			LogHandler.instance.CurrentEnergy += 1;
			LogHandler.instance.SaveCurrentEnergy();

			LogHandler.instance.EnergyTime = LogHandler.instance.CurrentTime;
			LogHandler.instance.SaveEnergyTime();

            LogHandler.instance.UpdateCurrentEnergyLabels();

            OnCharacterSelected();
		}
        else if (!LogHandler.instance.IsDemoBuild)
        {
            OnShopOpen();
        }
	}

	public void OnGameStart()
	{
		MainMenuContainer.SetActive(false);
		NewGameContainer.SetActive(true);
	}

	/// <summary>
	/// Starts a left slide of the carousel. If a left slide is still running, it is finished at
	/// once first so every tap moves exactly one step. CurrentCharacterId changes only when Update
	/// ends the slide, so the labels and buttons here are computed for the previous id, which is
	/// about to reach the center.
	/// </summary>
	public void OnLeftSelected()
	{
		if (_isCharsMoveLeft)
		{
			CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = _platformPositions[2];
			CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].transform.localPosition = _platformPositions[1];
			CharDogs[LogHandler.instance.CurrentCharacterId - 2 < 0 ? CharDogs.Length + (LogHandler.instance.CurrentCharacterId - 2) : LogHandler.instance.CurrentCharacterId - 2].transform.localPosition = _platformPositions[0];
			CharDogs[LogHandler.instance.CurrentCharacterId - 2 < 0 ? CharDogs.Length + (LogHandler.instance.CurrentCharacterId - 2) : LogHandler.instance.CurrentCharacterId - 2].SetActive(true);
			LogHandler.instance.CurrentCharacterId = LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1;
			_moveDelta = 0.0f;
		}
		_isCharsMoveLeft = true;
		// The character on the right slot leaves the view in a left slide, so it is hidden now.
		CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].SetActive(false);
		if (LogHandler.instance.LanguageInternationalFlag)
		{
			CharacterName.text = _charNames[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1];
		}
		else
		{
			CharacterName.text = _charNames[CharDogs.Length + (LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1)];
		}
		// UnlockedChars for the incoming character: above zero means owned (Play if energy
		// remains, else Restore), below zero shows the soon label, and zero shows the price and
		// Buy button.
		if (LogHandler.instance.UnlockedChars[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1] > 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(false);
			BuyButton.SetActive(false);
			if (LogHandler.instance.CurrentEnergy > 0)
			{
				PlayButton.SetActive(true);
				RestoreButton.SetActive(false);
			}
			else
			{
				PlayButton.SetActive(false);
				RestoreButton.SetActive(true);
			}
		}
		else if (LogHandler.instance.UnlockedChars[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1] < 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(true);
			BuyButton.SetActive(false);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
		else
		{
			CharacterPrice.transform.parent.gameObject.SetActive(true);
			CharacterPrice.text = LogHandler.instance.CharPrice.ToString();
			SoonLabel.SetActive(false);
			BuyButton.SetActive(true);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
	}

	/// <summary>
	/// Mirror of OnLeftSelected: finishes a running right slide, hides the left character, and sets
	/// labels and buttons for id + 1 wrapped by CharDogs.Length, which becomes the center once
	/// Update completes the slide.
	/// </summary>
	public void OnRightSelected()
	{
		if (_isCharsMoveRight)
		{
			CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = _platformPositions[0];
			CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].transform.localPosition = _platformPositions[1];
			CharDogs[(LogHandler.instance.CurrentCharacterId + 2) % CharDogs.Length].transform.localPosition = _platformPositions[2];
			CharDogs[(LogHandler.instance.CurrentCharacterId + 2) % CharDogs.Length].SetActive(true);
			LogHandler.instance.CurrentCharacterId = (LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length;
			_moveDelta = 0.0f;
		}
		_isCharsMoveRight = true;
		CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].SetActive(false);
		if (LogHandler.instance.LanguageInternationalFlag)
		{
			CharacterName.text = _charNames[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length];
		}
		else
		{
			CharacterName.text = _charNames[CharDogs.Length + (LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length];
		}
		if (LogHandler.instance.UnlockedChars[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length] > 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(false);
			BuyButton.SetActive(false);
			if (LogHandler.instance.CurrentEnergy > 0)
			{
				PlayButton.SetActive(true);
				RestoreButton.SetActive(false);
			}
			else
			{
				PlayButton.SetActive(false);
				RestoreButton.SetActive(true);
			}
		}
		else if (LogHandler.instance.UnlockedChars[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length] < 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(true);
			BuyButton.SetActive(false);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
		else
		{
			CharacterPrice.transform.parent.gameObject.SetActive(true);
			CharacterPrice.text = LogHandler.instance.CharPrice.ToString();
			SoonLabel.SetActive(false);
			BuyButton.SetActive(true);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the banner, refreshes which segment buttons are enabled, swaps the main menu for the
	/// level map, and logs the chosen character under its international name.
	/// </summary>
	public void OnCharacterSelected()
	{
        AdMobAndroid.hideBanner(true);

        InitGlobalLevelsPopup();

        MainMenuPanel.Disappear();
        GlobalLevelsPanel.Appear();

        Background.SetActive(false);

        Dictionary<string, string> _events = new Dictionary<string, string>();
        _events.Add("fixie", _charNames[LogHandler.instance.CurrentCharacterId]);
        _events.Add("action", "play");
        FlurryHandler.instance.LogEvent("FixiesChoose", _events);
	}

	/// <summary>
	/// Counts levels with a rating of zero or more as open; segment 0 is always enabled and segment
	/// n + 1 only when the count is above RepairStage[n]. Example: RepairStage[0] = 10 with 11 open
	/// levels enables segment 1, while 10 open levels leave it disabled.
	/// </summary>
	private void InitGlobalLevelsPopup()
	{
		int open = 0;
		for (int i = 0; i < LogHandler.instance.LevelRatings.Count; i++)
		{
			if (LogHandler.instance.LevelRatings[i] >= 0)
				open++;
		}
		LevelsSegmentButtons[0].Activate();
		if (open > LogHandler.instance.RepairStage[0])
			LevelsSegmentButtons[1].Activate();
		else
			LevelsSegmentButtons[1].Deactivate();
		if (open > LogHandler.instance.RepairStage[1])
			LevelsSegmentButtons[2].Activate();
		else
			LevelsSegmentButtons[2].Deactivate();
		if (open > LogHandler.instance.RepairStage[2])
			LevelsSegmentButtons[3].Activate();
		else
			LevelsSegmentButtons[3].Deactivate();
	}

	public void OnGlobalLevelsClose()
	{
		MainMenuPanel.Appear();
		GlobalLevelsPanel.Disappear();

		Background.SetActive(true);
	}

	/// <summary>
	/// Goes to the level map only when energy is above zero; otherwise the press does nothing.
	/// </summary>
	public void OnCharacterPressed()
	{
		if (LogHandler.instance.CurrentEnergy > 0)
		    OnCharacterSelected();
	}

    /// <summary>
    /// Chooses AR mode, logs the mode choice with the standard slot set to -1 and the bone totals,
    /// then shows the carousel.
    /// </summary>
    public void OnARSelected()
    {
        _loadARFlag = true;
        LogHandler.instance.IsARGameMode = true;
        Dictionary<string, string> _parameters = new Dictionary<string, string>();
        _parameters.Add("Standard", "-1");
        _parameters.Add("Reality", LogHandler.instance.TotalBones.ToString());
        _parameters.Add("collected_bones", LogHandler.instance.CollectedBones.ToString());
        _parameters.Add("spent_bones", LogHandler.instance.SpentBones.ToString());
        FlurryHandler.instance.LogEvent("Choose mode", _parameters);
        OnGameTypeSelected();
    }

	/// <summary>
	/// Chooses standard mode; same logging as OnARSelected with the roles of the Standard and
	/// Reality parameters swapped.
	/// </summary>
	public void OnNoARSelected()
	{
        _loadARFlag = false;
		LogHandler.instance.IsARGameMode = false;
        Dictionary<string, string> _parameters = new Dictionary<string, string>();
        _parameters.Add("Standard", LogHandler.instance.TotalBones.ToString());
        _parameters.Add("Reality", "-1");
        _parameters.Add("collected_bones", LogHandler.instance.CollectedBones.ToString());
        _parameters.Add("spent_bones", LogHandler.instance.SpentBones.ToString());
        FlurryHandler.instance.LogEvent("Choose mode", _parameters);
        OnGameTypeSelected();
	}

	/// <summary>
	/// Hides the menu characters, shows the carousel with the current id in the center and its two
	/// neighbours on the side slots, starts each one's animation at a random point, and sets the
	/// name label and buttons for the centered character.
	/// </summary>
	private void OnGameTypeSelected()
	{
        AdMobAndroid.hideBanner(true);

        Dogs[0].SetActive(false);
		Dogs[1].SetActive(false);
		NewGameContainer.SetActive(false);
		CharacterContainer.SetActive(true);
		CharDogs[LogHandler.instance.CurrentCharacterId].transform.localPosition = _platformPositions[1];
		CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].transform.localPosition = _platformPositions[0];
		CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].transform.localPosition = _platformPositions[2];
		CharDogs[LogHandler.instance.CurrentCharacterId].SetActive(true);
		CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].SetActive(true);
		CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].SetActive(true);
		// The random start time in the range 0 to 2 keeps the three idle animations from playing
		// in step.
		CharDogs[LogHandler.instance.CurrentCharacterId].GetComponent<Animator>().Play("Start 0", 0, Random.Range(0.0f, 2.0f));
		CharDogs[LogHandler.instance.CurrentCharacterId - 1 < 0 ? CharDogs.Length - 1 : LogHandler.instance.CurrentCharacterId - 1].GetComponent<Animator>().Play("Start 0", 0, Random.Range(0.0f, 2.0f));
		CharDogs[(LogHandler.instance.CurrentCharacterId + 1) % CharDogs.Length].GetComponent<Animator>().Play("Start 0", 0, Random.Range(0.0f, 2.0f));
		if (LogHandler.instance.LanguageInternationalFlag)
		{
			CharacterName.text = _charNames[LogHandler.instance.CurrentCharacterId];
		}
		else
		{
			CharacterName.text = _charNames[CharDogs.Length + LogHandler.instance.CurrentCharacterId];
		}
		if (LogHandler.instance.UnlockedChars[LogHandler.instance.CurrentCharacterId] > 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(false);
			BuyButton.SetActive(false); 
			if (LogHandler.instance.CurrentEnergy > 0)
			{
				PlayButton.SetActive(true);
				RestoreButton.SetActive(false);
			}
			else
			{
				PlayButton.SetActive(false);
				RestoreButton.SetActive(true);
			}
		}
		else if (LogHandler.instance.UnlockedChars[LogHandler.instance.CurrentCharacterId] < 0)
		{
			CharacterPrice.transform.parent.gameObject.SetActive(false);
			SoonLabel.SetActive(true);
			BuyButton.SetActive(false);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
		else
		{
			CharacterPrice.transform.parent.gameObject.SetActive(true);
			CharacterPrice.text = LogHandler.instance.CharPrice.ToString();
			SoonLabel.SetActive(false);
			BuyButton.SetActive(true);
			PlayButton.SetActive(false);
			RestoreButton.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the banner, deactivates every segment, opens the chosen one and remembers its id for
	/// OnLevelSegmentClose.
	/// </summary>
	public void OnLevelSegmentSelected(int id)
    {
        AdMobAndroid.hideBanner(false);

        LevelsSegmentId = id;
		for (int i = 0; i < LevelsSegments.Length; i++)
			LevelsSegments[i].gameObject.SetActive(false);
		LevelsSegments[id].Open();
        LevelPanel.Appear();
        GlobalLevelsPanel.Disappear();
    }

	public void OnLevelSegmentClose()
	{
        AdMobAndroid.hideBanner(true);

		LevelsSegments[LevelsSegmentId].Close();
		LevelPanel.Disappear();
		GlobalLevelsPanel.Appear();
    }

	/// <summary>
	/// Stores the chosen level, switches to the loading panel and starts loading the game scene.
	/// </summary>
	public void OnLevelSelected(int id)
	{
        AdMobAndroid.hideBanner(true);

        LogHandler.instance.CurrentLevelId = id;
        LevelsBackground.SetActive(false);

        LevelPanel.Disappear();
        LoadingPanel.Appear();
        // Set before the coroutine starts; StartCoroutine runs LoadGame up to its first yield
        // within this call, so _asynco is already assigned when Update next calls OnLoading.
        _isLoadingGame = true;

        PromoPopup.OnDisable();
        EnergyLabel.Deinit();
        EnergyTimer.Deinit();
		// Undoes the energy subscription made in Awake, together with the energy widgets' Deinit,
		// before the scene is replaced.
		LogHandler.instance.onCurrentEnergyUpdated -= OnEnergyRestored;

        LogHandler.instance.ClearEvents();

        Dictionary<string, string> _parameters = new Dictionary<string, string>();
        _parameters.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
        _parameters.Add("mode", LogHandler.instance.IsARGameMode == false ? "standard" : "ar");
        FlurryHandler.instance.LogEvent("Start", _parameters);
        // The scene comes from _loadARFlag, set by the mode choice or by ReturnToLevelMenu; the
        // matching mode counter is increased and saved first.
        if (_loadARFlag)
		{
			++LogHandler.instance.ARModeCount;
			LogHandler.instance.SaveStatistics();
			StartCoroutine(LoadGame("ARGameScene"));
		}
        else
		{
			++LogHandler.instance.StandardModeCount;
			LogHandler.instance.SaveStatistics();
			StartCoroutine(LoadGame("NoARGameSceneBone"));
		}
    }

    /// <summary>
    /// Energy change handler from LogHandler: when energy has come back and Play is hidden, swaps
    /// the Restore button for Play.
    /// </summary>
    private void OnEnergyRestored()
    {
        if (!PlayButton.activeSelf && LogHandler.instance.CurrentEnergy > 0)
        {
            PlayButton.SetActive(true);
            RestoreButton.SetActive(false);
        }
    }

    /// <summary>
    /// Opens only below the cap of 5 energy. Example: piece price 10 and 2 energy give a full
    /// refill price of 10 × 3 = 30.
    /// </summary>
    public void OnOpenEnergyPopup()
    {
        if (LogHandler.instance.CurrentEnergy < 5)
        {
            AdMobAndroid.hideBanner(true);

            BuyEnergyPopup.SetActive(true);
            AllEnergyPrice.text = (LogHandler.instance.EnergyPiecePrice * (5 - LogHandler.instance.CurrentEnergy)).ToString();
            OneEnergyPrice.text = LogHandler.instance.EnergyPiecePrice.ToString();
        }
    }

    /// <summary>
    /// Refills to 5 for the same price the popup showed; on success it clears EnergyTime to 0 and
    /// stops the timers, since nothing is left to refill.
    /// </summary>
    public void OnBuyAllEnergy()
    {
        int _price = LogHandler.instance.EnergyPiecePrice * (5 - LogHandler.instance.CurrentEnergy);
        if (LogHandler.instance.BankCoins >= _price)
        {
            LogHandler.instance.BankCoins -= _price;
            LogHandler.instance.SaveBankCoins();
            CurrencyShopHandler.OnBankCoinsChanged.Invoke();

            LogHandler.instance.CurrentEnergy = 5;
            LogHandler.instance.SaveCurrentEnergy();

            LogHandler.instance.EnergyTime = 0.0d;
            LogHandler.instance.SaveEnergyTime();
            LogHandler.instance.ChangeEnergyTimersState(false);


            LogHandler.instance.UpdateCurrentEnergyLabels();

            BuyEnergyPopup.SetActive(false);
        }
        else if (!LogHandler.instance.IsDemoBuild)
        {
            OpenCurrencyPanel();
        }
    }

    /// <summary>
    /// Buys one point. A running refill countdown restarts from CurrentTime, and reaching 5 clamps
    /// energy and stops the timers.
    /// </summary>
    public void OnBuyOneEnergy()
    {
        if (LogHandler.instance.BankCoins >= LogHandler.instance.EnergyPiecePrice)
        {
            LogHandler.instance.BankCoins -= LogHandler.instance.EnergyPiecePrice;
            LogHandler.instance.SaveBankCoins();
            CurrencyShopHandler.OnBankCoinsChanged.Invoke();

            if (LogHandler.instance.EnergyTime > 0.0d)
            {
                LogHandler.instance.EnergyTime = LogHandler.instance.CurrentTime;
                LogHandler.instance.SaveEnergyTime();
            }

            LogHandler.instance.CurrentEnergy += 1;
            if (LogHandler.instance.CurrentEnergy >= 5)
            {
                LogHandler.instance.CurrentEnergy = 5;
                LogHandler.instance.ChangeEnergyTimersState(false);
            }
            LogHandler.instance.SaveCurrentEnergy();

            LogHandler.instance.UpdateCurrentEnergyLabels();

            BuyEnergyPopup.SetActive(false);
        }
        else if (!LogHandler.instance.IsDemoBuild)
        {
            OpenCurrencyPanel();
        }
    }

    public void OnCancelBuyEnergy()
    {
        BuyEnergyPopup.SetActive(false);
    }

    /// <summary>
    /// Opens the confirm popup with the localized name only when the balance covers CharPrice, else
    /// the no-money popup; the buy attempt is logged in either case.
    /// </summary>
    public void OnBuyCharPressed()
    {
        if (LogHandler.instance.BankCoins >= LogHandler.instance.CharPrice)
        {
            if (LogHandler.instance.LanguageInternationalFlag)
            {
                BuyCharLabel.text = "Buy " + _charNames[LogHandler.instance.CurrentCharacterId] + " ?";
            }
            else
            {
                BuyCharLabel.text = "Купить " + _charNames[CharDogs.Length + LogHandler.instance.CurrentCharacterId] + " ?";
            }
            BuyCharPopup.gameObject.SetActive(true);
        }
        else
        {
            BuyCharNoMoneyPopup.SetActive(true);
        }

        Dictionary<string, string> _events = new Dictionary<string, string>();
        _events.Add("fixie", _charNames[LogHandler.instance.CurrentCharacterId]);
        _events.Add("action", "buy");
        FlurryHandler.instance.LogEvent("FixiesChoose", _events);
    }

    /// <summary>
    /// Relies on the balance check in OnBuyCharPressed; sets the current character's UnlockedChars
    /// entry to 1, which the carousel reads as owned, then shows Play or Restore by energy.
    /// </summary>
    public void OnBuyCharAccepted()
    {
        LogHandler.instance.BankCoins -= LogHandler.instance.CharPrice;
        LogHandler.instance.SaveBankCoins();
        LogHandler.instance.UnlockedChars[LogHandler.instance.CurrentCharacterId] = 1;
        LogHandler.instance.SaveUnlockedChars();
        CurrencyShopHandler.OnBankCoinsChanged.Invoke();

        CharacterPrice.transform.parent.gameObject.SetActive(false);
        BuyButton.SetActive(false);
        if (LogHandler.instance.CurrentEnergy > 0)
        {
            PlayButton.SetActive(true);
            RestoreButton.SetActive(false);
        }
        else
        {
            PlayButton.SetActive(false);
            RestoreButton.SetActive(true);
        }

        BuyCharPopup.SetActive(false);
    }

    public void OnBuyCharCanceled()
    {
        BuyCharPopup.gameObject.SetActive(false);
    }

    public void OnBuyCharNoMoneyClose()
    {
        BuyCharNoMoneyPopup.SetActive(false);
    }

    public void OnBuyCharBuyMoney()
    {
        BuyCharNoMoneyPopup.SetActive(false);
        OpenCurrencyPanel();
    }

    /// <summary>
    /// Opens the shop from the energy and character popups; unlike OnShopOpen it leaves the banner
    /// as it is and skips the demo build check in the callers only.
    /// </summary>
    private void OpenCurrencyPanel()
    {
        CurrencyBackButton.Activate(CloseCurrencyPanel);
        CurrencyShopPanel.Appear();
        MainMenuPanel.Disappear();
    }

    private void CloseCurrencyPanel()
    {
        CurrencyShopPanel.Disappear();
        MainMenuPanel.Appear();
    }

    public void OpenRepairPopup(int id)
    {
        RepairPopup.GetComponent<RepairPopupScript>().Open(id);
    }

    /// <summary>
    /// Returns to the segment buttons after a repair. For segments 0 to 2 it sets the rating of the
    /// level at RepairStage[id] to 0 so InitGlobalLevelsPopup counts it as open. Example:
    /// RepairStage[0] = 10 and ten open levels give 11 after the change, which enables segment 1.
    /// Segment 3 only records its state and shows the end popup.
    /// </summary>
    public void OnRepaired(int id)
    {
        LevelPanel.Disappear();
        GlobalLevelsPanel.Appear();
        if (id == 0)
        {
            LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[0]] = 0;
            LogHandler.instance.SaveLevelRatings();

            LogHandler.instance.RepairStagesStates[0] = 1;
            LogHandler.instance.SaveRepairStagesStates();

            NewSegmentPopup.SetActive(true);
        }
        else if (id == 1)
        {
            LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[1]] = 0;
            LogHandler.instance.SaveLevelRatings();

            LogHandler.instance.RepairStagesStates[1] = 1;
            LogHandler.instance.SaveRepairStagesStates();

            NewSegmentPopup.SetActive(true);
        }
        else if (id == 2)
        {
            LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[2]] = 0;
            LogHandler.instance.SaveLevelRatings();

            LogHandler.instance.RepairStagesStates[2] = 1;
            LogHandler.instance.SaveRepairStagesStates();

            NewSegmentPopup.SetActive(true);
        }
        else if (id == 3)
        {
            LogHandler.instance.RepairStagesStates[3] = 1;
            LogHandler.instance.SaveRepairStagesStates();

            EndGamePopup.SetActive(true);
        }

        // Re-evaluates the segment buttons after the rating change above.
        InitGlobalLevelsPopup();
    }

    public void OnLockedSegmentClicked()
    {
        LockedSegmentPopup.SetActive(true);
    }

    /// <summary>
    /// Mirrors the load progress, from 0 to 1, on the bar and as a whole percent. Example: progress
    /// 0.456 gives 45, since the cast drops the fraction.
    /// </summary>
    public void OnLoading()
	{
		LoadingBar.value = _asynco.progress;
		int _percent = (int)(_asynco.progress * 100.0f);
		LoadingLabel.text = _percent.ToString() + " %";
	}

	/// <summary>
	/// Keeps the async operation in _asynco so OnLoading can poll it while the coroutine waits for
	/// the load to finish.
	/// </summary>
	private IEnumerator LoadGame(string sceneName)
	{
		_asynco = Application.LoadLevelAsync(sceneName);
		yield return _asynco;
	}
}
