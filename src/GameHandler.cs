using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using Vectrosity;
using Vuforia;

/// <summary>
/// Central level controller. It keeps the goal counters, fuel, lives, timers, bonuses and tutorials
/// in step, and drives the flow from start through game over or teleport to the end-game popups and
/// scene loading.
/// </summary>
public class GameHandler : MonoBehaviour {
  public static GameHandler Instance; // Экземпляр
  [Header("Настройки")]
  public bool IsAR = false; // Режим дополненной реальности
  public int ScoreMultiplier = 1; // Множитель очков

  [Header("Очки")]
  public int[] Scores; // Счет
  public int SecScore; // Доп счет
  public int LevelBones; // Количество костей
  public float TotalSegmentTime; // Общее время на сегмент

  [Header("Бонус")]
  public float BonusDuration; // Время действия
  public int MaxPlayerLives; // Максимальное количество жизней
  public int PlayerLives; // Текущее количество жизней

  [Header("Камера")]
  public float BonusTeleportTime;

  [Header("Спасательные камеры")]
  public int CameraSpheresEnabledRank; // Минимальный игровой этап, когда спасательные камеры становятся активны
  float _cameraSpheresMinTime = 3f; // Минимальное время между спасательными камерами
  float _cameraSpheresMaxTime = 5f; // Максимальное время между спасательными камерами

  float _getBoneTime = 10f;

  string _lastHint = string.Empty; // Последняя подсказка

  [Header("Для линии - нужно убрать")]
  public Material DistanceLineMaterial; // Линия расстояния до кости
  public Material PortalLineMaterial; // Линия расстояния до портала

  [Header("Создание объектов")]
  public BelkaController Belka; // Контроллер сущности

  [Header("Сетка")]
  public LevelGridScript GridHandler; // Сетка

  [Header("Для спавна - переименовать в SpawnHandler")]
  public SpawnerScript SpawnerHandler; // Спавнер

  [Header("Облока - пока дезактивированно")]
  public CloudPlaneScript CloudHandler; // Сетка с облаками

  [Header("Сетка уровня - убрать")]
  public LevelGridScript LevelGridController; // Сетка уровня

  [Header("Панельки")]
  public StartShopHandler StartShopHandler; // Стартовый магазин
  public MessagePopupScript HintPopup; // Попаплка с подсказкой
  public MiniMessagePopupScript MiniHintPopup; // Попаплка с маленькой подсказкой
  public GiftsPopupScript GiftsPopup; // Попаплка подарков
  public CrackPanelScript CrackHandler; // Панель с трещинами при столкновениях
  public RepairProgressPopup RepProgressPopup; // Попаплка со счетом ремонта
  public RatePopupScript RatePopup; // Попаплка оценки игры
  public EndGamePopupScript EndGamePopup; // Попаплка окончания игры
  public FailGamePopupScript FailGamePopup; // Попаплка провала
  public GameInterfaceHandler GameInterface; // Игровой интерфейс
  public SettingsPanelScript SettingsPanelHandler; // Панелька настроек
  public CountdownPanelScript CountdownPanel; // Панелька отсчета
  public MovePanelScript GamePanel; // Панелька игры
  public MovePanelScript PausePanel; // Панелька паузы
  public MovePanelScript LoadingPanel; // Панелька загрузки
  public MovePanelScript CurrencyShopPanel; // Панелька валютного магазина

  [Header("Контейнеры и интерфейс")]
  public GameObject GameContainer; // Контейнер игры
  public GameObject TargetButton; // Кнопка цели
  public GameObject ResetButton; // Кнопка рестарта
  public GameObject HintButton; // Кнопка подсказки

  [Header("Бонусы")]
  public GameObject BonusTimeBarContainer; // Контейнер с полоской дейтсвия бонуса
  public UILabel BonusLabel; // Лейбл с текстом бонуса
  public UIProgressBar BonusTimeBar; // Полоска действия бонуса
  public UIProgressBar LoadingBar; // Полоска загрузки
  public UILabel LoadingLabel; // Лейбл процента загрузки
  public GameObject BonusContainer; // Контейнер с бонусом

  [Header("Управление")]
  public UIJoystick LeftJoystick; // Левый джойстик
  public UIJoystick RightJoystick; // Правый джойстик
  public ControllerScript StopButton; // Кнопка стоп
  public ControllerScript LeftButton; // Кнопка влево
  public ControllerScript RightButton; // Кнопка вправо
  public ControllerScript ForwardButton; // Кнопка вперед
  public ControllerScript BackButton; // Кнопка назад

  [Header("Ссылки на префабы")]
  public GameObject SimpleBonePrefab; // Префаб простой кости
  public GameObject[] Batteries; // Префабы батареек
  public GameObject Sparks;
  public GameObject CreationParticles; // Искорки при создании кости
  public GameObject DestroyParticles; // Искорки при уничтожении кости
  public GameObject[] Bonuses; // Префабы бонусов
  public GameObject BoughtBonusPrefab; // Префаб бонуса в полете
  public GameObject CameraSpherePrefab;
  [HideInInspector]
  public bool GameStarted; // Была ли начата игра
  [HideInInspector]
  public bool GamePaused; // Поставлена ли игра на паузу

  [Header("Дуга")]
  [HideInInspector]
  public bool TargetChosen;

  [Header("Переменные поля")]
  [HideInInspector]
  public bool GameEnded; // Закончилась ли игра
  [HideInInspector]
  public HintContainerScript[] JoystickHints;
  [HideInInspector]
  public HintContainerScript SliderHint;
  [HideInInspector]
  public ActivityTimerScript GetBoneTimer;
  [HideInInspector]
  public UILabel HintLabel; // Лейбл подсказки
  [HideInInspector]
  public CameraJointScript CameraJoint; // Точка крепления камеры
  [HideInInspector]
  public BackButtonScript TargetBackButton; // Кнопка возвращения к цели

  int _currentBonesCount = 1; // Текущая количество костей
  int _currentBonusesCount = 1; // Текущая количество бонусов
  public int LevelBonesCount; // Общее количество костей на уровне
  public int BonesToCatch; // Количество костей, необходимых для завершения
  public float FuelCount; // Количество топлива
  public float FuelDefaultSpeed; // Скорость потери топлива
  public float FuelMovementSpeed; // Скорость потери топлива от движения
  public float FuelForBone; // Количество топлива, получаемое за кость
  public GameObject BgPlane; // Фон
  public GameObject CaughtBoneEffectPrefab; // Эффект поимки кости

  int _fromShopId = 2; // С какого уровня появляется магазин

  [Header("Компоненты")]
  [HideInInspector]
  public CameraSliderScript CameraSlider; // Нижний ползунок управления камерой
  [HideInInspector]
  public TargetHandlerScript TargetHandler; // Обработчик цели

  // Логические переменные
  bool _isFirstTry; // Была ли попытка первая
  bool _teleportBonesFlag; // Можно ли создавать кости?
  List<GameObject> _currentBones; // Текущие кости

  float _bonusTimer;
  bool _bonusAppearFlag;
  bool _teleportBonusesFlag;
  List<GameObject> _currentBonuses; // Текущие бонусы

  Dictionary<int, GameObject> _availableBonuses; // Доступные бонусы

  float _timer;

  bool[] _joystickPressedFlags; // Флаги нажатия левого и правого джойстика

  List<VectorLine> _distanceLines; // Список векторных линий до каждой из костей
  List<VectorLine> _portalLines; // Список векторных линий до портала

  List<float> _bonusActionTimers; // Таймеры времени действия бонусов
  List<Action> _deactivateBonusActions; // Дезактивация бонусов

  bool _magnetFlag;
  bool _antiMagnetFlag;
  bool _balloonsFlag;
  bool _shieldFlag;
  bool _scoreMultiplierFlag; // Активирован ли множитель счета?

  bool _segmentIsLaunched; // Запущен ли сегмент
  Color _segmentColor;
  Rank _currentRank;
  List<GameSegment> _currentGameSegments;

  int _currentBoughtBonusIndex;
  float _totalPercentage;

  bool _cameraSpheresEnabled;
  float _cameraSpheresTimer; // Таймер между созданиями спасательных камер
  bool _cameraSpheresActive;
  GameObject _currentCameraSphere;
  Vector3[] _cameraSpherePositions;

  bool _isLoadingGame; // Идет ли загрузка сцены
  AsyncOperation _asynco;

  List<AchievementType> _unlockedAchievements; // Разблокированные достижения

  bool _getBoneActivatedFlag;
  float _getBoneTimer;
  float _survivalTimer;
  int _bonesCounter;
  float _touchTimer;
  int _blownUpCounter;
  int _noCameraBonesCounter;
  List<ShopItemType> _bonuses;

  int _wavesCounter;
  float _timeCounter;
  List<BoughtBonusScript> _currentBoughtBonuses;
  int _bonesForTime;
  int _additionalTime;
  bool _pauseMenuPanelFlag;

  bool _showAdFlag;
  int _currentCaughtBonesCount;
  Level _currentLevel;
  List<SpaceObject> _currentSpaceObjects;
  float _currentFuel;

  bool _leftJoystickMoved;
  bool _rightJoystickMoved;

  List<PortalScript> _levelPortals;
  List<AsteroidScript> _levelAsteroids;
  List<CrystalScript> _levelCrystals;
  List<RocketScript> _levelRockets;
  List<BonusScript> _levelBonuses;
  List<BombScript> _levelBombs;
  List<BoneScript> _levelBones;
  List<SpaceObjectScript> _levelObjects;
  List<AsteroidScript> _levelGravities;

  bool _portalOpenedFlag;
  Vector3 _belkaInitialPosition;

  bool _levelIsPassed;
  int _levelRating;

  bool _withActiveBonuses;

  bool _isTutorialLevel;
  int _tutorialStep;
  int _tutorialCameraCount;
  int _tutorialMoveCount;
  int _tutorialStopCount;
  bool _tutorialMoveFlag;

  bool _isSecTutLevel;
  float _secTutTimer;

  float _fuelCounter;

  bool _additionalFuelFlag;
  float _additionalFuelCount;

  bool _firstHintFlag;
  bool _startShopIsInitialized;
  bool _gameIsStarting;
  bool _isReplaying;
  int _comboCounter;
  bool _comboFlag;
  float _noMoveCounter;
  float _levelTimer; // Оставшееся время до конца уровня

  int _asteroidHitCount;

  bool _isGameOver;
  int _comboCount;

  bool _isGTutorialLevel;
  int _gTutorialStep;
  VectorLine _gTutorialLine;

  int _specialBatteriesCount;

  string[] _giftSpriteNames;
  string[] _giftSpriteDescs;
  bool _openNextLevelFlag;

  Coroutine _targetAimCoroutine;
  int _targetAimId;
  bool _targetAimPortal; // Целевой прицел на портале?
  float _targetAimTime = 1f; // Время наведения камеры на цель
  bool _nearestTargetAimFlag = true; // Нужно ли наводиться на ближайшую цель?

  bool _isHintHighlighted; // Подсказка выделена?

  float _hintHighlightTimer; // Время выделения подсказки
  float _hintHighlightTime = 20f; // Общее время выделения подсказки

  /// <summary>
  /// Instance is set first so other components can reach this handler during their own Awake.
  /// Initialize runs last because it fills the lists created above.
  /// </summary>
  void Awake () {
    Instance = this;
    
    _currentBones = new List<GameObject>(); // Текущие кости
    _currentBonuses = new List<GameObject>(); // Текущие бонусы
    _currentBoughtBonuses = new List<BoughtBonusScript>(); // Текущие купленные бонусы
    _distanceLines = new List<VectorLine>(); // Линии расстояния до костей
    _portalLines = new List<VectorLine>(); // Линии расстояния до портала

    _levelAsteroids = new List<AsteroidScript>(); // Астероиды уровня
    _levelBombs = new List<BombScript>(); // Бомбы уровня
    _levelBones = new List<BoneScript>(); // Кости уровня
    _levelBonuses = new List<BonusScript>(); // Бонусы уровня
    _levelCrystals = new List<CrystalScript>(); // Кристаллы уровня
    _levelPortals = new List<PortalScript>(); // Порталы уровня
    _levelRockets = new List<RocketScript>(); // Ракеты уровня
    _levelObjects = new List<SpaceObjectScript>(); // Объекты уровня
    _unlockedAchievements = new List<AchievementType>(); // Разблокированные достижения

    _joystickPressedFlags = new bool[2]; // Флаги нажатия джойстиков

    _bonusTimer = BonusTeleportTime; // Таймер бонуса
    _bonusActionTimers = new List<float>();
    _deactivateBonusActions = new List<Action>();

    // Every reset and continue caps lives at this value.
    MaxPlayerLives = 3; // Объявление числа возможных жизней
    PlayerLives = MaxPlayerLives; // Объявление текущего числа жизней
    GameInterface.InitializeLives(PlayerLives); // Инициализация жизней на интерфейсе

    _cameraSpherePositions = new Vector3[] { // Позиции спасательных камер
      new Vector3(2f, 1f, 0f),
      new Vector3(-2f, 1f, 0f),
      new Vector3(0f, 1f, 2.5f),
      new Vector3(0f, 1f, -2.5f),
      new Vector3(0f, 3f, 0f)
    };

    // An interstitial that arrives later only sets _showAdFlag.
    AdMobAndroidManager.interstitialReceivedAdEvent += OnInterstitialReceived;
    Initialize(); // Инициализация
  }

  void Start () {
    GamePanel.Appear(); // Появление панели игры
    if (!LogHandler.instance.IsARGameMode) { // Если режим игры не AR
      if (_isTutorialLevel) { // Если этот уровень обучающий
        _firstHintFlag = true; // Первая подсказка
        _tutorialStep = 0; // Номер шага обучения
        _tutorialCameraCount = 0;
        _tutorialMoveCount = 0;
        _tutorialStopCount = 0;
        OnNextTutorialStep(); // Запуск шага обучения
      }
      else {
        _firstHintFlag = true; // Первая подсказка
        if (LogHandler.instance.LanguageInternationalFlag) { // Если язык международный
          OnHintChange(_currentLevel.Description, true); // Тогда описание - на английском
        }
        else {                                               // Если режим на русском
          OnHintChange(_currentLevel.DescriptionRu, true); // Тогда описание - на русском
        }
      }
    }
  }

  void Initialize () {
    GameObject go;

    // Character ids 0 to 4 map to their own prefabs. Any other id loads the default one.
    if (LogHandler.instance.CurrentCharacterId == 0) {
      go = Resources.Load("Prefabs/Fixies/Nolik") as GameObject;
      go = Instantiate(go) as GameObject;
    }
    else if (LogHandler.instance.CurrentCharacterId == 1) {
      go = Resources.Load("Prefabs/Fixies/Simka") as GameObject;
      go = Instantiate(go) as GameObject;
    }
    else if (LogHandler.instance.CurrentCharacterId == 2) {
      go = Resources.Load("Prefabs/Fixies/Verta") as GameObject;
      go = Instantiate(go) as GameObject;
    }
    else if (LogHandler.instance.CurrentCharacterId == 3) {
      go = Resources.Load("Prefabs/Fixies/Shpulya") as GameObject;
      go = Instantiate(go) as GameObject;
    }
    else if (LogHandler.instance.CurrentCharacterId == 4) {
      go = Resources.Load("Prefabs/Fixies/Dedus") as GameObject;
      go = Instantiate(go) as GameObject;
    }
    else { // Персонаж по умолчанию
      go = Resources.Load("Prefabs/Fixies/Firer") as GameObject;
      go = Instantiate(go) as GameObject;
    }

    AudioManager.instance.LoadCharacterClips(LogHandler.instance.CurrentCharacterId);
    Belka = go.GetComponent<BelkaController>(); // Инициализация контроллера персонажа
    Belka.transform.parent = SpawnerHandler.transform.parent; // Объявление родителя персонажа
    Belka.transform.localPosition = Vector3.zero; // Позиция - в центре родителя
    Belka.transform.localScale = Vector3.one * 2f; // Скейл в 2 единицы
    Belka.gameObject.SetActive(true); // Объект активен
    Belka.rigidbody.isKinematic = true; // Кинематическое тело (не двигается физикой)

    if (!IsAR) { // Если не режим дополненной реальности
      CameraJoint.Init(Belka.MainCollider.transform); // Камера следует за коллайдером персонажа
    }

    _currentLevel = DatabaseHandler.Instance.GetLevelData(LogHandler.instance.CurrentLevelId); // Объявление текущего уровня
    _currentRank = DatabaseHandler.Instance.GetRankData(LogHandler.instance.CurrentRank)[0];
    Debug.Log(_currentLevel.SpaceId);
    go = Resources.Load("Prefabs/NewSpace/SpaceScene_" + _currentLevel.SpaceId) as GameObject; // Объект сцены
    Instantiate(go);

    // Level 0 is the basic tutorial. Level 1 and level 17 have extra tutorials outside AR.
    if (_currentLevel.Id == 0) { // Если первый уровень
      _isTutorialLevel = true; // Обучающий
      _tutorialStep = 0; // Шаг обучения
    }
    else if (_currentLevel.Id == 1 && !IsAR) { // Если второй уровень
      _isSecTutLevel = true; // Вторичный обучающий
    }
    else if (_currentLevel.Id == 17 && !IsAR) { // Если уровень с гравитацией
      _isGTutorialLevel = true; // Гравитационный
      _gTutorialStep = 0; // Гравитационный шаг
    }

    SpaceObject so = DatabaseHandler.Instance.GetLevelObject(LogHandler.instance.CurrentLevelId, (int) SpaceObjectType.BELKA); // Стартовая позиция персонажа
    if (so != null) { // Если объект найден
      // Only character 0 uses the stored X as is. All others are mirrored along X.
      if (LogHandler.instance.CurrentCharacterId == 0) { // Для первого персонажа - без отражения по X
        Belka.transform.localPosition = new Vector3(so.X, so.Y, so.Z);
      }
      else {
        Belka.transform.localPosition = new Vector3(-so.X, so.Y, so.Z);
      }
    }
    _belkaInitialPosition = Belka.transform.localPosition;

    _availableBonuses = new Dictionary<int, GameObject>(); // Доступные бонусы
    for (int i = 0; i < Bonuses.Length; i++) {
      // Bonus ids must be unique, because Add throws on a duplicate key.
      _availableBonuses.Add(Bonuses[i].GetComponent<BonusScript>().Id, Bonuses[i]);
    }

    _currentGameSegments = new List<GameSegment>(); // Текущие сегменты игры

    GameSegment gs = DatabaseHandler.Instance.GetSegmentData(_currentLevel.GameSegmentId); // Игровой сегмент
    if (gs == null) {
      Debug.Log("NULL GAME SEGMENT!");
    }
    // The segment is added even when the lookup returned null.
    _currentGameSegments.Add(gs);

    FuelCount = _currentLevel.FuelCount; // Объявление количество топлива
    FuelDefaultSpeed = _currentLevel.FuelSpeedDefault; // Объявление скорости потери топлива по умолчанию
    FuelMovementSpeed = _currentLevel.FuelSpeedMove; // Объявление скорости потери топлива от движения
    FuelForBone = _currentLevel.FuelPerBone; // Объявление количества топлива за одну кость
    LevelBonesCount = _currentLevel.BonesCount; // Объявление количества костей на уровне
    _currentBonesCount = _currentLevel.BonesCount; // Объявление текущего количества костей
    _currentBonusesCount = _currentLevel.BonusesCount; // Объявление текущего количества бонусов
    _currentFuel = FuelCount; // Объявление текущего количества топлива
    
    if (_currentLevel.GravityCount > 0) { // Если число гравитаций больше нуля
      // The gravity force is a static value, so it applies to every gravity object.
      GravityScript.PullSpeed = _currentLevel.GravityForce; // Объявление силы гравитации
    }

    BonesToCatch = _currentLevel.BonesToCatch; // Объявление количество костей для завершения уровня

    Scores = new int[_currentLevel.Scores.Length]; // Объявление массива очков по целям уровня
    for (int i = 0; i < Scores.Length; i++) {
      Scores[i] = 0; // Анулирование массива
    }

    SpawnerHandler.InitRank(_currentLevel.AvailableSpawns, 5, _currentLevel.SpawnInterval, 3f, _currentLevel.SpawnObjectSpeed);

    float w = GamePanel.GetComponent<UIPanel>().width; // Объявление ширины панели
    float h = GamePanel.GetComponent<UIPanel>().height; // Объявление высоты панели

    _bonuses = LogHandler.instance.Bonuses; // Объявление бонусов

    if (IsAR) {
      BgPlane.SetActive(true); // В AR режиме - активировать фон
    }

    LoadLevelObjects(); // Загрузка объектов уровня

    LeftJoystick.OnJoystickClicked += OnJoystickClicked; // Подписка левого джойстика на соответствующее событие
    RightJoystick.OnJoystickClicked += OnJoystickClicked; // Подписка правого джойстика на соответствующее событие

    if (!IsAR) { // Если не AR режим - нужно управление кнопками
      LeftButton.Callback += OnMoveButtonClicked; // Подписка на кнопки
      RightButton.Callback += OnMoveButtonClicked;
      ForwardButton.Callback += OnMoveButtonClicked;
      ForwardButton.Callback += OnForwardButtonClicked;
      BackButton.Callback += OnMoveButtonClicked;
      StopButton.Callback += OnJoystickClicked;
    }

    FailGamePopup.Init(); // Инициализация панели поражения

    AudioManager.instance.StopMusic(true); // Остановка музыки
    HintButton.SetActive(false); // Отключение кнопки подсказки

    _isFirstTry = true; // Это первая попытка

    SettingsPanelHandler.Init(); // Инициализация настроек

    if (IsAR) { // AR режим
      TargetHandler.Init(); // Инициализация цели
    }
  }

  void Update () {
    // Gameplay updates run only while play is active. Tutorial and loading checks below run every
    // frame regardless.
    if (GameStarted && !GamePaused && !GameEnded && !_isGameOver && !_levelIsPassed) { // Игра идет?
      _timeCounter += Time.deltaTime; // Таймер игрового времени

      if (IsAR) { // Если AR режим, то
        CheckJoysticks(); // Проверяем джойстики
      }
      else { // Если нет
        CheckController(); // Проверяем контроллер
      }

      CheckLevelTimer(); // Проверяем таймер уровня

      CheckDistanceLines(); // Проверяем линии расстояния

      CheckBonusTimers(); // Проверяем время бонуса

      CheckHintHighlight(); // Проверка выделения подсказки

      if (IsAR) {
        SpawnerHandler.CheckNearestSpaceObject();
      }

      CheckFuel(); 
    }

    if (_isGTutorialLevel && _gTutorialStep == 1) {
      CheckGTutorialLine(); // Обновление линии гравитационного обучения
    }
    else if (_isSecTutLevel && _tutorialStep == 0) {
      _secTutTimer += Time.deltaTime; // Таймер вторичного обучения
      if (_secTutTimer > 7f) { // Через 7 секунд
        _secTutTimer = 0f;
        ShowSecTutorial(); // Показать вторичное обучение
      }
    }

    if (_isLoadingGame) {
      OnLoading(); // Загрузка
    }
  }

  public void PauseGameOutside () { // Обработка паузы
    if (!_pauseMenuPanelFlag) {
      PauseGame();
    }
  }

  void PauseGame () { // Обработка паузы
    if (!GamePaused) { // Игра не на паузе?
      GamePaused = true; // Установить состояние на паузу
      Belka.SaveAnimatorState(); // Сохранить состояние анимации

      if (GameStarted && GameContainer != null) { // Если игра уже началась, а контейнер игры существует
        LeftJoystick.Reset(); // Сброс состояния левого объекта джойстика
        RightJoystick.Reset(); // Сброс состояния правого объекта джойстика

        if (!IsAR) { // Если это не AR
          LeftButton.Reset(); // Сброс левой кнопки
          RightButton.Reset(); // Сброс правой кнопки
          ForwardButton.Reset(); // Сброс кнопки движения вперед
          BackButton.Reset(); // Сброс кнопки движения назад
        }

        GameContainer.SetActive(false); // Отключить активность контейнера игры
        SpawnerHandler.SetFrameActive(false); // Отключить активность сетки

        if (!IsAR) { // Если это не AR
          CameraSlider.ResetDrag();
        }
      }
      Belka.transform.parent.gameObject.SetActive(false); // Отключить активность контейнера фигурки
    }
  }

  public void UnpauseGameOutside () {
    if (!_pauseMenuPanelFlag) {
      UnpauseGame();
    }
  }

  void UnpauseGame () {
    // In AR the game stays paused while the image target is lost.
    if (!IsAR || (IsAR && !DefaultTrackableEventHandler.TargetIsLost)) { // Если не AR режим ИЛИ AR режим и метка не потеряна
      GamePaused = false; // Игра не на паузе
      Belka.transform.parent.gameObject.SetActive(true); // Активировать контейнер персонажа

      if (IsAR) { // Если AR режим
        if (LogHandler.instance.SpaceARIsOn && BgPlane.activeSelf) { // Если включен космос в AR, фон должен быть дезактивирован
          BgPlane.SetActive(false);
        }
        else if (!LogHandler.instance.SpaceARIsOn && !BgPlane.activeSelf) { // Иначе фон должен быть активен
          BgPlane.SetActive(true);
        }
      }
      // During a replay or continue the saved animator state is not restored.
      if (!_isReplaying) { 
        Belka.LoadAnimatorState(); // Загрузка анимационных состояний
      }
      if (GameStarted && GameContainer != null) { // Если игра начата и контейнер игры существует
        GameContainer.SetActive(true); // Сделать контейнер игры активным
        SpawnerHandler.SetFrameActive(true); // Сделать сетку активной
      }
    }
  }

  void CheckHintHighlight () {
    _hintHighlightTimer += Time.deltaTime;
    // After 20 s without a catch the aim button is highlighted once. CatchBone and Reset clear the
    // highlight.
    if (_hintHighlightTimer >= _hintHighlightTime && !_isHintHighlighted) {
      _isHintHighlighted = true;
      GameInterface.HighlightTargetAimButton(true);
    }
  }

  void CheckGTutorialLine () {
    if (_gTutorialLine != null) {
      List<Vector3> points = new List<Vector3>();
      Vector3 belkaPos = Belka.MainCollider.transform.position;
      // Each step is one tenth of the way to the first battery. Points 0 to 11 therefore run from
      // the character to one step past the battery, where point 10 sits on the battery.
      Vector3 step = new Vector3(
                         (_currentBones[0].transform.position.x - belkaPos.x) / 10f,
                         (_currentBones[0].transform.position.y - belkaPos.y) / 10f,
                         (_currentBones[0].transform.position.z - belkaPos.z) / 10f
                     );
      for (int i = 0; i < 12; i++) {
        points.Add(belkaPos + i * step); // Точки линии от персонажа в сторону первой кости
      }
      _gTutorialLine.points3 = points.ToArray();
      _gTutorialLine.Draw3D();
    }
  }

  void CheckLevelTimer () {
    // Levels with LevelTime 0 or below have no time limit. The timer also stops once it has
    // reached zero.
    if (_currentLevel.LevelTime > 0 && _levelTimer > 0f && !_isGameOver) { // Если у уровня есть время, таймер больше нуля и игра не окончена
      _levelTimer -= Time.deltaTime; // Уменьшаем таймер на игровое время
      if (_levelTimer <= 0f) { // Если время вышло - игра проиграна
        ShowGameOver(3);
      }
      else { // Иначе таймер обновляет свое состояние
        // Adding 1 before truncating rounds the display up. For example, 4.3 s left shows 5, and
        // 0.2 s left shows 1, so the display never reads 0 while time remains.
        GameInterface.OnTimerValueChanged((int) (_levelTimer + 1f)); // +1 - чтобы отображались целые оставшиеся секунды
      }
    }
  }

  void CheckFuel () {
    if (!_isGameOver) { // Если игра не окончена
      // Fuel drains at a constant rate every frame. Movement cost is subtracted separately in
      // CheckJoysticks and CheckController, and the total is tracked in _fuelCounter.
      _currentFuel -= FuelDefaultSpeed * Time.deltaTime; // Уменьшаем количество топлива со скоростью по умолчанию

      _fuelCounter += FuelDefaultSpeed * Time.deltaTime; // Счетчик потраченного топлива

      if (_currentFuel <= 0f) { // Если топливо кончилось - игра проиграна
        GameInterface.OnFuelValueChanged(0f, 0f);
        ShowGameOver(2);
      }
      else { // Иначе - обновляем полоску топлива
        // The first value is the bar fraction, against the base tank. With an extra container,
        // _currentFuel can exceed FuelCount, so this fraction can go above 1.
        GameInterface.OnFuelValueChanged(_currentFuel / FuelCount, _currentFuel);
      }
    }
  }

  void CheckDistanceLines () {
    List<Vector3> points = new List<Vector3>();
    Vector3 direction;

    if (_currentBones.Count > 0) { // Количество линий равно количеству костей на экране
      for (int i = 0; i < _currentBones.Count; i++) {
        points.Clear(); // Очищаем все точки

        // One tenth of the offset per point. The 10 points at j = 0..9 cover 0% to 90% of the way,
        // so the line stops short of the target.
        direction = new Vector3( // Шаг от персонажа к кости
                        (_currentBones[i].transform.position.x - Belka.MainCollider.transform.position.x) / 10f,
                        (_currentBones[i].transform.position.y - Belka.MainCollider.transform.position.y) / 10f,
                        (_currentBones[i].transform.position.z - Belka.MainCollider.transform.position.z) / 10f
                    );

        // With LineType.Discrete, each pair of points forms one segment, so 10 points draw 5
        // dashes.
        for (int j = 0; j < 10; j++) {
          points.Add(Belka.MainCollider.transform.position + j * direction);
        }

        // Line i belongs to bone i. Both lists must have the same length and order.
        _distanceLines[i].points3 = points.ToArray();
        _distanceLines[i].Draw3D();
      }
    }

    if (_portalLines.Count > 0) { // Точно так же считаем линии до портала
      // Portal lines are indexed by portal, so there is one line per entry in _levelPortals.
      for (int i = 0; i < _levelPortals.Count; i++) {
        points.Clear();

        direction = new Vector3(
                        (_levelPortals[i].transform.position.x - Belka.MainCollider.transform.position.x) / 10f,
                        (_levelPortals[i].transform.position.y - Belka.MainCollider.transform.position.y) / 10f,
                        (_levelPortals[i].transform.position.z - Belka.MainCollider.transform.position.z) / 10f
                    );

        for (int j = 0; j < 10; j++) {
          points.Add(Belka.MainCollider.transform.position + j * direction);
        }

        _portalLines[i].points3 = points.ToArray();
        _portalLines[i].Draw3D();
      }
    }
  }

  void CheckJoysticks () {
    Vector2 drag = LeftJoystick.position; // Положение левого джойстика
    Vector2 turn = RightJoystick.position; // Положение правого джойстика

    if (!drag.Equals(Vector2.zero)) { // Если левый джойстик сдвинут
      _leftJoystickMoved = true;
      if (IsAR) {
        Belka.Move(drag); // Перемещение персонажа
      }
      else {
        Belka.FullMove(drag); // Полное перемещение персонажа
      }
      ResetCombo(); // Сбросить комбо
    }
    else {
      _leftJoystickMoved = false;
    }

    if (!turn.Equals(Vector2.zero)) { // Если правый джойстик сдвинут
      _rightJoystickMoved = true;
      if (IsAR) {
        Belka.Lift(turn); // Подъем персонажа
      }
      else {
        Belka.Turn(turn); // Поворот персонажа
        _noCameraBonesCounter = 0;
      }
      ResetCombo(); // Сбросить комбо
    }
    else {
      _rightJoystickMoved = false;
    }

    if (_leftJoystickMoved || _rightJoystickMoved) { // При движении любого джойстика тратится топливо
      _currentFuel -= FuelMovementSpeed * Time.deltaTime;

      _fuelCounter += FuelMovementSpeed * Time.deltaTime;
    }
  }

  void CheckController () {
    bool btnsPressed = false;

    if (LeftButton.IsPressed) { // Кнопка нажата
      btnsPressed = true;
      Belka.MoveByButtons(MoveDirections.LEFT); // Передвигаем персонажа влево
    }

    if (RightButton.IsPressed) {
      btnsPressed = true;
      Belka.MoveByButtons(MoveDirections.RIGHT); // Передвигаем персонажа вправо
    }

    if (ForwardButton.IsPressed) {
      btnsPressed = true;
      Belka.MoveByButtons(MoveDirections.FORWARD); // Передвигаем персонажа вперед
    }

    if (BackButton.IsPressed) {
      btnsPressed = true;
      Belka.MoveByButtons(MoveDirections.BACK); // Передвигаем персонажа назад
    }

    // On tutorial step 2, a stop only counts after some movement has happened.
    if (_isTutorialLevel && _tutorialStep == 2) { // На шаге обучения остановке - отмечаем начало движения
      if (btnsPressed) {
        _tutorialMoveFlag = true;
        GameInterface.OnNextSecTutStep(true);
      }
    }

    // При движении тратится топливо
    if (btnsPressed) {
      ResetCombo(); // Сбрасываем комбо

      _currentFuel -= FuelMovementSpeed * Time.deltaTime; // Уменьшаем топливо от движения

      _fuelCounter += FuelMovementSpeed * Time.deltaTime; // Счетчик потраченного топлива
    }
  }

  public void CheckGravity () { // Проверка гравитации
    // The gravity goal counts only while the portal is still closed.
    if (!_portalOpenedFlag && _currentLevel.Scores[(int) ScoreType.GRAVITY] > 0) { // Портал не был открыт и цель по гравитации есть
      Scores[(int) ScoreType.GRAVITY]++; // Инкремент счета
      GameInterface.OnScoreValueChanged((int) ScoreType.GRAVITY, Scores[(int) ScoreType.GRAVITY]);

      if (!_portalOpenedFlag && CheckAims()) { // Если портала нет и цели выполнены
        OpenPortal(); // Открытие портала
      }
    }
  }

  void OnForwardButtonClicked () {
    GameInterface.OnForwardButtonClicked();
  }

  void OnMoveButtonClicked () {
    if (_isTutorialLevel && _tutorialStep == 1) {
      _tutorialMoveCount++;
      // The tutorial reuses BonesToCatch as the number of actions each step needs.
      if (_tutorialMoveCount >= _currentLevel.BonesToCatch) { // Если нажатий достаточно для перехода к следующему шагу
        _tutorialStep++;
        GameInterface.TurnOffTut();
        OnNextTutorialStep();
      }
      else {
        GameInterface.OnScoreValueChanged(3, _tutorialMoveCount);
        GameInterface.OnNextFirstTutStep();
      }
    }
  }

  void ResetCombo () { // Сброс комбо
    if (_comboCounter > 0) {
      _comboCounter = 0; // Комбо - 0
      GameInterface.OnComboBroken(); // Комбо прервано
    }
  }

  void OnJoystickClicked () {
    if (_isTutorialLevel && _tutorialStep == 2 && _tutorialMoveFlag) { // Если все параметры соответствуют
      _tutorialMoveFlag = false;
      _tutorialStopCount++;
      // Three stops finish step 2 of the tutorial.
      if (_tutorialStopCount >= 3) { // Если остановок - три
        _tutorialStep++;
        GameInterface.TurnOffTut(); // Отключение обучения на интерфейсе
        OnNextTutorialStep(); // Запуск следующего шага обучения
      }
      else {
        GameInterface.OnScoreValueChanged(3, _tutorialStopCount); // Количество остановок
        GameInterface.OnNextSecTutStep(false);
      }
    }
    Belka.Stop(); // Остановить персонажа
  }

  public void OnJoystickDirectionChanged () {
    if (_isTutorialLevel) {
      if (_tutorialStep == 1) {
        _tutorialMoveCount++;
        if (_tutorialMoveCount >= _currentLevel.BonesToCatch) { // Если движений достаточно для перехода к следующему шагу
          _tutorialStep++; // Следующий шаг обучения
          OnNextTutorialStep();
        }
        else {
          GameInterface.OnScoreValueChanged(3, _tutorialMoveCount); // Отображение количества движений
        }
      }
      else if (_tutorialStep == 2) {
        _tutorialMoveFlag = true;
      }
    }
  }

  public void OnCameraSliderPressed () {
    if (_isTutorialLevel && _tutorialStep == 0) {
      _tutorialCameraCount++;
      if (_tutorialCameraCount >= _currentLevel.BonesToCatch) { // Если поворотов камеры достаточно для перехода к следующему шагу
        _tutorialStep++; // Шаг++
        OnNextTutorialStep();
      }
      else {
        GameInterface.OnScoreValueChanged(3, _tutorialCameraCount); // Отражаем изменения на интерфейсе
      }
    }
  }

  public void OnTurnDirectionChanged () {
    if (_isTutorialLevel && _tutorialStep == 0) {
      _tutorialCameraCount++;
      if (_tutorialCameraCount >= _currentLevel.BonesToCatch) { // Если поворотов камеры достаточно для перехода к следующему шагу
        _tutorialStep++; // Шаг++
        OnNextTutorialStep();
      }
      else {
        GameInterface.OnScoreValueChanged(3, _tutorialCameraCount); // Отражаем изменения на интерфейсе
      }
    }
    else if (_isSecTutLevel && _tutorialStep == 0) {
      _isSecTutLevel = false;
    }
  }

  IEnumerator WaitToShowSecTut () { // Отложенный показ вторичного обучения
    yield return new WaitForSeconds(2f); // Через две секунды - запуск метода вторичного обучения
    ShowSecTutorial();
  }

  public void OnCameraSliderDragged (Vector2 drag) {
    Belka.Turn(drag); // Поворот персонажа
    _noCameraBonesCounter = 0;

    if (_isSecTutLevel && _tutorialStep == 1) { // Условие вторичного обучения
      _isSecTutLevel = false;
      StartCoroutine(WaitToShowSecTut());
    }
  }

  void CheckBonusTimers () {
    if (_bonusActionTimers.Count > 0) {
      // The index only moves forward when a timer survives. After a RemoveAt the next timer slides
      // into slot i, so it must be checked without stepping past it.
      for (int i = 0; i < _bonusActionTimers.Count; ) {
        // _bonusActionTimers and _deactivateBonusActions are parallel lists. Every Activate*
        // method adds exactly one entry to each, so index i in both refers to the same bonus.
        _bonusActionTimers[i] -= Time.deltaTime; // Уменьшаем таймер бонуса
        if (_bonusActionTimers[i] <= 0f) { // Если время действия бонуса вышло, то дезактивируем бонус и удаляем таймер
          _bonusActionTimers.RemoveAt(i);
          // The action list has not been shifted yet at this point, so index i still matches the
          // timer that was just removed. Its own RemoveAt follows, which keeps the two lists the
          // same length.
          _deactivateBonusActions[i]();
          _deactivateBonusActions.RemoveAt(i);
        }
        else { // Иначе - к следующему таймеру
          i++;
        }
      }
    }
  }

  public void SetTarget () {
    UserDefinedTargetEventHandler.instance.OnTappedOnNewTargetButton();
    TargetButton.SetActive(false); // Кнопка цели неактивна
  }

  public void SetExistingTarget () {
    // The start shop appears from level Id 3 on.
    if (_currentLevel.Id > _fromShopId) { // С этого уровня перед игрой открывается магазин
      Debug.Log("INIT START SHOP!!!");
      StartShopHandler.Initialize(_currentLevel.Id, _currentLevel.BoneBonusCount, _currentLevel.CoinBonusCount);
      PauseGame();
    }
    else { // Иначе сразу запуск игры
      StartGame(null, null);
    }
  }

  public void SetStartEnabled (bool state) {
    if (!TargetChosen) { // Если цель не выбрана
      if (state) {
        // This runs only once per start, because Reset clears _startShopIsInitialized.
        if (!_startShopIsInitialized) {
          if (_currentLevel.Id > _fromShopId) {
            if (_currentLevel.CoinBonusCount > 0 || _currentLevel.BoneBonusCount > 0) { // Если есть бонусы для магазина
              Debug.Log("INIT START SHOP!!!");
              StartShopHandler.Initialize(_currentLevel.Id, _currentLevel.BoneBonusCount, _currentLevel.CoinBonusCount);
              PauseGame();
            }
            else { // В противном случае - запуск
              StartGame(null, null);
            }
          }
          else { // Уровень до появления магазина
            StartGame(null, null);
          }
          _startShopIsInitialized = true; // Инициализированно
        }
      }
    }
  }

  public void LaunchNewSegment () {
    _segmentColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f); // Рандомный цвет

    // This picks a random segment, but Initialize adds only one, so index 0 is always chosen.
    int selectedSegmentIndex = UnityEngine.Random.Range(0, _currentGameSegments.Count);

    SpawnerHandler.StartSpawn(_segmentColor, (SpawnMultiplierType) _currentGameSegments[selectedSegmentIndex].SpawnMultiplier, (SpawnShootType) _currentGameSegments[selectedSegmentIndex].SpawnShoot, (SpawnType) _currentGameSegments[selectedSegmentIndex].Spawn, _currentGameSegments[selectedSegmentIndex].DirectionsCount); // Запуск спавна по параметрам сегмента
    GridHandler.ChangeGridColor(_segmentColor); // Цвет сетки

    _teleportBonesFlag = _currentGameSegments[selectedSegmentIndex].CreateBonesFlag; // Возможность телеп. костей
    _teleportBonusesFlag = _currentGameSegments[selectedSegmentIndex].CreateBonusesFlag; // Возможность телеп. бонусов

    if (_teleportBonusesFlag) { // Если разрешено - установить флаг
      _bonusAppearFlag = true; }

    if (_currentLevel.RotateArea == 1) { // Если зона уровня вращается
      LevelGridController.TurnRotationOn(_currentRank.MaxRotationSpeed); }


    MusicClips musicClip; 
    if (SpawnerHandler.CheckForRockets()) { // Если возможен спавн ракет - музыка опасности
      musicClip = MusicClips.Danger;
    }
    else { // Если нет - музыка сегмента
      musicClip = (MusicClips) _currentGameSegments[selectedSegmentIndex].MusicId;
    }

    if (AudioManager.instance.MusicIsPlaying) { // Если музыка играет - отключить
      AudioManager.instance.StopMusic(true);
    }
    AudioManager.instance.PlayMusic(musicClip, false); // Включить выбранную музыку

    TotalSegmentTime = _currentGameSegments[selectedSegmentIndex].Time; // Обновление времени сегментального таймера
    _timer = TotalSegmentTime; // Установка глобального таймера по времени сегмента

    _segmentIsLaunched = true; // Сегмент - запущен
  }

  public void EndGame () {
    AdMobAndroid.hideBanner(true); // Убрать рекламу

    GameEnded = true;
    GameStarted = false;

    GameContainer.SetActive(true);

    _giftSpriteNames = new string[0]; // Объявление спрайтов подарков
    _giftSpriteDescs = new string[0]; // Описание спрайтов подарков

    if (_levelIsPassed) { // Если уровень пройден
      // A rating of 0 or below means this level had not been passed before. Prizes are handed out
      // only on that first pass.
      if (LogHandler.instance.LevelRatings[_currentLevel.Id] <= 0) { // Если уровень пройден впервые
        _giftSpriteNames = new string[_currentLevel.PrizeIds.Count];
        _giftSpriteDescs = new string[_currentLevel.PrizeIds.Count];

        for (int i = 0; i < _currentLevel.PrizeIds.Count; i++) { // Выдача призов
          // Prize ids are offset by 100 from the CurrentBonuses slots. For example, prize id 103
          // adds to CurrentBonuses[3]. Every id must therefore be at least 100.
          LogHandler.instance.CurrentBonuses[_currentLevel.PrizeIds[i] - 100] += _currentLevel.PrizeCounts[i];
          LogHandler.instance.SaveCurrentBonuses(); // Сохраняем

          _giftSpriteNames[i] = DatabaseHandler.Instance.GetShopItemData(_currentLevel.PrizeIds[i]).IconName; // Иконка приза
          if (LogHandler.instance.LanguageInternationalFlag) { // Описание на английском
            _giftSpriteDescs[i] = DatabaseHandler.Instance.GetShopItemData(_currentLevel.PrizeIds[i]).Description;
          }
          else { // Описание на русском
            _giftSpriteDescs[i] = DatabaseHandler.Instance.GetShopItemData(_currentLevel.PrizeIds[i]).RuDescription;
          }
        }
      }

      // Кости
      if (_currentLevel.Id < 24 && LogHandler.instance.LevelRatings[_currentLevel.Id] <= 0 || _currentLevel.Id >= 24) {
        LogHandler.instance.BankBones += _bonesCounter; // Собранные батареи - в банк
        LogHandler.instance.SaveBankBones(); // Сохраняем банк батарей

        EndGamePopup.OnGiveBones(_bonesCounter); // Батареи за уровень
      }

      // Батареи
      int repIndex = 0; // Индекс этапа ремонта
      string batteryColor = string.Empty; // Цвет специальной батарейки


      // RepairStage holds ascending level bounds. The first bound above the current Id picks both
      // the repair slot and the colour of the special batteries. If Id is at or above
      // RepairStage[3], the index stays 0 and the colour stays empty.
      if (_currentLevel.Id < LogHandler.instance.RepairStage[0]) { // Этап ремонта и цвет батареек зависят от уровня
        repIndex = 0;
        batteryColor = "green"; 
      }
      else if (_currentLevel.Id < LogHandler.instance.RepairStage[1]) {
        repIndex = 1;
        batteryColor = "blue";
      }
      else if (_currentLevel.Id < LogHandler.instance.RepairStage[2]) {
        repIndex = 2;
        batteryColor = "violet";
      }
      else if (_currentLevel.Id < LogHandler.instance.RepairStage[3]) {
        repIndex = 3;
        batteryColor = "red";
      }

      LogHandler.instance.CurrentRepairCount[repIndex] += _specialBatteriesCount; // Специальные батарейки - в счет ремонта

      Dictionary<string, string> dict = new Dictionary<string, string>();
      dict.Add("lvl", _currentLevel.Id.ToString());
      dict.Add("count", _bonesCounter.ToString());
      dict.Add("batteryColor", "ordinary");
      dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
      FlurryHandler.instance.LogEvent("BatteryCollect", dict);
      dict.Clear();

      dict.Add("lvl", _currentLevel.Id.ToString());
      dict.Add("count", _specialBatteriesCount.ToString());
      dict.Add("batteryColor", batteryColor);
      dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
      FlurryHandler.instance.LogEvent("BatteryCollect", dict);

      LogHandler.instance.SaveCurrentRepairCount();

      // Levels 0 to 2 always give three stars. Later levels compare total play time (_timeCounter)
      // with the level's star times: at or under ThreeStarsTime gives 3, at or under TwoStarsTime
      // gives 2, anything else gives 1.
      if (_currentLevel.Id < 3) { // Первые уровни - всегда три звезды
        _levelRating = 3;
        // The stored rating is overwritten with this run's result, even if an earlier run rated
        // higher.
        LogHandler.instance.LevelRatings[_currentLevel.Id] = 3;
      }
      else {
        if (_timeCounter <= _currentLevel.ThreeStarsTime) { // Время трех звезд
          _levelRating = 3;
          LogHandler.instance.LevelRatings[_currentLevel.Id] = 3;
        }
        else if (_timeCounter <= _currentLevel.TwoStarsTime) { // Время двух звезд
          _levelRating = 2;
          LogHandler.instance.LevelRatings[_currentLevel.Id] = 2;
        }
        else { // Иначе - одна звезда
          _levelRating = 1;
          LogHandler.instance.LevelRatings[_currentLevel.Id] = 1;
        }
      }

      _openNextLevelFlag = true;
      for (int i = 0; i < LogHandler.instance.RepairStage.Length; i++) {
        // RepairStage[i] minus 1 is the last level of a repair stage. Finishing it does not unlock
        // the next level.
        if (_currentLevel.Id == (LogHandler.instance.RepairStage[i] - 1)) { // Последний уровень этапа ремонта - следующий не открываем
          _openNextLevelFlag = false;
          break;
        }
      }

      // In LevelRatings, -1 means locked and 0 means open but not yet passed. Only a locked next
      // level is unlocked here, so an existing rating is never reset. Index Id + 1 must exist in
      // the array.
      if (_openNextLevelFlag && LogHandler.instance.LevelRatings[_currentLevel.Id + 1] == -1) { // Открываем следующий уровень
        LogHandler.instance.LevelRatings[_currentLevel.Id + 1] = 0;
      }

      LogHandler.instance.SaveLevelRatings(); // Сохраняем рейтинги уровней

      LogHandler.instance.CollectedBones += _bonesCounter;
      LogHandler.instance.SaveCollectedBones(); // Сохраняем

      LogHandler.instance.TotalBones += _bonesCounter;
      LogHandler.instance.SaveTotalBones();

      CrackHandler.HideCrack();
      GameInterface.Deactivate();
      
      dict.Clear();

      dict.Add("lvl", _currentLevel.Id.ToString());
      dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
      dict.Add("fuelLeft", _currentFuel.ToString("#.##"));
      dict.Add("timeLeft", _levelTimer.ToString());
      dict.Add("stars", LogHandler.instance.LevelRatings[_currentLevel.Id].ToString());

      FlurryHandler.instance.LogEvent("win", dict);

      // The popup shows only if special batteries were collected and one of the repair stages at
      // or above this level is still unfinished (state 0).
      if (_specialBatteriesCount > 0 && (
          _currentLevel.Id < LogHandler.instance.RepairStage[0] && LogHandler.instance.RepairStagesStates[0] == 0 ||
          (_currentLevel.Id < LogHandler.instance.RepairStage[1] && LogHandler.instance.RepairStagesStates[1] == 0) ||
          (_currentLevel.Id < LogHandler.instance.RepairStage[2] && LogHandler.instance.RepairStagesStates[2] == 0) ||
          (_currentLevel.Id < LogHandler.instance.RepairStage[3] && LogHandler.instance.RepairStagesStates[3] == 0))) { // Если собраны специальные батарейки и ремонт этапа не завершен
        RepProgressPopup.Open(repIndex);
      }
      else if (!LogHandler.instance.IsRated) { // Если игра не оценена
        // && binds tighter than ||. The rate popup opens either after level 4 while level 5 is not
        // yet passed, or in every session whose count is divisible by 3, as long as it has not
        // been shown already.
        if (!LogHandler.instance.IsRateShown && _currentLevel.Id == 4 && LogHandler.instance.LevelRatings[5] <= 0 ||
          !LogHandler.instance.IsRateShown && LogHandler.instance.SessionsCount % 3 == 0) { // Оценка предлагается после 4-го уровня или каждую третью сессию
          RatePopup.Open();
        }
        else if (_giftSpriteNames.Length > 0) {
          // Only the first prize description is passed on. This branch runs only when at least one
          // prize icon exists.
          GiftsPopup.Init(_currentLevel.PrizeCounts, _giftSpriteNames, _openNextLevelFlag, _giftSpriteDescs[0]);
        }
        else {
          OpenEndGamePopup(_giftSpriteNames, null, _openNextLevelFlag);
        }
      }
      else {
        if (_giftSpriteNames.Length > 0) {
          GiftsPopup.Init(_currentLevel.PrizeCounts, _giftSpriteNames, _openNextLevelFlag, _giftSpriteDescs[0]);
        }
        else {
          OpenEndGamePopup(_giftSpriteNames, null, _openNextLevelFlag);
        }
      }
      
      AudioManager.instance.StopMusic(false);
      AudioManager.instance.PlayMusic(MusicClips.EndGame, false);
    }

    AudioManager.instance.StopWarningSFX(); // Убрать предупреждения
    
    SpawnerHandler.ClearSpaceObjects(); // Очистить сцену
    SpawnerHandler.StopSpawn(); // Остановить спавн
    SetMoveButtonActive(false);
    if (!_levelIsPassed) {
      Reset(); // Сброс уровня, если он не пройден
    }

    Belka.transform.parent.gameObject.SetActive(false);
  }

  public void ContinueGame () {
    StartCoroutine(WaitForCallback());
  }

  IEnumerator WaitForCallback () {
    if (!IsAR) {
      yield return new WaitForSeconds(1.5f);
    }
    else {
      yield return new WaitForSeconds(3f); // Ждет три секунды
    }
    CountdownPanel.Init(OnContinueGame); // Запуск отсчета
  }

  void OnContinueGame () {
    GameEnded = false; // Игра - не окончена

    if (_isFirstTry) { // Если попытка была первая
      _isFirstTry = false; // Теперь - не первая
    }

    // The flag is set while UnpauseGame runs, so the saved animator state is not restored on a
    // continue. It is cleared right after.
    _isReplaying = true; // Продолжение игры
    // Continuing adds half a base tank, capped at FuelCount. For example, with a tank of 100 and
    // 70 left, fuel becomes 100; with 20 left, it becomes 70.
    _currentFuel += FuelCount * 0.5f; // Добавляем половину бака
    if (_currentFuel > FuelCount) { // Не больше полного бака
      _currentFuel = FuelCount;
    }
    _asteroidHitCount = 0; // Сброс попаданий астероидов

    if (_currentLevel.LevelTime > 0) { // Если у уровня есть время
      _levelTimer = _currentLevel.LevelTime; // Таймер уровня - заново
    }

    GameInterface.OnTimerValueChanged(_currentLevel.LevelTime);
    GameInterface.OnLowFuelReset();
    GameInterface.OnLifeReset();

    PlayerLives++; // Добавляем жизнь
    // The cap of 3 matches the MaxPlayerLives set in Awake.
    if (PlayerLives > 3) {
      PlayerLives = 3;
    }
    GameInterface.InitializeLives(PlayerLives);

    Belka.gameObject.SetActive(true);

    Belka.ResetHit();
    Belka.FailTurnOn();
    UnpauseGame();
    _isReplaying = false;
    Belka.ResetHurt(true);

    // Music always resumes from the first segment.
    AudioManager.instance.PlayMusic((MusicClips) _currentGameSegments[0].MusicId, true); // Запуск музыки сегмента
  }
  
  void OpenEndGamePopup (string[] spriteNames, List<UISprite> cTrIcons, bool nextLevelFlag) { // Окно окончания игры
    EndGamePopup.Open(_currentLevel.Id, _levelIsPassed, _levelRating, _timeCounter, _bonesCounter, cTrIcons, _currentFuel, nextLevelFlag);
  }

  public void ShowGameOver (int causeIndex) {
    GameEnded = true; // Игра - окончена
    _levelIsPassed = false; // Уровень - провален
    _isGameOver = true; // Игра - окончена

    AudioManager.instance.StopMusic(false); // Остановка музыки
    AudioManager.instance.PlaySFX(SFXClips.GameOver);

    ResetCombo();
    if (_currentLevel.FuelSpeedMove > 0f) { // Если топливо тратится на движение
      GameInterface.OnLowFuelReset();
    }

    Debug.Log("CURRENT ENERGY " + LogHandler.instance.CurrentEnergy); // Лог количества энергии
    // Every game over costs one energy point, whatever the cause.
    LogHandler.instance.CurrentEnergy--; // Уменьшаем энергию
    LogHandler.instance.SaveCurrentEnergy(); // Сохраняем энергию
    Debug.Log("CURRENT ENERGY TIME: " + LogHandler.instance.EnergyTime);

    // The energy restore timer starts only when energy has dropped below 5 and no restore is
    // already running (EnergyTime below 0).
    if (LogHandler.instance.CurrentEnergy < 5 && LogHandler.instance.EnergyTime < 0) { // Запуск восстановления энергии
      LogHandler.instance.EnergyTime = LogHandler.instance.CurrentTime;
      LogHandler.instance.SaveEnergyTime();

      LogHandler.instance.ChangeEnergyTimersState(true); // Включение таймеров энергии
    }
    Debug.Log("CURRENT ENERGY " + LogHandler.instance.CurrentEnergy);

    Belka.ResetHurt(true);
    Belka.rigidbody.velocity = Vector3.zero; // Обнуление скорости
    Belka.rigidbody.isKinematic = true; // Кинематическое тело
    Belka.OnFail();

    GameContainer.SetActive(false); // Деактивация контейнера игры
    CrackHandler.HideCrack(); // Скрыть трещины

    string causeStr = string.Empty; // Причина проигрыша
    // Cause codes: 1 is lives, 2 fuel, 3 time, 4 a goal that can no longer be reached. Any other
    // value logs an empty reason.
    if (causeIndex == 1) { // Кончились жизни
      causeStr = "lives";
    }
    else if (causeIndex == 2) { // Кончилось топливо
      causeStr = "fuel";
    }
    else if (causeIndex == 3) { // Кончилось время
      causeStr = "time";
    }
    else if (causeIndex == 4) { // Не хватило комбо
      causeStr = "no combo";
    }

    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
    dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
    dict.Add("why", causeStr);
    FlurryHandler.instance.LogEvent("Lost", dict);

    if (causeIndex == 1) { // Если кончились жизни
      dict.Clear();
      dict.Add("lvl", LogHandler.instance.CurrentLevelId.ToString());
      dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
      FlurryHandler.instance.LogEvent("LivesEnd", dict);
    }

    StartCoroutine(OnShowGameOver(causeIndex));
  }

  IEnumerator OnShowGameOver (int causeIndex) {
    // The 3 s delay leaves time for the fail animation. _isGameOver stays true until the end of
    // this coroutine, and that keeps Update's gameplay block stopped.
    yield return new WaitForSeconds(3f); // Подожди...
    Belka.rigidbody.isKinematic = false;

    // On levels 0 and 1 a loss restarts the level at once, without the fail popup.
    if (_currentLevel.Id < 2) { // На первых уровнях - сразу перезапуск
      GameContainer.SetActive(false);
      DestroyLevelObjects();
      EndGame();
    }
    else {
      PauseGame();
      // The first argument is false for the time (3) and combo (4) causes and true for the others.
      FailGamePopup.Open(causeIndex == 4 || causeIndex == 3 ? false : true, causeIndex, _isFirstTry);
    }
    _isGameOver = false;
  }

  public void ActivateParlyz (string sName, float t) { // Паралич персонажа
    GameInterface.ActivateParlyzTimer(sName, t); // Таймер паралича на интерфейсе
  }

  public void ResetCamera () {
    if (CameraJoint != null) { // Если есть камера
      StartCoroutine(OnResetCamera(Belka.transform.forward, 0.5f)); // Поворачиваем камеру по направлению персонажа
    }
  }

  IEnumerator OnResetCamera (Vector3 forwardTo, float time) { // Плавный поворот камеры
    float t = 0f;
    Vector3 forwardFrom = CameraJoint.transform.forward; // Текущее направление камеры
    while (t < time) {
      CameraJoint.transform.forward = Vector3.Lerp(forwardFrom, forwardTo, t / time);
      t += Time.deltaTime;

      yield return null;
    }
  }

  public void Reset () {
    Debug.Log("RESET!");
    AdMobAndroid.hideBanner(false); // Показать рекламу

    Belka.gameObject.SetActive(true); // Активация игрока
    Belka.ResetHurt(false);
    Belka.ResetHit();
    CrackHandler.HideCrack();
    GameInterface.Deactivate();
    
    if (_isGTutorialLevel) {
      _gTutorialStep = 0;
      if (!IsAR) {
        LeftButton.IsDisabled = false;
        RightButton.IsDisabled = false;
        ForwardButton.IsDisabled = false;
        BackButton.IsDisabled = false;
        StopButton.IsDisabled = false;
      }
      GameInterface.ActivateResetCameraButton(true);
      GameInterface.ActivateTargetAimButton(true);
    }

    if (!IsAR && !CameraJoint.gameObject.activeSelf) {
      CameraJoint.gameObject.SetActive(true);
    }

    for (int i = 0; i < Scores.Length; i++) {
      Scores[i] = 0; // Обнуление очков
    }
    LevelBones = 0;
    _comboCount = 0; // Комбо - к нулю
    _isFirstTry = true; // Попытка - первая
    _currentCaughtBonesCount = 0;
    _specialBatteriesCount = 0; // Специальных батарей - нет

    for (int i = 0; i < _currentBoughtBonuses.Count; i++) {
      Destroy(_currentBoughtBonuses[i].gameObject); // Уничтожение купленных бонусов
    }
    _currentBoughtBonuses.Clear();

    for (int i = 0; i < _currentLevel.Scores.Length; i++) {
      if (_currentLevel.Scores[i] > 0) { // Для каждой цели уровня - обнуляем счет на интерфейсе
        GameInterface.OnScoreValueChanged(i, 0);
      }
    }

    GameInterface.DeactivateParlyzTimer(); // Отключаем таймер паралича
    ResetCombo();
    HintButton.SetActive(false); // Отключается кнопка подсказки
    if (!IsAR) {
      CameraSlider.ResetDrag();
    }

    _bonesCounter = 0;
    _touchTimer = 0f;
    _asteroidHitCount = 0;
    _timeCounter = 0f;
    if (_currentLevel.LevelTime > 0) {
      _levelTimer = _currentLevel.LevelTime;
    }

    _bonuses = LogHandler.instance.Bonuses;

    _additionalFuelFlag = false;
    _additionalFuelCount = 0f;
    _startShopIsInitialized = false;

    RemoveBonuses();
    OnHintClose();

    // The timer list is replaced before the deactivations below run. Every pending bonus is then
    // switched off exactly once, and the action list is cleared afterwards.
    _bonusActionTimers = new List<float>(); // Заново инициализируем таймеры бонусов

    // All remaining deactivations run here, even for bonuses whose time has not run out.
    for (int i = 0; i < _deactivateBonusActions.Count; i++) {
      if (_deactivateBonusActions[i] != null) {
        _deactivateBonusActions[i]();
      }
    }
    _deactivateBonusActions.Clear();

    Belka.StopParlyz(); // Останавливаем паралич
    // The body is made non-kinematic first so the velocity resets apply. It is then made kinematic
    // again before being moved back to the start position.
    Belka.rigidbody.isKinematic = false;
    Belka.rigidbody.velocity = Vector3.zero;
    Belka.rigidbody.angularVelocity = Vector3.zero;
    Belka.transform.localPosition = Vector3.zero;
    Belka.transform.localRotation = Quaternion.identity;
    Belka.rigidbody.isKinematic = true;
    Belka.transform.localPosition = _belkaInitialPosition;
    Belka.SetIdle();
    Belka.FailTurnOn();

    if (CameraJoint != null) {
      CameraJoint.transform.eulerAngles = Vector3.zero; // Сброс поворота камеры
    }

    LeftJoystick.Reset();
    RightJoystick.Reset();

    LeftJoystick.gameObject.SetActive(false);
    RightJoystick.gameObject.SetActive(false);

    if (!IsAR) {
      LeftButton.Reset();
      RightButton.Reset();
      ForwardButton.Reset();
      BackButton.Reset();
    }

    PlayerLives = MaxPlayerLives;
    AudioManager.instance.StopSFX();
    SpawnerHandler.ClearSpaceObjects();
    SpawnerHandler.StopSpawn();
    _currentFuel = FuelCount;
    _fuelCounter = 0f;
    _portalOpenedFlag = false;

    _targetAimPortal = false;
    _nearestTargetAimFlag = true;

    GameInterface.ActivateBatteryTargetIcon(true);

    _isHintHighlighted = false;
    _hintHighlightTimer = 0f;
    GameInterface.HighlightTargetAimButton(false);
    GameInterface.HighlightForwardButton(false);

    SetMoveButtonActive(false);
    LoadLevelObjects(); // Загрузка объектов уровней

    if (_currentLevel.RotateArea == 1) {
      LevelGridController.TurnRotationOffImmediately();
    }
  }

  public void OnReplay () {
    _isReplaying = true; // Повтор уровня
    _levelIsPassed = false; // Уровень НЕ пройден
    UnpauseGame();
    DestroyLevelObjects(); // Объекты уровня - уничтожены
    EndGame(); // Игра окончена
    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("lvl", _currentLevel.Id.ToString());
    dict.Add("mode", !LogHandler.instance.IsARGameMode ? "standard" : "ar");
    FlurryHandler.instance.LogEvent("RepeatGame", dict);

    if (_currentLevel.Id > _fromShopId) {
      if (_currentLevel.CoinBonusCount > 0 || _currentLevel.BoneBonusCount > 0) { // Если есть бонусы за монеты или кости
        StartShopHandler.Initialize(_currentLevel.Id, _currentLevel.BoneBonusCount, _currentLevel.CoinBonusCount);
      }
      else {
        StartGame(null, null);
      }
    }
    else {
      StartGame(null, null);
    }
  }

  public void StartGame (List<ShopItemType> boneItems, List<ShopItemType> coinItems, int showId = -1) {
    if (!GameStarted) {
      AdMobAndroid.hideBanner(false);
      Belka.transform.parent.gameObject.SetActive(true); // Контейнер персонажа - активен

      TargetChosen = true; // Цель выбрана

      if (coinItems != null && coinItems.Count > 0) { // Если выбраны бонусы за монеты
        GameInterface.ActivateChosenBonuses(coinItems, showId);
      }
      else {
        _withActiveBonuses = false;
      }

      if (boneItems != null && boneItems.Count > 0) { // Если выбраны бонусы за кости
        LoadBonusObjects(boneItems); // То подгружаем их объекты
      }

      if (!_isGTutorialLevel) {
        if (_isReplaying) {
          Belka.SetSoaring();
        }
        else {
          Belka.SetFlying(true); // Подлетай
        }
      }
      else {
        OnNextGravityTutorialStep(); // Следующий шаг гравитационного обучения
      }

      // The start line plays with a chance of 1 in 3.
      if (UnityEngine.Random.Range(0, 3) == 0) { // С вероятностью 1/3 звучит реплика персонажа
        AudioManager.instance.PlayCharacterClip(CharacterClips.StartGame);
      }

      EndGamePopup.Close();

      if (IsAR) {
        RightJoystick.gameObject.SetActive(true);
      }

      AppearLevelObjects();
      SetGravityAsteroids();

      if (_currentLevel.LevelTime > 0) {
        _levelTimer = _currentLevel.LevelTime; // Таймер - инициализация
      }

      GameEnded = false; // Игра - не окончена
      _isReplaying = false;
    }
  }

  public void SetMoveButtonActive (bool state) {
    if (state) {
      ResetButton.SetActive(true);
      GameContainer.SetActive(true);
      if (IsAR) {
        LeftJoystick.gameObject.SetActive(true);
        RightJoystick.gameObject.SetActive(true);
      }
      GameInterface.InitBonuses();
      GameInterface.InitializeScore(_currentLevel.Scores); // Инициализация целей уровня
      GameInterface.InitializeLives(PlayerLives);

      if (_currentLevel.LevelTime > 0) {
        GameInterface.InitializeTimer(_currentLevel.LevelTime); // Таймер уровня
      }

      // The fuel bar appears from level Id 6 on, and only when movement costs fuel.
      if (_currentLevel.Id > 5 && _currentLevel.FuelSpeedMove > 0f) { // Полоска топлива - с 6-го уровня, если топливо тратится на движение
        if (_additionalFuelFlag) {
          GameInterface.InitializeAdditionalFuel();
        }
        else {
          GameInterface.InitializeFuel();
        }
      }

      if (IsAR) {
        JoystickHints[0].Init(false); // Подсказки джойстиков
        JoystickHints[1].Init(false);
      }
      else if (_currentLevel.Id < 3) {
        JoystickHints[0].Init(false);
        SliderHint.Init(false);
      }

      LaunchNewSegment();

      Belka.rigidbody.isKinematic = false;
      SpawnerHandler.SetFrameActive(true);

      if (!_isGTutorialLevel) {
        foreach (VectorLine line in _distanceLines) { // Показываем линии до костей
          line.vectorObject.SetActive(true); // Активация!
        }
      }

      if (_isTutorialLevel || _isGTutorialLevel) {
        LeftJoystick.gameObject.SetActive(false);
      }

      if (_isGTutorialLevel) {
        OnNextGravityTutorialStep(); // Следующий шаг гравитационного обучения
      }

      GameStarted = true; // Игра запущена
    }
    else {
      ResetButton.SetActive(false);
      GameContainer.SetActive(false);
      SpawnerHandler.StopSpawn();
      SpawnerHandler.SetFrameActive(false);
      GameStarted = false; // Игра не запущена
    }
  }

  public void SetBelkaMovingActive (bool state, bool isLeft) {
    if (isLeft) {
      _joystickPressedFlags[0] = state; // Состояние левого
    }
    else {
      _joystickPressedFlags[1] = state; // Состояние правого
    }

    if (_joystickPressedFlags[0] || _joystickPressedFlags[1]) { // Нажат хотя бы один
      // While both controls are held, the emitters are not restarted. They stop only once both are
      // released.
      if (!(_joystickPressedFlags[0] && _joystickPressedFlags[1])) { // Но не оба
        Belka.LeftEmitter.particleSystem.Play(); // Запуск эмиттеров
        Belka.RightEmitter.particleSystem.Play();
      }
    }
    else if (!_joystickPressedFlags[0] && !_joystickPressedFlags[1]) {
      Belka.LeftEmitter.particleSystem.Stop(); // Остановка эмиттеров
      Belka.RightEmitter.particleSystem.Stop();

      Belka.IsMoving = false;
    }
  }

  public void CatchBone (GameObject b, BatteryType t, bool isMoving) {
    Belka.OnBoneCaught(); // Персонаж поймал кость

    _isHintHighlighted = false;
    _hintHighlightTimer = 0f;
    GameInterface.HighlightTargetAimButton(false);
    GameInterface.HighlightForwardButton(false);

    if (_isGTutorialLevel && _gTutorialStep == 2) { // Шаг гравитационного обучения
      OnNextGravityTutorialStep();
    }

    if (t != BatteryType.SIMPLE) { // Если специальные батарейки
      _specialBatteriesCount++;
    }

    // Combos only count from level Id 17 on.
    if (_currentLevel.Id > 16) { // Комбо - с 17-го уровня
      _comboCounter++;
      // The first battery of a run sets the counter to 1 and shows no combo. From the second one
      // on, the interface gets counter minus 1, so 2 shows as 1, 3 as 2, and so on.
      if (_comboCounter > 1) {
        GameInterface.OnComboChanged(_comboCounter - 1); // Оповещение о комбо на интерфейсе
        if (_comboCounter == 2) { // Новое комбо
          // _comboCount counts how many separate combos were started. It increases only when a run
          // reaches its second battery.
          _comboCount++;
        }
      }
    }
    else {
      // Before level 17 the combo never grows, so every catch scores exactly ScoreMultiplier.
      _comboCounter = 1; // В противном случае - константен.
    }

    if (_currentLevel.Scores[(int) ScoreType.BONES] > 0) { // Если есть цель по костям
      // Each catch adds multiplier times combo. For example, multiplier 2 on the third battery in
      // a row (combo 3) adds 6.
      Scores[(int) ScoreType.BONES] += ScoreMultiplier * _comboCounter;
      GameInterface.OnScoreValueChanged((int) ScoreType.BONES, Scores[(int) ScoreType.BONES]);
      if (!_portalOpenedFlag && CheckAims()) { // Если цели выполнены - открываем портал
        OpenPortal();
      }
      else if (!_portalOpenedFlag && Scores[(int) ScoreType.BONES] < BonesToCatch && _currentBones.Count == 1) { // Если костей для выполнения цели не осталось
        ShowGameOver(4);
      }
    }

    if (_currentLevel.Scores[(int) ScoreType.COMBOS] > 0) { // Цель по двойным комбо
      if (_comboCounter == 2) {
        Scores[(int) ScoreType.COMBOS]++;
        GameInterface.OnScoreValueChanged((int) ScoreType.COMBOS, Scores[(int) ScoreType.COMBOS]); // Интерфейс на обновление счета
      }
      if (!_portalOpenedFlag && CheckAims()) {
        OpenPortal();
      }
      else if (!_portalOpenedFlag && Scores[(int) ScoreType.COMBOS] < _currentLevel.Scores[(int) ScoreType.COMBOS] && _currentBones.Count == 1) {
        ShowGameOver(4);
      }
    }

    if (_currentLevel.Scores[(int) ScoreType.TRIPLE_COMBOS] > 0) { // Цель по тройным комбо
      if (_comboCounter == 3) {
        Scores[(int) ScoreType.TRIPLE_COMBOS]++;
        GameInterface.OnScoreValueChanged((int) ScoreType.TRIPLE_COMBOS, Scores[(int) ScoreType.TRIPLE_COMBOS]);
      }
      if (!_portalOpenedFlag && CheckAims()) {
        OpenPortal();
      }
      else if (!_portalOpenedFlag && Scores[(int) ScoreType.TRIPLE_COMBOS] < _currentLevel.Scores[(int) ScoreType.TRIPLE_COMBOS] && _currentBones.Count == 1) {
        ShowGameOver(4);
      }
    }

    _bonesCounter += ScoreMultiplier * _comboCounter;

    _currentFuel += FuelForBone; // Топливо за кость
    if (_additionalFuelFlag) { // С дополнительным баком - максимум больше
      if (_currentFuel > _currentLevel.FuelCount + _additionalFuelCount)
        _currentFuel = _currentLevel.FuelCount + _additionalFuelCount;
    }
    else {
      if (_currentFuel > _currentLevel.FuelCount)
        _currentFuel = _currentLevel.FuelCount;
    }

    _noCameraBonesCounter++;

    // The index must be read before Remove. For level bones, _distanceLines is kept parallel to
    // _currentBones, so the same index selects this bone's line. A spawner's bone, moving or still
    // held in a paused wave, is not in the list.
    int index = _currentBones.IndexOf(b);
    _currentBones.Remove(b);

    SpaceObjectScript sos = b.GetComponent<SpaceObjectScript>();
    _levelObjects.Remove(sos);

    if (isMoving || index < 0) {
      SpawnerHandler.DeleteBone(b);
    }
    else { // Кость уровня - удаляем ее линию
      Destroy(_distanceLines[index].vectorObject);
      _distanceLines.Remove(_distanceLines[index]);
    }

    if (_magnetFlag) { // Если магнит активен - выбираем следующую кость
      ChooseBoneForMagnet();
    }

    _nearestTargetAimFlag = true;
    if (_currentBones.Count == 0) {
      // With all batteries caught, the aim button switches to the portal.
      GameInterface.ActivateBatteryTargetIcon(false); // Все кости собраны
      _targetAimPortal = true;
    }
  }

  bool CheckAims () {
    for (int i = 0; i < Scores.Length; i++) {
      // Goals with a target of 0 or below are not required.
      if (_currentLevel.Scores[i] > 0 && Scores[i] < _currentLevel.Scores[i]) // Если цель не выполнена
        return false; 
    }

    return true;
  }

  public void OpenPortal () {
    List<Vector3> points;
    Vector3 direction;
    VectorLine line;

    foreach (PortalScript ps in _levelPortals) { // Открываем порталы
      ps.gameObject.SetActive(true);
      ps.Appear();

      points = new List<Vector3>();
      direction = new Vector3( // Шаг от персонажа к порталу
                      (ps.transform.position.x - Belka.MainCollider.transform.position.x) / 10f,
                      (ps.transform.position.y - Belka.MainCollider.transform.position.y) / 10f,
                      (ps.transform.position.z - Belka.MainCollider.transform.position.z) / 10f
                  );

      for (int j = 0; j < 10; j++) {
        points.Add(Belka.MainCollider.transform.position + j * direction);
      }

      line = new VectorLine("DistanceLine", points.ToArray(), PortalLineMaterial, 20f, LineType.Discrete); // Линия до портала
      line.vectorObject.transform.parent = Belka.transform.parent;
      line.Draw3D();
      _portalLines.Add(line);
    }

    // On levels below 5, a hint points to the teleport.
    if (_currentLevel.Id < 5) { // На первых уровнях - подсказка
      OnHintChange(string.Empty, false);
      string message;
      if (LogHandler.instance.LanguageInternationalFlag) {
        message = "Now fly into the teleport";
      }
      else {
        message = "Теперь залети в телепорт";
      }
      OnMiniHintChange(message);
    }

    _portalOpenedFlag = true;
  }

  public void OnEnteredPortal (GameObject go) {
    // This stops the portal from being entered twice, or being entered after a loss.
    if (!_isGameOver && !_levelIsPassed) {
      _levelIsPassed = true;

      Belka.rigidbody.velocity = Vector3.zero;
      Belka.Teleport();
      Belka.ResetHurt(false);
      AudioManager.instance.StopWarningSFX();

      foreach (VectorLine pLine in _portalLines) {
        Destroy(pLine.vectorObject); // Удаляем линии до портала
      }
      _portalLines.Clear();

      foreach (VectorLine vLine in _distanceLines) {
        Destroy(vLine.vectorObject); // Удаляем линии до костей
      }
      _distanceLines.Clear();

      GameContainer.SetActive(false);
      CrackHandler.HideCrack();

      StartCoroutine(OnTeleport());
    }
  }

  IEnumerator OnTeleport () {
    // The 4 s wait matches the teleport animation, and level objects are destroyed only after it.
    yield return new WaitForSeconds(4f); // Ожидание анимации телепорта
    DestroyLevelObjects();
    EndGame();
    if (_isGTutorialLevel && _gTutorialStep == 2) { // Шаг гравитационного обучения
      OnNextGravityTutorialStep();
    }
  }

  public void OnBorderTouched () {
    if (_currentLevel.Id >= 26) { // С 26-го уровня
      // From level 26 on, touching the border has a 5% chance to spawn a rocket.
      if (UnityEngine.Random.Range(0f, 1f) < 0.05f) { // С вероятностью 5%
        SpawnerHandler.SpawnRocket(); // Спавним ракету
      }
    }
  }

  public void OnAsteroidHit () {
    if (!_isGameOver) {
      _asteroidHitCount++; // Счетчик попаданий астероидов
      // Every fifth asteroid hit costs a life and resets the hit count.
      if (_asteroidHitCount == 5) { // На пятом попадании - теряется жизнь
        CrackHandler.HideCrack();
        _asteroidHitCount = 0;
        DecreaseLives(1);
      }
      else {
        // The life icon shows the remaining share. For example, after 2 hits it shows 1 - 2/5 =
        // 0.6.
        GameInterface.OnLivesValueDecreasedPartly(1f - (_asteroidHitCount / 5f));
        CrackHandler.ChangeCrackState(_asteroidHitCount);
      }
    }
  }

  public void CreateBones () {
    // The loop fills up to _currentBonesCount. Each new bone gets a line appended at the same
    // index, which keeps _distanceLines parallel to _currentBones.
    while (_currentBones.Count < _currentBonesCount) { // Создаем кости
      // The ranges are local to the grid. Batteries appear inside the grid box.
      Vector3 position = new Vector3( // Случайная позиция на сетке
                             UnityEngine.Random.Range(-0.8f, 0.8f),
                             UnityEngine.Random.Range(0.02f, 1.98f),
                             UnityEngine.Random.Range(-0.4f, 2.4f)
                         );

      GameObject bone = Instantiate(SimpleBonePrefab, Vector3.zero, Quaternion.identity) as GameObject;
      bone.transform.parent = GridHandler.transform;
      bone.transform.localPosition = position;

      bone.GetComponent<BoneScript>().Init();

      if (_scoreMultiplierFlag) { // Если активен множитель очков
        bone.GetComponent<BoneScript>().OnScoreMultiplierActivated(ScoreMultiplier);
      }

      if (_magnetFlag) { // Если флаг магнита взведен
        int powerLevel; LogHandler.instance.CurrentBonusUpgrades.TryGetValue(ShopItemType.MAGNETUPDATE_POWER, out powerLevel);
        // The strength is 1 + the upgrade level. When the upgrade is missing, TryGetValue leaves
        // powerLevel at 0, which gives strength 1.
        bone.GetComponent<BoneScript>().OnMagnetSwitchedState(true, 2 + powerLevel - 1);
      }
      else if (_antiMagnetFlag) {
        bone.GetComponent<BoneScript>().OnAntiMagnetSwitchedState(true);
      }

      List<Vector3> points = new List<Vector3>();
      Vector3 direction = new Vector3( // Шаг от персонажа к кости
                              (bone.transform.position.x - Belka.MainCollider.transform.position.x) / 10f,
                              (bone.transform.position.y - Belka.MainCollider.transform.position.y) / 10f,
                              (bone.transform.position.z - Belka.MainCollider.transform.position.z) / 10f
                          );

      for (int j = 0; j < 10; j++) {
        points.Add(Belka.MainCollider.transform.position + j * direction);
      }

      VectorLine line = new VectorLine("DistanceLine", points.ToArray(), DistanceLineMaterial, 20f, LineType.Discrete); // Линия до кости
      line.vectorObject.transform.parent = Belka.transform.parent;
      line.Draw3D();

      AudioManager.instance.PlaySFX(SFXClips.AppearBone);

      _distanceLines.Add(line);
      _currentBones.Add(bone);
    }
  }

  public void CreateBonuses () {
    while (_currentBonuses.Count < _currentBonusesCount) { // Создаем бонусы
      Vector3 position = new Vector3( // Случайная позиция на сетке
                             UnityEngine.Random.Range(-0.8f, 0.8f),
                             UnityEngine.Random.Range(0.02f, 1.98f),
                             UnityEngine.Random.Range(-0.4f, 2.4f)
                         );

      // A random int is used as the dictionary key. This assumes the bonus prefab ids run from 0
      // to Count - 1 with no gaps, otherwise the lookup throws.
      GameObject spaceObject = Instantiate(_availableBonuses[UnityEngine.Random.Range(0, _availableBonuses.Count)], Vector3.zero, Quaternion.identity) as GameObject;
      spaceObject.transform.parent = GridHandler.transform;
      spaceObject.transform.localPosition = position;

      spaceObject.GetComponent<SpaceObjectScript>().Teleport(BonusTeleportTime);

      AudioManager.instance.PlaySFX(SFXClips.AppearBonus);
      _currentBonuses.Add(spaceObject);
    }
  }

  public void RemoveBonuses () { // Удаление бонусов
    for (int i = 0; i < _currentBonuses.Count; i++) {
      _currentBonuses[i].GetComponent<BonusScript>().DestroySpaceObject();
    }
    _currentBonuses.Clear();
  }

  public void IncreaseSpeed () {
    Belka.IncreaseSpeed();
  }

  public void DecreaseSpeed () {
    Belka.DecreaseSpeed();
  }

  public void ChangeBonesCount (int c) {
    _currentBonesCount = c;
  }

  public void DecreaseLives (int c) {
    PlayerLives -= c;
    _asteroidHitCount = 0;
    if (PlayerLives <= 0) { // Жизни кончились
      GameInterface.OnLivesValueDecreased(0);
      Belka.OnEndGame();

      // The end-of-game line plays with a chance of 1 in 2.
      if (UnityEngine.Random.Range(0, 2) == 0) { // С вероятностью 1/2 звучит реплика персонажа
        AudioManager.instance.PlayCharacterClip(CharacterClips.EndGame);
      }

      ShowGameOver(1);
    }
    else {
      AudioManager.instance.PlayCharacterClip(CharacterClips.Hurt);

      GameInterface.OnLivesValueDecreased(PlayerLives);
    }
  }

  public void IncreaseLives (int c) {
    PlayerLives += c;
    if (PlayerLives > MaxPlayerLives) {
      PlayerLives = MaxPlayerLives; // Не больше максимума
    }
    GameInterface.OnLivesValueIncreased(PlayerLives);
  }

  void ActivateGetBoneActivity () {
    _getBoneActivatedFlag = true;
    GetBoneTimer.gameObject.SetActive(true);
    GetBoneTimer.ActivateTimer(_getBoneTime, ResetGetBoneActivity);
  }

  void DeactivateGetBoneActivity () {
    _getBoneActivatedFlag = false;
    GetBoneTimer.StopTimer();
    GetBoneTimer.gameObject.SetActive(false);
  }

  void ResetGetBoneActivity () {
    DecreaseLives(1);
    // This relies on _distanceLines being parallel to _currentBones, index for index.
    for (int i = 0; i < _currentBones.Count; i++) { // Удаляем текущие кости и их линии
      _currentBones[i].GetComponent<BoneScript>().DestroySpaceObject();
      Destroy(_distanceLines[i].vectorObject);
    }
    _currentBones.Clear();
    _distanceLines.Clear();
    if (_teleportBonesFlag) {
      CreateBones();
    }
    // The timer re-arms itself, so the penalty repeats every _getBoneTime seconds until it is
    // stopped.
    GetBoneTimer.ActivateTimer(_getBoneTime, ResetGetBoneActivity);
  }

  public void DeleteBonusObject (bool isMoving, GameObject b) {
    if (isMoving) {
      SpawnerHandler.DeleteBonusObject(b);
    }
  }

  public void ConsumeBonusObject (bool isMoving, GameObject b) {
    // A spawner's bonus, moving or still held in a paused wave, is used up like a level bonus.
    if (isMoving || !b.GetComponent<SpaceObjectScript>().IsLevelObject) { // Движущийся бонус удаляет спавнер
      SpawnerHandler.DeleteBonusObject(b);
      Destroy(b);
    }
    else { // Иначе - ищем бонус уровня
      for (int i = 0; i < _levelBonuses.Count; i++) {
        if (_levelBonuses[i].gameObject.Equals(b)) {
          Destroy(_levelBonuses[i].gameObject);
          _levelBonuses.RemoveAt(i);
          break;
        }
      }
    }

    AudioManager.instance.PlaySFX(SFXClips.CatchBonus);

    LogHandler.instance.TotalBonuses++;
    LogHandler.instance.SaveTotalBonuses();

    _bonusTimer = BonusTeleportTime;
    _bonusAppearFlag = false;
  }

  public void DeleteBone (GameObject b) {
    SpawnerHandler.DeleteBone(b);
  }

  public void DeleteAsteroid (GameObject a) {
    SpawnerHandler.DeleteAsteroid(a);
  }

  public void DeleteCrystal (GameObject a) {
    SpawnerHandler.DeleteCrystal(a);
  }

  public void DeleteBomb (GameObject a) {
    SpawnerHandler.DeleteBomb(a);
    _levelObjects.Remove(a.GetComponent<SpaceObjectScript>());
  }

  public void DeleteRocket (GameObject a) {
    SpawnerHandler.DeleteRocket(a);
    _levelObjects.Remove(a.GetComponent<SpaceObjectScript>());
  }

  public void OnBonusPressed (GameObject go, ShopItemType item, int count) {
    if (!LogHandler.instance.IsARGameMode) {
      GameInterface.DisableTutFg();
    }

    switch (item) {
      case ShopItemType.BALLOONS:
        ActivateBalloons();
        break;

      case ShopItemType.HYPERBOMB:
        break;

      case ShopItemType.MAGNET:
        ActivateMagnet();
        break;

      case ShopItemType.SCOREMULTIPLIER:
        ActivateScoreMultiplier();
        break;

      case ShopItemType.SHIELD:
        ActivateShield();
        break;

      case ShopItemType.SLOWMO:
        break;

      case ShopItemType.SPEEDBOOSTER:
        ActivateBelkaSpeedChanger(2f);
        break;

      case ShopItemType.SPEEDSLOWER:
        ActivateBelkaSpeedChanger(0.5f);
        break;

      case ShopItemType.ANTIGRAVITY:
        ActivateAntiGravity();
        break;
    }
  }

  public void OnPauseButtonPressed () {
    AdMobAndroid.hideBanner(true);

    _pauseMenuPanelFlag = true; // Открыта панель паузы
    PausePanel.Appear();
    PauseGame();
  }

  public void OnResetButtonPressed () {
    _pauseMenuPanelFlag = false; // Панель паузы закрыта
    PausePanel.Disappear(); 
    UnpauseGame();
    DestroyLevelObjects();
    Belka.OnEndGame();
    SpawnerHandler.ClearSpaceObjects(); // Очищение объектов пространства
    SpawnerHandler.StopSpawn(); // Остановка спавна
    SetMoveButtonActive(false);
    Reset();
    Belka.StopParlyz();
    TargetChosen = false;
    OnReplay();
    Debug.Log("SPACE OBJECTS: " + SpawnerHandler.GetExistingSpaceObjectsCount().ToString());
  }

  public void OnContinueGameButtonPressed () {
    AdMobAndroid.hideBanner(false);

    _pauseMenuPanelFlag = false;
    PausePanel.Disappear(); // Скрыть панель паузы
    UnpauseGame();
  }

  public void OnSettingsButtonPressed () {
    PausePanel.Disappear();
    SettingsPanelHandler.Open(OnSettingsPanelClose);
  }

  void OnSettingsPanelClose () {
    PausePanel.Appear();
  }

  public void ResetTouchTimer () {
    _touchTimer = 0f;
  }

  public void StartBlownUpCounter () {
    _blownUpCounter = 0;
  }

  public void IncreaseBlownUpCounter () {
    _blownUpCounter++;
  }

  public void CheckBonusesAchievement (ShopItemType type) {
    int index = _bonuses.FindIndex(x => x == type);
    if (index != -1) {
      _bonuses.RemoveAt(index);
    }
  }

  void OnNextTutorialStep () {
    switch (_tutorialStep) {
      case 0:
        GameInterface.InitializeScore(_currentLevel.Scores);
        StopButton.transform.parent.gameObject.SetActive(false);

        if (LogHandler.instance.LanguageInternationalFlag) {
          OnHintChange("Slide the screen to turn camera", true);
        }
        else {
          OnHintChange("Проведите несколько раз пальцем по экрану, так вы измените угол обзора", true);
        }

        if (LogHandler.instance.LanguageInternationalFlag) {
          SliderHint.Init(false);
        }
        else {
          SliderHint.Init(false);
        }
        break;

      case 1:
        GameInterface.OnScoreValueChanged(3, 0);

        if (LogHandler.instance.LanguageInternationalFlag) {
          OnHintChange("Press control buttons to move", true);
        }
        else {
          OnHintChange("Нажимайте на стрелки, чтобы перемещаться", true);
        }

        StopButton.transform.parent.gameObject.SetActive(true);

        SliderHint.Stop();
        if (LogHandler.instance.LanguageInternationalFlag) {
          JoystickHints[0].Init(false);
        }
        else {
          JoystickHints[0].Init(false);
        }
        GameInterface.OnNextFirstTutStep();
        break;

      case 2:
        GameInterface.InitializeScore(3, 3);

        if (LogHandler.instance.LanguageInternationalFlag) {
          OnHintChange("Start moving, then press the red button to stop", true, 3);
        }
        else {
          OnHintChange("Начните движение, затем остановитесь, нажав на кнопку СТОП", true, 3);
        }
        GameInterface.OnNextSecTutStep(false);
        break;

      case 3: // Обучение завершено
        _levelIsPassed = true;
        EndGame();
        break;
    }
  }

  void ShowSecTutorial () {
    _tutorialStep++;
    if (_tutorialStep == 1) {
      if (LogHandler.instance.LanguageInternationalFlag) {
        OnHintChange("Fixik flies towards the direction of the camera. To change the flight direction slide your finger at the right side of the screen.", true);
      }
      else {
        OnHintChange("Фиксик летит в ту сторону, куда смотрит камера. Чтобы изменить направление полёта, проведи пальцем в правой части экрана.", true);
      }
      JoystickHints[0].Stop();
      SliderHint.Init(true);
    }
    else if (_tutorialStep == 2) {
      SliderHint.Stop();
      if (LogHandler.instance.LanguageInternationalFlag) {
        OnHintChange("Now aim the camera at the battery and fly towards it using control arrows!", true);
      }
      else {
        OnHintChange("Теперь наведи камеру на батарейку и, пользуясь стрелками управления джойстика слева, долети до неё!", true);
      }
      _isSecTutLevel = false;
    }
  }

  void OnNextGravityTutorialStep () {
    switch (_gTutorialStep) {
      case 0:
        StopButton.transform.parent.gameObject.SetActive(false);
        GameInterface.ActivateResetCameraButton(false);
        GameInterface.ActivateTargetAimButton(false);

        if (LogHandler.instance.LanguageInternationalFlag) {
          OnMiniHintChange("Choose the trajectory of the flight so the two batteries are on one line in front of the fixie");
        }
        else {
          OnMiniHintChange("Выбери траекторию полета, чтобы 2 батарейки были на одной линии перед фиксиком");
        }

        CameraJoint.ObjectToFollow = LevelGridController.transform.parent;
        CameraJoint.Distance = 2f;
        CameraJoint.transform.localEulerAngles = Vector3.up * 90f;
        _gTutorialStep++;
        break;

      case 1:
        List<Vector3> points = new List<Vector3>();

        Vector3 lineStart = Belka.MainCollider.transform.position + Vector3.up * 75f;

        Vector3 step = new Vector3(
                           (_currentBones[0].transform.position.x - lineStart.x) / 10f,
                           (_currentBones[0].transform.position.y - lineStart.y) / 10f,
                           (_currentBones[0].transform.position.z - lineStart.z) / 10f
                       );

        for (int i = 0; i < 12; i++) {
          points.Add(lineStart + i * step);
        }

        VectorLine line = new VectorLine("DistanceLine", points.ToArray(), DistanceLineMaterial, 10f, LineType.Continuous);
        line.vectorObject.transform.parent = Belka.transform.parent;
        line.Draw3D();
        _gTutorialLine = line;
        Belka.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;

        StartCoroutine(WaitToFly(2f));
        break;

      case 2:
        ForwardButton.IsDisabled = true;

        if (LogHandler.instance.LanguageInternationalFlag) {
          OnMiniHintChange("Now release the button. To start combo you must not control the fixie!");
        }
        else {
          OnMiniHintChange("Теперь отпусти кнопку. Чтобы получить комбо, ты не должен корректировать движение фиксика между собираемыми батарейками!");
        }
        _gTutorialStep++;
        break;

      case 3:
        if (LogHandler.instance.LanguageInternationalFlag) {
          OnMiniHintChange("Catch as much batteries in a row as you can without touching the controls. COMBO will be increasing and you will get bigger score");
        }
        else {
          OnMiniHintChange("Собирай подряд как можно больше батареек, не трогая управление после первой косточки – COMBO растет, и ты получишь еще больше батареек.");
        }
        break;

      case 4:
        _levelIsPassed = true;
        EndGame();
        break;
    }
  }

  IEnumerator WaitToFly (float time) {
    yield return new WaitForSeconds(time);
    Debug.Log("FLY");
    StopButton.transform.parent.gameObject.SetActive(true);
    StopButton.IsDisabled = true;
    LeftButton.IsDisabled = true;
    RightButton.IsDisabled = true;
    BackButton.IsDisabled = true;

    if (LogHandler.instance.LanguageInternationalFlag) {
      OnMiniHintChange("Gain speed to catch batteries");
    }
    else {
      OnMiniHintChange("Набери скорость, чтобы собрать батарейки");
    }
    CameraJoint.ObjectToFollow = Belka.MainCollider.transform;
    CameraJoint.Distance = 1.05f;
    CameraJoint.transform.localEulerAngles = Vector3.zero;
    CameraSlider.gameObject.SetActive(false);

    Destroy(_gTutorialLine.vectorObject);
    _gTutorialLine = null;
    _gTutorialStep++;
  }

  void OnHintChange (string s, bool isFirst, int bonesCount = 0) {
    _lastHint = s;
    if (isFirst) {
      HintPopup.Init(_currentLevel.Id, s, _currentLevel.IconIds.Count != 0 ? _currentLevel.IconIds[0] : -1, _currentLevel.Scores, bonesCount);
    }
    PauseGame();
  }

  void OnMiniHintChange (string s) {
    _lastHint = s;
    MiniHintPopup.Init(s);
    PauseGame();
  }

  public void OnHintClose () {
    // && binds tighter than ||. In AR, closing a hint unpauses only once a target is chosen.
    if (IsAR && TargetChosen || !IsAR) {
      UnpauseGame();
    }
    HintButton.SetActive(true);

    CrackHandler.gameObject.SetActive(true);
    SettingsPanelHandler.gameObject.SetActive(true);
    CountdownPanel.gameObject.SetActive(true);
    PausePanel.gameObject.SetActive(true);
    CurrencyShopPanel.gameObject.SetActive(true);
    LoadingPanel.gameObject.SetActive(true);

    if (_isGTutorialLevel && _gTutorialStep == 1) { // На шаге гравитационного обучения персонаж взлетает
      Belka.SetFlying(true);
    }

    // Closing the first hint is what starts the level outside AR, either directly or through the
    // start shop.
    if (_firstHintFlag) {
      _firstHintFlag = false;
      if (_currentLevel.Id > _fromShopId) { // Если на уровне доступен магазин
        if (_currentLevel.CoinBonusCount > 0 || _currentLevel.BoneBonusCount > 0) { // Если есть бонусы для магазина
          if (!IsAR) {
            StartShopHandler.Initialize(_currentLevel.Id, _currentLevel.BoneBonusCount, _currentLevel.CoinBonusCount); // Открываем стартовый магазин
            PauseGame();
          }
        }
        else if (!IsAR) {
          StartGame(null, null);
        }
      }
      else if (!IsAR) {
        StartGame(null, null);
      }
    }
  }

  void OnInterstitialReceived () {
    _showAdFlag = true;
  }

  void LoadLevelObjects () {
    GameObject instObject;
    SpaceObject so;
    List<SpaceObject> spaceObjects = DatabaseHandler.Instance.GetLevelObjects(LogHandler.instance.CurrentLevelId); // Получаем объекты
    List<int> indices = new List<int>();
    int index = 0;
    for (int i = 0; i < spaceObjects.Count; i++) {
      // The BONE type marks bone positions. The positions left over after the special batteries get
      // plain bones in the loop below.
      if (spaceObjects[i].TypeId == (int) SpaceObjectType.BONE) {
        indices.Add(i); // Индексы позиций костей
      }
    }

    // The repair stage of the level picks the battery prefab: Batteries[0] for the first stage up
    // to Batteries[3] for the fourth.
    if (_currentLevel.SpecialBatteriesCount > 0 && _currentLevel.Id < LogHandler.instance.RepairStage[0]) {
      for (int i = 0; i < _currentLevel.SpecialBatteriesCount; i++) {
        // A random bone position is used for each special battery. indices.Remove drops that value
        // (not that position in the list), so no position is used twice. The level must have at
        // least SpecialBatteriesCount bone positions.
        index = indices[UnityEngine.Random.Range(0, indices.Count)];
        so = spaceObjects[index];
        instObject = Instantiate(Batteries[0]) as GameObject;
        instObject.transform.parent = GridHandler.transform;
        instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(so.X, so.Y, so.Z));
        _levelBones.Add(instObject.GetComponent<BoneScript>());
        _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
        instObject.SetActive(false);
        _currentBones.Add(instObject);
        indices.Remove(index);
      }
    }
    else if (_currentLevel.SpecialBatteriesCount > 0 && _currentLevel.Id < LogHandler.instance.RepairStage[1]) {
      for (int i = 0; i < _currentLevel.SpecialBatteriesCount; i++) {
        index = indices[UnityEngine.Random.Range(0, indices.Count)];
        so = spaceObjects[index];
        instObject = Instantiate(Batteries[1]) as GameObject;
        instObject.transform.parent = GridHandler.transform;
        instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(so.X, so.Y, so.Z));
        _levelBones.Add(instObject.GetComponent<BoneScript>());
        _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
        instObject.SetActive(false);
        _currentBones.Add(instObject);
        indices.Remove(index);
      }
    }
    else if (_currentLevel.SpecialBatteriesCount > 0 && _currentLevel.Id < LogHandler.instance.RepairStage[2]) {
      for (int i = 0; i < _currentLevel.SpecialBatteriesCount; i++) {
        index = indices[UnityEngine.Random.Range(0, indices.Count)];
        so = spaceObjects[index];
        instObject = Instantiate(Batteries[2]) as GameObject;
        instObject.transform.parent = GridHandler.transform;
        instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(so.X, so.Y, so.Z));
        _levelBones.Add(instObject.GetComponent<BoneScript>());
        _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
        instObject.SetActive(false);
        _currentBones.Add(instObject);
        indices.Remove(index);
      }
    }
    else if (_currentLevel.SpecialBatteriesCount > 0 && _currentLevel.Id < LogHandler.instance.RepairStage[3]) {
      for (int i = 0; i < _currentLevel.SpecialBatteriesCount; i++) {
        index = indices[UnityEngine.Random.Range(0, indices.Count)];
        so = spaceObjects[index];
        instObject = Instantiate(Batteries[3]) as GameObject;
        instObject.transform.parent = GridHandler.transform;
        instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(so.X, so.Y, so.Z));
        _levelBones.Add(instObject.GetComponent<BoneScript>());
        _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
        instObject.SetActive(false);
        _currentBones.Add(instObject);
        indices.Remove(index);
      }
    }

    // The positions that remain get plain bones. Their order in _currentBones matches the order of
    // the lines AppearLevelObjects adds later.
    for (int i = 0; i < indices.Count; i++) {
      index = indices[i];
      so = spaceObjects[index];
      instObject = Instantiate(SimpleBonePrefab) as GameObject;
      instObject.transform.parent = GridHandler.transform;
      instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(so.X, so.Y, so.Z));
      _levelBones.Add(instObject.GetComponent<BoneScript>());
      _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
      instObject.SetActive(false);
      _currentBones.Add(instObject);
    }

    foreach (SpaceObject s in spaceObjects) {
      switch ((SpaceObjectType) s.TypeId) {
        case SpaceObjectType.ASTEROID:
          instObject = Instantiate(SpawnerHandler.Asteroids[UnityEngine.Random.Range(0, SpawnerHandler.Asteroids.Length)]) as GameObject;
          instObject.transform.parent = GridHandler.transform;
          instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(s.X, s.Y, s.Z));
          _levelAsteroids.Add(instObject.GetComponent<AsteroidScript>());
          _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
          instObject.SetActive(false);
          break;

        case SpaceObjectType.BOMB:
          instObject = Instantiate(SpawnerHandler.Bombs[UnityEngine.Random.Range(0, SpawnerHandler.Bombs.Length)]) as GameObject;
          instObject.transform.parent = GridHandler.transform;
          instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(s.X, s.Y, s.Z));
          _levelBombs.Add(instObject.GetComponent<BombScript>());
          _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
          instObject.SetActive(false);
          break;

        case SpaceObjectType.ROCKET:
          instObject = Instantiate(SpawnerHandler.Rockets[UnityEngine.Random.Range(0, SpawnerHandler.Rockets.Length)]) as GameObject;
          instObject.transform.parent = GridHandler.transform;
          instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(s.X, s.Y, s.Z));
          _levelRockets.Add(instObject.GetComponent<RocketScript>());
          _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
          instObject.SetActive(false);
          break;

        case SpaceObjectType.CRYSTAL:
          instObject = Instantiate(SpawnerHandler.Crystals[UnityEngine.Random.Range(0, SpawnerHandler.Crystals.Length)]) as GameObject;
          instObject.transform.parent = GridHandler.transform;
          instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(s.X, s.Y, s.Z));
          _levelCrystals.Add(instObject.GetComponent<CrystalScript>());
          _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
          instObject.SetActive(false);
          break;

        case SpaceObjectType.BONUS:
          break;

        case SpaceObjectType.BONE:
          break;

        case SpaceObjectType.PORTAL:
          instObject = Instantiate(SpawnerHandler.Portals[UnityEngine.Random.Range(0, SpawnerHandler.Portals.Length)]) as GameObject;
          instObject.transform.parent = GridHandler.transform;
          instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(s.X, s.Y, s.Z));
          _levelPortals.Add(instObject.GetComponent<PortalScript>());
          _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
          instObject.SetActive(false);
          Debug.Log("PORTAL INSTANTIATED!");
          break;
      }
    }
  }

  void LoadBonusObjects (List<ShopItemType> bonuses) { // Загрузка выбранных бонусов
    GameObject instObject;
    List<SpaceObject> bonusObjects = DatabaseHandler.Instance.GetLevelObjects(LogHandler.instance.CurrentLevelId, (int) SpaceObjectType.BONUS); // Получение позиций бонусов

    foreach (ShopItemType type in bonuses) {
      if (type == ShopItemType.ADDLIFE) { // Дополнительная жизнь
        OnAddLife();
      }
      else if (type == ShopItemType.FUELCONTAINER) { // Дополнительный бак
        OnActivateFuelContainer();
      }
      else if (bonusObjects.Count > 0) { // Остальные бонусы размещаются на случайных свободных позициях
        int index = UnityEngine.Random.Range(0, bonusObjects.Count);
        // The shop item value is used directly as a bonus prefab Id. It must match an Id in
        // _availableBonuses.
        instObject = Instantiate(_availableBonuses[(int) type]) as GameObject;
        instObject.transform.parent = GridHandler.transform;
        instObject.GetComponent<SpaceObjectScript>().LevelInit(new Vector3(bonusObjects[index].X, bonusObjects[index].Y, bonusObjects[index].Z));
        _levelBonuses.Add(instObject.GetComponent<BonusScript>());
        _levelObjects.Add(instObject.GetComponent<SpaceObjectScript>());
        instObject.SetActive(false);
        bonusObjects.RemoveAt(index);
      }
    }
  }

  void AppearLevelObjects () { // Появление объектов уровня
    foreach (AsteroidScript asteroid in _levelAsteroids) {
      asteroid.gameObject.SetActive(true);
      asteroid.Appear();
    }
    foreach (CrystalScript cs in _levelCrystals) {
      cs.gameObject.SetActive(true);
      cs.Appear();
    }
    foreach (BombScript bs in _levelBombs) {
      bs.gameObject.SetActive(true);
      bs.Appear();
    }
    foreach (RocketScript rs in _levelRockets) {
      rs.gameObject.SetActive(true);
      rs.Appear();
    }
    foreach (BonusScript bs in _levelBonuses) {
      bs.gameObject.SetActive(true);
      bs.Appear();
    }
    // The lines are appended in _levelBones order, matching the order in which LoadLevelObjects
    // added these bones to _currentBones. The lines stay hidden until SetMoveButtonActive shows
    // them.
    foreach (BoneScript bs in _levelBones) { // Кости появляются вместе с линиями до них
      bs.gameObject.SetActive(true);
      bs.Appear();
      
      List<Vector3> points = new List<Vector3>();
      Vector3 direction = new Vector3( // Шаг от персонажа к кости
                              (bs.transform.position.x - Belka.MainCollider.transform.position.x) / 10f,
                              (bs.transform.position.y - Belka.MainCollider.transform.position.y) / 10f,
                              (bs.transform.position.z - Belka.MainCollider.transform.position.z) / 10f
                          );
      
      for (int j = 0; j < 10; j++) { 
        points.Add(Belka.MainCollider.transform.position + j * direction);
      }
      
      VectorLine line = new VectorLine("DistanceLine", points.ToArray(), DistanceLineMaterial, 10f, LineType.Discrete); // Линия до кости
      line.vectorObject.transform.parent = Belka.transform.parent;
      line.Draw3D();
      line.vectorObject.SetActive(false);

      AudioManager.instance.PlaySFX(SFXClips.AppearBone);
      _distanceLines.Add(line);
    }
  }

  void SetGravityAsteroids () { // Выбор астероидов с гравитацией
    int r; 
    int c = _currentLevel.GravityCount;
    // list is the same instance as _levelAsteroids, so asteroids picked here also leave
    // _levelAsteroids. GravityCount must not exceed the number of asteroids.
    List<AsteroidScript> list = _levelAsteroids;
    _levelGravities = new List<AsteroidScript>(); // Астероиды с гравитацией
    while (c > 0) {
      r = UnityEngine.Random.Range(0, list.Count);
      list[r].SetGravity();
      _levelGravities.Add(list[r]);
      list.RemoveAt(r);
      c--;
    }
  }

  void DestroyLevelObjects () { // Уничтожение объектов уровня
    _currentBones.Clear();

    foreach (VectorLine line in _distanceLines) {
      Destroy(line.vectorObject); // Удаляем линии до костей
    }
    _distanceLines.Clear();

    if (_portalLines.Count > 0) {
      foreach (VectorLine pLine in _portalLines) {
        Destroy(pLine.vectorObject); // Удаляем линии до портала
      }
      _portalLines.Clear();
    }

    Debug.Log("Level Objects Count:" + _levelObjects.Count);
    for (int i = 0; i < _levelObjects.Count; i++) {
      if (_levelObjects[i] != null) { // Если объект еще существует
        Debug.Log("Delete: " + _levelObjects[i].gameObject.name);
        _levelObjects[i].GetComponent<SpaceObjectScript>().Disappear();
      }
    }
    _levelObjects.Clear();
    _levelAsteroids.Clear();
    _levelBombs.Clear();
    _levelBones.Clear();
    _levelBones.Clear();
    _levelBonuses.Clear();
    _levelCrystals.Clear();
    _levelPortals.Clear();
    _levelRockets.Clear();
    _levelPortals.Clear();
  }

  void OnBalloonsActivated () {
    foreach (SpaceObjectScript sos in _levelObjects) {
      sos.OnBalloonsActivated();
    }
    SpawnerHandler.OnBalloonsActivated();
  }

  void OnBalloonsDeactivated () {
    foreach (SpaceObjectScript sos in _levelObjects) {
      sos.OnBalloonsDeactivated();
    }
    SpawnerHandler.OnBalloonsDeactivated();
  }

  void OnAddFuel () {
    // Half a base tank is added, capped at the tank size, including the container bonus if one is
    // active.
    _currentFuel += FuelCount * 0.5f; // Добавляем половину бака
    if (_additionalFuelFlag) { // Флаг дополнительного топлива
      if (_currentFuel > _currentLevel.FuelCount + _additionalFuelCount) // Не больше бака с дополнительным объемом
        _currentFuel = _currentLevel.FuelCount + _additionalFuelCount; 
    }
    else {
      if (_currentFuel > _currentLevel.FuelCount)
        _currentFuel = _currentLevel.FuelCount;
    }
  }

  void OnAddLife () {
    PlayerLives++;
    GameInterface.OnLivesValueIncreased(PlayerLives);
  }

  void OnActivateFuelContainer () {
    _additionalFuelFlag = true;
    // The container adds 25% of the fuel on hand. For example, with 80 left, 20 is added, giving
    // 100, and the cap becomes FuelCount + 20.
    _additionalFuelCount = _currentFuel * 0.25f; // 25% от текущего топлива
    _currentFuel += _additionalFuelCount;
  }

  public void OnBombTerminated () {
    int index = (int) ScoreType.MINES;
    if (_currentLevel.Scores[index] > 0) {
      Scores[index] += ScoreMultiplier;
      GameInterface.OnScoreValueChanged(index, Scores[index]);
      if (!_portalOpenedFlag && CheckAims()) {
        OpenPortal();
      }
    }
  }

  public void OnRocketTerminated () {
    int index = (int) ScoreType.ROCKETS; // Цель по ракетам
    if (_currentLevel.Scores[index] > 0) {
      Scores[index] += ScoreMultiplier;
      GameInterface.OnScoreValueChanged(index, Scores[index]);
      if (!_portalOpenedFlag && CheckAims()) { // Если портал не открыт и цели выполнены
        OpenPortal();
      }
    }
  }

  void ActivateBonus (string name) {
    BonusLabel.text = name;
    BonusTimeBar.value = 1f;
    BonusTimeBarContainer.SetActive(true);
    Debug.Log("BONUS ACTIVATED!");
  }

  void DeactivateBonus () {
    BonusTimeBarContainer.SetActive(false);
  }

  public void ActivateMagnet () {
    _deactivateBonusActions.Add(DeactivateMagnet);
    _bonusActionTimers.Add(BonusDuration);
    LogHandler.instance.CurrentBonuses[0]--;
    LogHandler.instance.SaveCurrentBonuses();
    _magnetFlag = true;
    ChooseBoneForMagnet();

    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [magnet]", dict);
  }

  public void DeactivateMagnet () {
    foreach (GameObject go in _currentBones) {
      go.GetComponent<BoneScript>().OnMagnetSwitchedState(false, 0);
    }
    SpawnerHandler.OnMagnetSwitchState(false);
    _magnetFlag = false;
  }

  public void ChooseBoneForMagnet () { // Магнит притягивает ближайшую кость
    if (_currentBones.Count > 0) {
      float minLength = float.MaxValue;
      float length;
      // The placeholder is always replaced, because any real distance is below float.MaxValue.
      int minIndex = 1000;
      for (int i = 0; i < _currentBones.Count; i++) {
        length = Vector3.Distance(Belka.transform.position, _currentBones[i].transform.position);
        if (minLength > length) {
          minLength = length;
          minIndex = i;
        }
      }
      // Only the nearest bone is pulled. CatchBone calls this again so the magnet moves on to the
      // next one.
      _currentBones[minIndex].GetComponent<BoneScript>().OnMagnetSwitchedState(true, 2);
    }
  }

  public void ActivateScoreMultiplier () {
    int multiplierCount = 2;
    LogHandler.instance.CurrentBonuses[3]--;
    LogHandler.instance.SaveCurrentBonuses();
    _deactivateBonusActions.Add(DeactivateScoreMultiplier);
    _bonusActionTimers.Add(BonusDuration);
    ScoreMultiplier = multiplierCount;
    _scoreMultiplierFlag = true;
    for (int i = 0; i < _currentBones.Count; i++) {
      _currentBones[i].GetComponent<BoneScript>().OnScoreMultiplierActivated(multiplierCount);
    }
    SpawnerHandler.OnScoreMultiplierSwitchState(true);

    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [score_multiplier]", dict);
  }

  public void DeactivateScoreMultiplier () {
    ScoreMultiplier = 1;
    _scoreMultiplierFlag = false;
    for (int i = 0; i < _currentBones.Count; i++) {
      _currentBones[i].GetComponent<BoneScript>().OnScoreMultiplierDeactivated();
    }
    SpawnerHandler.OnScoreMultiplierSwitchState(false);
  }

  public void ActivateAntiGravity () {
    _deactivateBonusActions.Add(DeactivateAntiGravity);
    _bonusActionTimers.Add(BonusDuration);
    LogHandler.instance.CurrentBonuses[14]--;
    LogHandler.instance.SaveCurrentBonuses();
    if (_levelAsteroids.Count == 0) {
      Debug.Log("LOW GRAV");
    }
    foreach (AsteroidScript a in _levelGravities) {
      a.OnGravityLowActivated(); // Ослабление гравитации
    }

    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [antigravity]", dict);
  }

  public void DeactivateAntiGravity () {
    foreach (AsteroidScript a in _levelGravities) {
      a.OnGravityLowDeactivated();
    }
  }

  public void ActivateBalloons () {
    _deactivateBonusActions.Add(DeactivateBalloons);
    _bonusActionTimers.Add(BonusDuration);
    OnBalloonsActivated();
  }

  public void DeactivateBalloons () {
    OnBalloonsDeactivated();
  }

  public void ActivateBelkaSpeedChanger (float speedMult) { // Изменение скорости персонажа
    _deactivateBonusActions.Add(DeactivateBelkaSpeedChanger);
    if (speedMult < 1f) {
      Belka.OnSpeedSlower();
    }
    else { // Ускорение
      Belka.OnSpeedBooster();
      LogHandler.instance.CurrentBonuses[7]--;
      LogHandler.instance.SaveCurrentBonuses();

      Dictionary<string, string> dict = new Dictionary<string, string>();
      dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
      FlurryHandler.instance.LogEvent("used [speed_booster]", dict);
    }
    _bonusActionTimers.Add(BonusDuration);
    // Velocity is zeroed before the speed changes, so the old momentum does not carry over.
    Belka.rigidbody.velocity = Vector3.zero;
    Belka.CurrentSpeed = Belka.Speed * speedMult;
    Belka.CurrentTurnSpeed = Belka.TurnSpeed * speedMult;
  }

  public void DeactivateBelkaSpeedChanger () {
    Belka.CurrentSpeed = Belka.Speed;
    Belka.CurrentTurnSpeed = Belka.TurnSpeed;
    Belka.OnSpeedNormal();
  }

  public void ActivateShield () {
    Belka.ShieldTurnOn();
    OnBalloonsActivated();

    _deactivateBonusActions.Add(DeactivateShield);
    _bonusActionTimers.Add(BonusDuration);
    LogHandler.instance.CurrentBonuses[5]--;
    LogHandler.instance.SaveCurrentBonuses();

    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [shield]", dict);
  }

  public void DeactivateShield() {
    Belka.ShieldTurnOff();
    OnBalloonsDeactivated();
  }

  public void ActivateAddFuel () {
    OnAddFuel();
    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [add_fuel]", dict);
  }

  public void ActivateFuelContainer () {
    OnActivateFuelContainer();
    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [add_fuel_container]", dict);
  }

  public void ActivateAddLife () {
    OnAddLife();
    Dictionary<string, string> dict = new Dictionary<string, string>();
    dict.Add("level_id", LogHandler.instance.CurrentLevelId.ToString());
    FlurryHandler.instance.LogEvent("used [add_life]", dict);
  }

  public void AimOnNextTarget () {
    if (CameraJoint != null) { // Если есть точка крепления камеры
      if (_currentBones.Count > 0) {
        if (_targetAimCoroutine != null) { // Если наведение уже идет
          StopCoroutine(_targetAimCoroutine); // Останавливаем его
        }

        Belka.Stop();
        // The first press after a catch or reset aims at the nearest battery. Further presses
        // cycle through _currentBones by index.
        if (_nearestTargetAimFlag) { // Если нужно навестись на ближайшую кость
          _nearestTargetAimFlag = false;
          float minDistance = float.MaxValue;
          for (int i = 0; i < _currentBones.Count; i++) {
            if (Vector3.Distance(CameraJoint.transform.position, _currentBones[i].transform.position) < minDistance) {
              minDistance = Vector3.Distance(CameraJoint.transform.position, _currentBones[i].transform.position);
              _targetAimId = i;
            }
          }
        }
        else {
          _targetAimId++; // Следующая кость
          // The index wraps back to 0 after the last battery.
          if (_targetAimId > _currentBones.Count - 1) { // По кругу
            _targetAimId = 0;
          }
        }
        _targetAimCoroutine = StartCoroutine(OnAimOnNextTarget(CameraJoint.transform.forward, (_currentBones[_targetAimId].transform.position - CameraJoint.transform.position).normalized));
      }
      else if (_targetAimPortal) { // Если кости собраны - наводимся на портал
        if (_targetAimCoroutine != null) {
          StopCoroutine(_targetAimCoroutine);
        }

        Belka.Stop();
        // Once all batteries are caught, the camera aims at the first portal.
        _targetAimCoroutine = StartCoroutine(OnAimOnNextTarget(CameraJoint.transform.forward, (_levelPortals[0].MainEffect.transform.position - CameraJoint.transform.position).normalized));
      }
    }
  }

  IEnumerator OnAimOnNextTarget (Vector3 from, Vector3 to) { // Плавное наведение камеры
    float t = 0f;
    while (t < 1f) { 
      yield return null;
      // t is normalised by _targetAimTime. With 1 s the turn takes about one second; with 0.5 s it
      // takes half that.
      t += Time.deltaTime / _targetAimTime;
      CameraJoint.transform.forward = Vector3.Lerp(from, to, t);
    }
  }
  
  public void OnReplayPressed () {
    PausePanel.Disappear();
    OnReplay();
  }

  public void OnMenuButtonPressed () {
    bool adReady = AdMobAndroid.isInterstitalReady();
    if (_currentLevel.Id > 3 && !LogHandler.instance.AdsOffFlag) {
      // The interstitial shows only from level 4 on, when ads are not switched off, and at most
      // once every 120 s.
      if (adReady && LogHandler.instance.AdMobTimer >= 120f) { // Реклама не чаще раза в 2 минуты
        LogHandler.instance.AdMobTimer = 0f;
        AdMobAndroid.displayInterstital();

        LogHandler.instance.LoadAdMobAd();
      }
    }

    StartShopHandler.GetComponent<MovePanelScript>().Disappear();
    GamePanel.Disappear();
    PausePanel.Disappear();
    LoadingPanel.Appear();
    FailGamePopup.Deinit();

    if (LogHandler.instance.CurrentARMode == 1) { // Режим пользовательской метки
      LogHandler.instance.CurrentARMode = -1;
      LogHandler.instance.CurrentUserTarget = null;
    }
    else if (LogHandler.instance.CurrentARMode == 0) {
      LogHandler.instance.CurrentARMode = -1;
    }

    AudioManager.instance.StopMusic(false);
    Destroy(AudioManager.instance.gameObject);

    _isLoadingGame = true;
    LogHandler.instance.ClearEvents();
    StartCoroutine(LoadGame("MenuScene"));
  }

  public void OnNextLevelButtonPressed () {
    bool adReady = AdMobAndroid.isInterstitalReady();
    if (!LogHandler.instance.AdsOffFlag) {
      if (adReady && _currentLevel.Id > 3) {
        LogHandler.instance.AdsCounter++;
        bool showAdMob = true;
        // The other ad network is used on every third eligible transition, or when an earlier
        // attempt was postponed by its 120 s limit. Otherwise AdMob is shown.
        if (LogHandler.instance.ShowUAdFlag || LogHandler.instance.AdsCounter % 3 == 0) {
          if (LogHandler.instance.UAdTimer >= 120f) { // Реклама не чаще раза в 2 минуты
            LogHandler.instance.UAdTimer = 0f;
            LogHandler.instance.AdsCounter = 0;
            LogHandler.instance.ShowUAdFlag = false;
            AdsHandler.instance.ShowShortAd(OnShortAdShown);
            LogHandler.instance.LoadAdMobAd();
            FacebookController.AdsShowed("UnityAds", true);
            showAdMob = false;
          }
          else {
            LogHandler.instance.ShowUAdFlag = true;
          }
        }

        // The AdMob interstitial is the fallback whenever the other ad network was not shown this
        // time.
        if (showAdMob) {
          AdMobAndroid.displayInterstital();
          LogHandler.instance.LoadAdMobAd();
          FacebookController.AdsShowed("GoogleAds", true);
        }
      }
    }

    GamePanel.Disappear();
    LoadingPanel.Appear();

    LogHandler.instance.CurrentLevelId++; // Следующий уровень

    _isLoadingGame = true;

    AudioManager.instance.StopMusic(false); // Остановка музыки
    LogHandler.instance.ClearEvents();
    if (!IsAR) { // Обычный режим
      StartCoroutine(LoadGame("NoARGameSceneBone"));
    } 
    else { // AR режим
      StartCoroutine(LoadGame("ARGameScene"));
    }
  }

  void OnShortAdShown (bool state) {
  }

  public void OnHintButtonPressed () {
    PauseGame();
    HintPopup.Init(_currentLevel.Id, _lastHint, _currentLevel.IconIds.Count != 0 ? _currentLevel.IconIds[0] : -1, _currentLevel.Scores, 0);
  }

  public void OnGiftsGet (string[] spriteNames, List<UISprite> cTrIcons, bool nextLevelFlag) {
    OpenEndGamePopup(spriteNames, cTrIcons, nextLevelFlag);
  }
  
  public void OnRepairProgressPopupClosed () {
    if (!LogHandler.instance.IsRated) { // Если игра не оценена
      if (!LogHandler.instance.IsRateShown && _currentLevel.Id == 4 && LogHandler.instance.LevelRatings[5] <= 0 ||
        !LogHandler.instance.IsRateShown && LogHandler.instance.SessionsCount % 3 == 0) {
        RatePopup.Open();
      }
      else if (_giftSpriteNames.Length > 0) { // Если есть подарки
        GiftsPopup.Init(_currentLevel.PrizeCounts, _giftSpriteNames, _openNextLevelFlag, _giftSpriteDescs[0]);
      }
      else {
        OpenEndGamePopup(_giftSpriteNames, null, _openNextLevelFlag);
      }
    }
    else {
      if (_giftSpriteNames.Length > 0) { // Если есть подарки
        GiftsPopup.Init(_currentLevel.PrizeCounts, _giftSpriteNames, _openNextLevelFlag, _giftSpriteDescs[0]);
      }
      else {
        OpenEndGamePopup(_giftSpriteNames, null, _openNextLevelFlag);
      }
    }
  }

  public void OnRatePopupClosed () {
    if (_giftSpriteNames.Length > 0) { // Если есть подарки
      GiftsPopup.Init(_currentLevel.PrizeCounts, _giftSpriteNames, _openNextLevelFlag, _giftSpriteDescs[0]);
    }
    else {
      OpenEndGamePopup(_giftSpriteNames, null, _openNextLevelFlag);
    }
  }

  public void OnRepairPressed () {
    GamePanel.Disappear();

    LogHandler.instance.RepairFlag = true;

    if (LogHandler.instance.CurrentARMode == 1) {
      LogHandler.instance.CurrentARMode = -1;
      LogHandler.instance.CurrentUserTarget = null;
    }
    else if (LogHandler.instance.CurrentARMode == 0) {
      LogHandler.instance.CurrentARMode = -1;
    }

    AudioManager.instance.StopMusic(false);
    Destroy(AudioManager.instance.gameObject);

    _isLoadingGame = true;
    LogHandler.instance.ClearEvents();
    StartCoroutine(LoadGame("MenuScene"));
  }

  public void OnLoading () {
    LoadingBar.value = _asynco.progress;
    // Progress is turned into a whole percent, so 0.9 shows as "90 %".
    int percentNum = (int) (_asynco.progress * 100);
    LoadingLabel.text = percentNum.ToString() + " %";
  }

  IEnumerator LoadGame (string level) {
    _asynco = Application.LoadLevelAsync(level);
    yield return _asynco;
  }
}
