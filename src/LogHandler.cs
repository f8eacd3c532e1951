using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds the player's progress and settings (kept in PlayerPrefs), the session state that crosses
/// scene loads, the energy restore over time and the ad timers. Created on first use and kept for
/// the whole run, so it is ready before any scene script needs it.
/// </summary>
public class LogHandler : MonoBehaviour {

	public static LogHandler instance
	{
		get
		{
			// Labels unsubscribe in OnDestroy while the game quits; no new object is made for them in that
			// last frame.
			if(_instance == null && Time.frameCount != _quitFrame)
			{
				_instance = FindObjectOfType(typeof(LogHandler)) as LogHandler;

				if(_instance == null)
				{
					GameObject go = new GameObject("LogHandler");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent(typeof(LogHandler)) as LogHandler;
				}
			}
			return _instance;
		}
	}

	private const int LEVELS_COUNT = 24;
	private const int CHARS_COUNT = 6;
	private const int BONUSES_COUNT = 15;
	private const int MAX_ENERGY = 5;
	// One energy unit comes back every 10 minutes.
	private const double ENERGY_RESTORE_SECONDS = 600.0;
	private const string AD_INTERSTITIAL_ID_ANDROID = "YOUR_ADMOB_INTERSTITIAL_ID";

	// Configuration. RepairStage[i] is the first level id of segment i + 1.
	public readonly int[] RepairStage = new int[] { 6, 12, 18, 24 };
	public readonly int[] RepairCount = new int[] { 10, 15, 20, 25 };
	public readonly int CharPrice = 100;
	public readonly int EnergyPiecePrice = 10;
	public readonly bool IsDemoBuild = false;
	public readonly string RateURL_Android = "market://details?id=YOUR_PACKAGE_NAME";
	public readonly string AdBannerId_Android = "YOUR_ADMOB_BANNER_ID";

	// Saved state.
	public int BankCoins;
	public int BankBones;
	public int CurrentEnergy;
	// CurrentTime when the running restore interval started; below 0 when no restore runs.
	public double EnergyTime;
	// -1 locked, 0 open, 1..3 stars.
	public List<int> LevelRatings;
	public int[] LevelBestScores;
	// 0 not repaired, 1 repaired.
	public int[] RepairStagesStates;
	public int[] CurrentRepairCount;
	// >0 owned, 0 for sale, <0 coming soon.
	public int[] UnlockedChars;
	// Count per bonus, indexed by ShopItemType - 100.
	public int[] CurrentBonuses;
	public Dictionary<ShopItemType, int> CurrentBonusUpgrades;
	public Dictionary<AchievementType, bool> CurrentAchievements;
	public int CurrentRank;
	public int CollectedBones;
	public int TotalBones;
	public int SpentBones;
	public int TotalBonuses;
	public int TotalBoughtBonuses;
	public int ARModeCount;
	public int StandardModeCount;
	public bool AdsOffFlag;
	public bool IsRated;
	// true English, false Russian.
	public bool LanguageInternationalFlag;
	public bool SoundIsOn;
	public bool MusicIsOn;
	public bool SpaceARIsOn;
	// 1 normal, -1 inversed.
	public int InversedCameraIsOn;

	// Session state.
	public int CurrentLevelId = -1;
	public int CurrentCharacterId;
	public bool IsARGameMode;
	// -1 none, 0 predefined target, 1 user target.
	public int CurrentARMode = -1;
	public GameObject CurrentUserTarget { get; set; }
	public bool RepairFlag;
	public bool IsRateShown;
	public float AdMobTimer;
	public float UAdTimer;
	public int AdsCounter;
	public bool ShowUAdFlag;

	public PromoCodesScript PromoHandler { get; private set; }

	public event Action onCurrentEnergyUpdated;
	public event Action<string> onEnergyTimeChanged;
	public event Action<bool> onEnergyTimerStateChanged;
	public event Action onLanguageUpdated;

	private static LogHandler _instance;
	private static int _quitFrame = -1;

	private int _sessionsCount;
	private double _clockStartUnixTime;
	private float _clockStartRealtime;
	private string _lastTimeText;

	/// <summary>
	/// Saved at once, since no caller saves it.
	/// </summary>
	public int SessionsCount
	{
		get { return _sessionsCount; }
		set
		{
			_sessionsCount = value;
			SaveInt("SessionsCount", value);
		}
	}

	/// <summary>
	/// Wall-clock UTC Unix seconds, advanced by the real time passed since the clock was set.
	/// </summary>
	public double CurrentTime
	{
		get { return _clockStartUnixTime + (Time.realtimeSinceStartup - _clockStartRealtime); }
	}

	/// <summary>
	/// The bonuses whose use counts toward the "use all bonuses" achievement; a new list each time,
	/// since the game removes the used ones from it.
	/// </summary>
	public List<ShopItemType> Bonuses
	{
		get
		{
			return new List<ShopItemType>() { ShopItemType.MAGNET, ShopItemType.BALLOONS, ShopItemType.SCOREMULTIPLIER, ShopItemType.HYPERBOMB,
				ShopItemType.SHIELD, ShopItemType.SLOWMO, ShopItemType.SPEEDBOOSTER };
		}
	}

	private void Awake()
	{
		if(_instance == null || _instance == this)
		{
			_instance = this;
			_quitFrame = -1;
			DontDestroyOnLoad(gameObject);

			PromoHandler = GetComponent<PromoCodesScript>();
			if(PromoHandler == null)
			{
				PromoHandler = gameObject.AddComponent<PromoCodesScript>();
			}

			SetClock(UnixNow());
			// The server's signed time, when it answers, replaces the device's.
			ServerTime.onGetTimeFromServer += OnGetTimeFromServer;
			Load();
			// Energy restored while the game was closed.
			RestoreEnergy();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		AdMobTimer += Time.deltaTime;
		UAdTimer += Time.deltaTime;

		RestoreEnergy();
	}

	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			// A bonus is used after its count was saved.
			SaveCurrentBonuses();
		}
		else
		{
			// Time passed in the background; the clock never goes back.
			SetClock(Math.Max(UnixNow(), CurrentTime));
			RestoreEnergy();
		}
	}

	private void OnApplicationQuit()
	{
		_quitFrame = Time.frameCount;
		SaveCurrentBonuses();
	}

	private void OnDestroy()
	{
		ServerTime.onGetTimeFromServer -= OnGetTimeFromServer;
	}

	private void Load()
	{
		int[] ratings = Filled(LEVELS_COUNT, -1);
		ratings[0] = 0;
		int[] chars = Filled(CHARS_COUNT, 0);
		chars[0] = 1;

		BankCoins = PlayerPrefs.GetInt("BankCoins", 0);
		BankBones = PlayerPrefs.GetInt("BankBones", 0);
		CurrentEnergy = PlayerPrefs.GetInt("CurrentEnergy", MAX_ENERGY);
		EnergyTime = double.Parse(PlayerPrefs.GetString("EnergyTime", "-1"), CultureInfo.InvariantCulture);
		LevelRatings = new List<int>(LoadInts("LevelRatings", ratings));
		LevelBestScores = LoadInts("LevelBestScores", Filled(LEVELS_COUNT, 0));
		RepairStagesStates = LoadInts("RepairStagesStates", Filled(RepairStage.Length, 0));
		CurrentRepairCount = LoadInts("CurrentRepairCount", Filled(RepairStage.Length, 0));
		UnlockedChars = LoadInts("UnlockedChars", chars);
		CurrentBonuses = LoadInts("CurrentBonuses", Filled(BONUSES_COUNT, 0));

		// Every upgrade starts at level 1.
		CurrentBonusUpgrades = new Dictionary<ShopItemType, int>();
		foreach(ShopItemType type in Enum.GetValues(typeof(ShopItemType)))
		{
			if((int)type >= 200)
			{
				CurrentBonusUpgrades[type] = PlayerPrefs.GetInt("Upgrade" + (int)type, 1);
			}
		}

		CurrentAchievements = new Dictionary<AchievementType, bool>();
		foreach(int id in ParseInts(PlayerPrefs.GetString("Achievements", string.Empty)))
		{
			CurrentAchievements[(AchievementType)id] = true;
		}

		CurrentRank = PlayerPrefs.GetInt("CurrentRank", 1);
		CollectedBones = PlayerPrefs.GetInt("CollectedBones", 0);
		TotalBones = PlayerPrefs.GetInt("TotalBones", 0);
		SpentBones = PlayerPrefs.GetInt("SpentBones", 0);
		TotalBonuses = PlayerPrefs.GetInt("TotalBonuses", 0);
		TotalBoughtBonuses = PlayerPrefs.GetInt("TotalBoughtBonuses", 0);
		ARModeCount = PlayerPrefs.GetInt("ARModeCount", 0);
		StandardModeCount = PlayerPrefs.GetInt("StandardModeCount", 0);
		_sessionsCount = PlayerPrefs.GetInt("SessionsCount", 0);
		AdsOffFlag = PlayerPrefs.GetInt("AdsOffFlag", 0) == 1;
		IsRated = PlayerPrefs.GetInt("IsRated", 0) == 1;

		LanguageInternationalFlag = PlayerPrefs.GetInt("LanguageInternationalFlag", 1) == 1;
		SoundIsOn = PlayerPrefs.GetInt("SoundIsOn", 1) == 1;
		MusicIsOn = PlayerPrefs.GetInt("MusicIsOn", 1) == 1;
		SpaceARIsOn = PlayerPrefs.GetInt("SpaceARIsOn", 1) == 1;
		InversedCameraIsOn = PlayerPrefs.GetInt("InversedCameraIsOn", 1);
	}

	/// <summary>
	/// Adds one unit per ENERGY_RESTORE_SECONDS passed since EnergyTime, up to MAX_ENERGY, then stops
	/// the clock; meanwhile sends the time left to the timers.
	/// </summary>
	private void RestoreEnergy()
	{
		if(CurrentEnergy < MAX_ENERGY && EnergyTime <= 0.0d)
		{
			EnergyTime = CurrentTime;
			SaveEnergyTime();
			ChangeEnergyTimersState(true);
		}
		// A device clock set back would otherwise hold the restore until it caught up.
		if(EnergyTime > CurrentTime)
		{
			EnergyTime = CurrentTime;
			SaveEnergyTime();
		}

		if(CurrentEnergy < MAX_ENERGY && CurrentTime - EnergyTime >= ENERGY_RESTORE_SECONDS)
		{
			int count = (int)((CurrentTime - EnergyTime) / ENERGY_RESTORE_SECONDS);
			CurrentEnergy = Math.Min(MAX_ENERGY, CurrentEnergy + count);
			EnergyTime += count * ENERGY_RESTORE_SECONDS;
			SaveCurrentEnergy();
			SaveEnergyTime();
			UpdateCurrentEnergyLabels();
		}

		if(CurrentEnergy >= MAX_ENERGY)
		{
			// Full energy stops the clock, including the 0 that "buy all" stores.
			if(EnergyTime >= 0.0d)
			{
				EnergyTime = -1.0d;
				SaveEnergyTime();
				ChangeEnergyTimersState(false);
			}
			return;
		}

		int left = (int)Math.Ceiling(ENERGY_RESTORE_SECONDS - (CurrentTime - EnergyTime));
		string text = (left / 60) + ":" + (left % 60).ToString("00");
		if(text != _lastTimeText)
		{
			_lastTimeText = text;
			if(onEnergyTimeChanged != null)
			{
				onEnergyTimeChanged(text);
			}
		}
	}

	private void SetClock(double unixTime)
	{
		_clockStartUnixTime = unixTime;
		_clockStartRealtime = Time.realtimeSinceStartup;
	}

	private void OnGetTimeFromServer(int sTime)
	{
		SetClock(sTime);
	}

	private static double UnixNow()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>
	/// Rank 1 needs no bones; each next rank needs the previous rank's BonesToNextRank more. Stays
	/// as is until the database is open.
	/// </summary>
	private void UpdateRank()
	{
		if(!DatabaseHandler.Instance.IsInitialized)
		{
			return;
		}

		int rank = 1;
		int bones = TotalBones;
		List<Rank> data = DatabaseHandler.Instance.GetRankData(rank);
		while(data.Count > 0 && data[0].BonesToNextRank > 0 && bones >= data[0].BonesToNextRank
			&& DatabaseHandler.Instance.GetRankData(rank + 1).Count > 0)
		{
			bones -= data[0].BonesToNextRank;
			rank++;
			data = DatabaseHandler.Instance.GetRankData(rank);
		}

		CurrentRank = rank;
		SaveInt("CurrentRank", CurrentRank);
	}

	public void UpdateCurrentEnergyLabels()
	{
		if(onCurrentEnergyUpdated != null)
		{
			onCurrentEnergyUpdated();
		}
	}

	/// <summary>
	/// Shows or hides the energy timers; the restore itself goes on either way.
	/// </summary>
	public void ChangeEnergyTimersState(bool state)
	{
		// The next tick sends the time left again for a timer just shown.
		_lastTimeText = null;
		if(onEnergyTimerStateChanged != null)
		{
			onEnergyTimerStateChanged(state);
		}
	}

	public void UpdateLanguageLabels()
	{
		if(onLanguageUpdated != null)
		{
			onLanguageUpdated();
		}
	}

	/// <summary>
	/// Drops every subscriber before a scene load, since some scene scripts never unsubscribe.
	/// </summary>
	public void ClearEvents()
	{
		onCurrentEnergyUpdated = null;
		onEnergyTimeChanged = null;
		onEnergyTimerStateChanged = null;
		onLanguageUpdated = null;
	}

	public void LoadAdMobAd()
	{
		if(AdsOffFlag || PlayerPrefs.GetInt("IsPrivacyAgree") != 1)
		{
			return;
		}
		AdMobAndroid.requestInterstital(AD_INTERSTITIAL_ID_ANDROID);
	}

	/// <summary>
	/// Each achievement item compares its rank with CurrentRank itself, so nothing is kept here.
	/// </summary>
	public void SetAchievementsRanks(Dictionary<AchievementType, int> ranks)
	{
	}

	public void SaveBankCoins() { SaveInt("BankCoins", BankCoins); }
	public void SaveBankBones() { SaveInt("BankBones", BankBones); }
	public void SaveCurrentEnergy() { SaveInt("CurrentEnergy", CurrentEnergy); }
	public void SaveCollectedBones() { SaveInt("CollectedBones", CollectedBones); }
	public void SaveSpentBones() { SaveInt("SpentBones", SpentBones); }
	public void SaveTotalBonuses() { SaveInt("TotalBonuses", TotalBonuses); }
	public void SaveTotalBoughtBonuses() { SaveInt("TotalBoughtBonuses", TotalBoughtBonuses); }
	public void SaveAdsOffFlag() { SaveInt("AdsOffFlag", AdsOffFlag ? 1 : 0); }
	public void SaveRatedState() { SaveInt("IsRated", IsRated ? 1 : 0); }
	public void SaveLevelRatings() { SaveInts("LevelRatings", LevelRatings); }
	public void SaveLevelBestScores() { SaveInts("LevelBestScores", LevelBestScores); }
	public void SaveRepairStagesStates() { SaveInts("RepairStagesStates", RepairStagesStates); }
	public void SaveCurrentRepairCount() { SaveInts("CurrentRepairCount", CurrentRepairCount); }
	public void SaveUnlockedChars() { SaveInts("UnlockedChars", UnlockedChars); }

	public void SaveEnergyTime()
	{
		PlayerPrefs.SetString("EnergyTime", EnergyTime.ToString("R", CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	public void SaveTotalBones()
	{
		SaveInt("TotalBones", TotalBones);
		UpdateRank();
	}

	/// <summary>
	/// Saves the bonus counts and the upgrade levels.
	/// </summary>
	public void SaveCurrentBonuses()
	{
		foreach(KeyValuePair<ShopItemType, int> upgrade in CurrentBonusUpgrades)
		{
			PlayerPrefs.SetInt("Upgrade" + (int)upgrade.Key, upgrade.Value);
		}
		SaveInts("CurrentBonuses", CurrentBonuses);
	}

	public void SaveSettings()
	{
		PlayerPrefs.SetInt("LanguageInternationalFlag", LanguageInternationalFlag ? 1 : 0);
		PlayerPrefs.SetInt("SoundIsOn", SoundIsOn ? 1 : 0);
		PlayerPrefs.SetInt("MusicIsOn", MusicIsOn ? 1 : 0);
		PlayerPrefs.SetInt("SpaceARIsOn", SpaceARIsOn ? 1 : 0);
		SaveInt("InversedCameraIsOn", InversedCameraIsOn);
	}

	public void SaveStatistics()
	{
		PlayerPrefs.SetInt("ARModeCount", ARModeCount);
		PlayerPrefs.SetInt("StandardModeCount", StandardModeCount);
		SaveInt("SessionsCount", _sessionsCount);
	}

	private void SaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	private void SaveInts(string key, IEnumerable<int> values)
	{
		PlayerPrefs.SetString(key, string.Join(" ", values));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads a space-separated list; the result has the defaults' size, and entries missing from the
	/// saved list keep their default values.
	/// </summary>
	private int[] LoadInts(string key, int[] defaults)
	{
		List<int> saved = ParseInts(PlayerPrefs.GetString(key, string.Empty));
		int[] result = (int[])defaults.Clone();
		for(int i = 0; i < saved.Count && i < result.Length; i++)
		{
			result[i] = saved[i];
		}
		return result;
	}

	private static List<int> ParseInts(string text)
	{
		List<int> result = new List<int>();
		int value;
		foreach(string part in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			if(int.TryParse(part, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}

	private static int[] Filled(int size, int value)
	{
		int[] result = new int[size];
		for(int i = 0; i < size; i++)
		{
			result[i] = value;
		}
		return result;
	}
}
