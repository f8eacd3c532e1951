/*
 * Runs the in-game HUD: score counters, lives, timer, fuel bar, bought bonuses, a countdown status
 * icon, the combo display, and the tutorial spotlight and button pulses. The Initialize methods
 * set up each widget for a level, and the On methods refresh labels and play tweens as game values
 * change. InitializeScore must run before any score update, because it builds the table from score
 * type to label slot. InitializeLives caches the tween components that later life changes use.
 * ActivateChosenBonuses builds bonus widgets hidden, and InitBonuses reveals them. Both button
 * highlights share one coroutine handle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameInterfaceHandler : MonoBehaviour
{
	/// <summary>
	/// ScoreIcons and ScoreLabels are parallel slot arrays. The loops index ScoreIcons with
	/// ScoreLabels' indexes, so ScoreIcons needs at least as many entries.
	/// </summary>
	public UISprite[] ScoreIcons;
	public UILabel[] ScoreLabels;
	public GameObject LivesContainer;
	public UILabel LivesLabel;
	public UISprite LifeSprite;
	public GameObject TimeContainer;
	public UILabel TimeLabel;
	public FuelBarScript FuelBar;
	public FuelBarScript AdditionalFuelBar;
	public GameObject BonusContainer;
	public GameObject BoughtBonusPrefab;
	public GameObject PauseButton;
	public TweenScale ComboTween;
	public UILabel ComboLabel;
	public UISprite ParlyzIcon, ParlyzMiniIcon;
	public GameObject MinusLifeIcon;
	public GameObject MinusLifePartIcon;
	public GameObject CameraResetButton;
	public GameObject TargetAimButton;
	public GameObject BatteryTargetIcon;
	public GameObject ForwardButton;
	public GameObject BonusFg;


	/// <summary>
	/// Both arrays are indexed by the int value of a ScoreType. MaxScores holds the goal shown
	/// after the slash. ScoresIndexes holds the label slot, or -1 when the type is not shown.
	/// </summary>
	private int[] MaxScores;
	private int[] ScoresIndexes;
	
	/// <summary>
	/// Bonus widgets currently under BonusContainer. ActivateChosenBonuses rebuilds this list and
	/// DestroyBonus removes single entries.
	/// </summary>
	private List<GameObject> _activeBonuses;
	
	/// <summary>
	/// _parlyzTime is the full duration and _parlyzTimer the seconds left. Their ratio drives the
	/// icon fill.
	/// </summary>
	private float _parlyzTime;
	private float _parlyzTimer;
	
	private TweenScale _lifeScale;
	private TweenScale _mLifePartScale;
	private TweenPosition _mLifePartPosition;
	private MinusLifePartIconScript _mLifePartIcon;
	private TweenScale _mLifeScale;
	private TweenPosition _mLifePosition;
	
	/// <summary>
	/// Holds the count from OnLivesValueDecreased until the delayed coroutine writes it to the
	/// label.
	/// </summary>
	private int _lifeCount;
	/// <summary>
	/// Whichever fuel bar was initialized last. It is null until InitializeFuel or
	/// InitializeAdditionalFuel runs.
	/// </summary>
	private FuelBarScript _currentBar;

	/// <summary>
	/// Set when ActivateChosenBonuses gets a positive showId. InitBonuses reads it to decide
	/// whether to show BonusFg.
	/// </summary>
	private bool _showBonusTutFlag;

	
	public void Initialize()
	{
	}

	#region TUTORIAL

	[SerializeField]
	private Transform[] _controllerButtons;

	[SerializeField]
	private Transform _spotlight;

	/// <summary>
	/// Cycles 0 to 3. Each first-tutorial step uses the current value and then advances it.
	/// </summary>
	private int _firstTutIndex;

	/// <summary>
	/// One handle serves both highlight methods. OnTargetAim stops the aim pulse before starting
	/// the forward pulse, so along that path only one pulse runs.
	/// </summary>
	private Coroutine _highlightCoroutine;
	private bool _isTargetAimHighlighted;
	private bool _isForwardHighlighted;

	/// <summary>
	/// Sampled over t in [0,1) to give the pulse's scale between its min and max.
	/// </summary>
	[SerializeField]
	private AnimationCurve _highlightCurve;

	public void OnNextFirstTutStep()
	{
		// The spotlight starts hidden, so the first step reveals it.
		if (!_spotlight.gameObject.activeSelf)
		{
			_spotlight.gameObject.SetActive(true);
		}

		// Converts the button's world position into the spotlight parent's local space so it can
		// be assigned as localPosition. z is then forced to -1 whatever the button's depth.
		Vector3 pos = _spotlight.parent.InverseTransformPoint(_controllerButtons[_firstTutIndex].position);
		pos.z = -1f;
		_spotlight.localPosition = pos;

		// Wraps at 4, so only the first four controller buttons are visited, e.g. index 3 goes
		// back to 0.
		_firstTutIndex = ++_firstTutIndex % 4;
	}

	/// <summary>
	/// Points at button 4 while moving and button 2 otherwise, so _controllerButtons needs at least
	/// five entries.
	/// </summary>
	public void OnNextSecTutStep(bool onMove)
	{
		if (!_spotlight.gameObject.activeSelf)
		{
			_spotlight.gameObject.SetActive(true);
		}
		
		Vector3 pos;
		if (!onMove)
		{ 
			pos = _spotlight.parent.InverseTransformPoint(_controllerButtons[2].position);
		}
		else
		{
			pos = _spotlight.parent.InverseTransformPoint(_controllerButtons[4].position);
		}

		pos.z = -1f;
		_spotlight.localPosition = pos;
	}

	public void TurnOffTut()
	{
		// Hides the spotlight's parent, not the spotlight itself. The step methods only re-enable
		// the spotlight, so they do not bring this parent back.
		_spotlight.parent.gameObject.SetActive(false);
	}
	
	#endregion

	void Update()
	{
		// The countdown runs only while positive. For example, with a total of 5 s, after 2 s the
		// timer is 3 and the fill is 0.6.
		if (_parlyzTimer > 0f)
		{
			_parlyzTimer -= Time.deltaTime;
			if (_parlyzTimer <= 0f)
			{
				DeactivateParlyzTimer();
			}
			else
			{
				ParlyzIcon.fillAmount = _parlyzTimer / _parlyzTime;
			}
		}
	}
	
	public void InitializeTimer(int time)
	{
		TimeContainer.SetActive(true);
		TimeLabel.text = time.ToString();
	}
	
	/// <summary>
	/// Only one of the two bars is active at a time. _currentBar follows it so fuel updates reach
	/// the visible bar.
	/// </summary>
	public void InitializeFuel()
	{
		FuelBar.gameObject.SetActive(true);
		AdditionalFuelBar.gameObject.SetActive(false);
		_currentBar = FuelBar;
		_currentBar.Init();
	}
	
	public void InitializeAdditionalFuel()
	{
		FuelBar.gameObject.SetActive(false);
		AdditionalFuelBar.gameObject.SetActive(true);
		_currentBar = AdditionalFuelBar;
		_currentBar.Init();
	}
	
	/// <summary>
	/// Resets the life icon to full with its pulse stopped, and caches the tweens that the later
	/// life methods use, so it must run before them. Both minus-life icons fly from the local
	/// origin to the lives container.
	/// </summary>
	public void InitializeLives(int count)
	{
		LivesLabel.text = count.ToString();
		LivesContainer.SetActive(true);
		
		LifeSprite.fillAmount = 1f;
		_lifeScale = LifeSprite.GetComponent<TweenScale>();
		_lifeScale.ResetToBeginning();
		_lifeScale.enabled = false;
		
		_mLifeScale = MinusLifeIcon.GetComponent<TweenScale>();
		_mLifePosition = MinusLifeIcon.GetComponent<TweenPosition>();
		_mLifePosition.from = Vector3.zero;
		// The target is computed once here, so if LivesContainer moves later the fly tweens still
		// aim at the old spot.
		_mLifePosition.to = transform.InverseTransformPoint(LivesContainer.transform.position);
		
		_mLifePartScale = MinusLifePartIcon.GetComponent<TweenScale>();
		_mLifePartPosition = MinusLifePartIcon.GetComponent<TweenPosition>();
		_mLifePartIcon = MinusLifePartIcon.GetComponent<MinusLifePartIconScript>();
		_mLifePartPosition.from = Vector3.zero;
		_mLifePartPosition.to = transform.InverseTransformPoint(LivesContainer.transform.position);
		
	}
	
	/// <summary>
	/// scores is indexed by ScoreType, and each positive entry except lives claims the next free
	/// slot. Example: {0,5,0,3}, with neither type 1 nor type 3 being LIFES, gives type 1 slot 0
	/// and type 3 slot 1, so ScoresIndexes becomes {-1,0,-1,1}.
	/// </summary>
	public void InitializeScore(int[] scores)
	{
		MaxScores = new int[scores.Length];
		ScoresIndexes = new int[scores.Length];
			
		for (int i = 0; i < MaxScores.Length; i++)
		{
			MaxScores[i] = 0;
			ScoresIndexes[i] = -1;
		}
		
		// Every slot is hidden first so that slots no type claims stay hidden.
		for (int i = 0; i < ScoreLabels.Length; i++)
		{
			ScoreLabels[i].transform.parent.gameObject.SetActive(false);
			ScoreIcons[i].gameObject.SetActive(false);
		}
		
		int cIndex = 0;
		for (int i = 0; i < scores.Length; i++)
		{
			// Lives have their own container, so they never take a score slot.
			if (scores[i] > 0 && i != (int)ScoreType.LIFES)
			{
				ScoreType type = (ScoreType)i;

				ScoreLabels[cIndex].text = "0 /" + scores[i].ToString();
				ScoreLabels[cIndex].transform.parent.gameObject.SetActive(true);
				MaxScores[i] = scores[i];
				ScoresIndexes[i] = cIndex;

				switch (type)
				{
					case ScoreType.BONES:
						ScoreIcons[cIndex].spriteName = "icon_battery";
						ScoreIcons[cIndex].gameObject.SetActive(true);
						break;

					case ScoreType.MINES:
						ScoreIcons[cIndex].spriteName = "bombIcon";
						ScoreIcons[cIndex].gameObject.SetActive(true);
						break;

					// ASTEROIDS leaves the icon hidden by the loop above, so its slot shows only
					// the label.
					case ScoreType.ASTEROIDS:
						break;

					case ScoreType.COMBOS:
						ScoreIcons[cIndex].spriteName = "comboIcon";
						ScoreIcons[cIndex].gameObject.SetActive(true);
						break;

					case ScoreType.TRIPLE_COMBOS:
						ScoreIcons[cIndex].spriteName = "comboIcon";
						ScoreIcons[cIndex].gameObject.SetActive(true);
						break;

					// Any other type shows its icon with an empty sprite name.
					default:
						ScoreIcons[cIndex].spriteName = string.Empty;
						ScoreIcons[cIndex].gameObject.SetActive(true);
						break;
				}

				cIndex++;
			}
		}
	}
	
	/// <summary>
	/// The type must already hold a slot from InitializeScore, because its ScoresIndexes entry is
	/// used directly as an array index.
	/// </summary>
	public void InitializeScore(int type, int count)
	{
		ScoreLabels[ScoresIndexes[type]].text = "0 /" + count.ToString();
		MaxScores[type] = count;
	}
	
	public void ActivateChosenBonuses(List<ShopItemType> coinItems, int showId)
	{
		_showBonusTutFlag = false;

		// Old widgets are destroyed from the front until the list is empty, before the new list is
		// built.
		if (_activeBonuses != null && _activeBonuses.Count > 0)
		{
			while (_activeBonuses.Count > 0)
			{
				NGUITools.Destroy(_activeBonuses[0]);
				_activeBonuses.RemoveAt(0);
			}
		}

		_activeBonuses = new List<GameObject>();

		for (int i = 0; i < coinItems.Count; i++)
		{
			GameObject bonus = NGUITools.AddChild(BonusContainer, BoughtBonusPrefab);
			// Outside AR, bonuses stack 160 units apart starting at -160 and move one unit back on
			// z. In AR they are 100 apart starting at -40. For i=2 both layouts give y +160.
			if (!GameHandler.Instance.IsAR)
			{
				bonus.transform.localPosition += Vector3.up * -160f + Vector3.up * (160f * i) + Vector3.back;
			}
			else
			{
				bonus.transform.localPosition += Vector3.up * -40f + Vector3.up * (100f * i);
			}
			
			bonus.GetComponent<BoughtBonusScript>().Init(coinItems[i], 1);
			bonus.GetComponent<UIWidget>().depth = 105;
			_activeBonuses.Add(bonus);
		}

		Debug.Log("TUT BONUS ID: " + showId);
		// showId is only tested for being positive. Otherwise its value is only logged.
		if (showId > 0)
		{
			_showBonusTutFlag = true;
		}
		
		// Built hidden. InitBonuses shows the container later.
		BonusContainer.SetActive(false);
	}

	public void InitBonuses()
	{
		// Outside AR mode BonusFg is first hidden, then re-shown below only when the tutorial flag
		// is set and bonuses exist.
		if (!LogHandler.instance.IsARGameMode)
		{
			BonusFg.SetActive(false);
		}

		if (_activeBonuses != null && _activeBonuses.Count > 0)
		{
			if (_showBonusTutFlag)
			{
				BonusFg.SetActive(true);
			}

			// The container is shown only when at least one bonus exists.
			BonusContainer.SetActive(true);
		}
	}
	
	/// <summary>
	/// Removing the widget from the list before destroying it keeps a later ActivateChosenBonuses
	/// from destroying it twice.
	/// </summary>
	public void DestroyBonus(GameObject go)
	{
		_activeBonuses.Remove(go);
		NGUITools.Destroy(go);
	}

	
	public void Deactivate()
	{
		for (int i = 0; i < ScoreLabels.Length; i++)
		{
			ScoreLabels[i].transform.parent.gameObject.SetActive(false);
			ScoreIcons[i].gameObject.SetActive(false);
		}
		
		// Hides the bars' parents. InitializeFuel and InitializeAdditionalFuel toggle only the
		// bars themselves, not these parents.
		FuelBar.transform.parent.gameObject.SetActive(false);
		AdditionalFuelBar.transform.parent.gameObject.SetActive(false);
		LivesContainer.SetActive(false);
	}
	
	public void OnFuelValueChanged(float percent, float value)
	{
		if (_currentBar != null)
		{
			_currentBar.OnValueChanged(percent, value);
		}
	}
	
	/// <summary>
	/// Calls _currentBar without a null check, so one of the fuel initializers must have run first.
	/// </summary>
	public void OnLowFuelReset()
	{
		_currentBar.Reset();
	}
	
	/// <summary>
	/// Lives have no slot and are ignored. Other types render as value and goal, e.g. 2 with a goal
	/// of 5 gives "2 /5".
	/// </summary>
	public void OnScoreValueChanged(int type, int v)
	{
		if (type != (int)ScoreType.LIFES)
		{
			ScoreLabels[ScoresIndexes[type]].text = v.ToString() + " /" + MaxScores[type].ToString();
		}
	}
	
	public void OnComboChanged(int c)
	{
		// The pop tween replays only on the first combo step. Later steps change only the label.
		if (c == 1)
		{
			ComboTween.ResetToBeginning();
			ComboTween.PlayForward();
		}
		
		ComboLabel.text = "+" + c.ToString();
	}
	
	public void OnComboBroken()
	{
		ComboTween.ResetToBeginning();
	}
	
	public void OnTimerValueChanged(int time)
	{
		TimeLabel.text = time.ToString();
	}
	
	
	
	/// <summary>
	/// Starts the minus-life icon flying and delays the label and fill update by 0.8 s. The new
	/// count waits in _lifeCount for the coroutine.
	/// </summary>
	public void OnLivesValueDecreased(int v)
	{
		_lifeCount = v;
		MinusLifeIcon.SetActive(true);
		_mLifeScale.ResetToBeginning();
		_mLifePosition.ResetToBeginning();
		_mLifeScale.PlayForward();
		_mLifePosition.PlayForward();
		StartCoroutine(OnMinusLifeShown(0.8f));
	}
	
	IEnumerator OnMinusLifeShown(float time)
	{
		yield return new WaitForSeconds(time);
		// A whole life is gone, so the fill returns to full, the label flashes red, and the pulse
		// is stopped.
		LifeSprite.fillAmount = 1f;
		LivesLabel.text = _lifeCount.ToString();
		LivesLabel.GetComponent<TweenColor>().to = Color.red;
		LivesLabel.GetComponent<TweenColor>().ResetToBeginning();
		LivesLabel.GetComponent<TweenColor>().PlayForward();
		MinusLifeIcon.SetActive(false);
		_lifeScale.ResetToBeginning();
		_lifeScale.enabled = false;
	}
	
	/// <summary>
	/// percent sets the flying icon's shape now and becomes LifeSprite's fill after the 0.8 s
	/// delay. The lives number is left unchanged.
	/// </summary>
	public void OnLivesValueDecreasedPartly(float percent)
	{
		_mLifePartIcon.ChangeIconPart(percent);
		MinusLifePartIcon.SetActive(true);
		_mLifePartScale.ResetToBeginning();
		_mLifePartPosition.ResetToBeginning();
		_mLifePartScale.PlayForward();
		_mLifePartPosition.PlayForward();
		StartCoroutine(OnMinusLifePartShown(0.8f, percent));
	}
	
	IEnumerator OnMinusLifePartShown(float time, float percent)
	{
		yield return new WaitForSeconds(time);
		// The pulse restarts from the beginning on each partial loss and keeps going.
		_lifeScale.ResetToBeginning();
		_lifeScale.enabled = false;
		if (!_lifeScale.enabled)
		{
			_lifeScale.PlayForward();
		}
		
		LifeSprite.fillAmount = percent;
		LivesLabel.GetComponent<TweenColor>().to = Color.red;
		LivesLabel.GetComponent<TweenColor>().ResetToBeginning();
		LivesLabel.GetComponent<TweenColor>().PlayForward();
		MinusLifePartIcon.SetActive(false);
	}
	
	public void OnLifeReset()
	{
		_lifeScale.ResetToBeginning();
		_lifeScale.enabled = false;
		MinusLifeIcon.SetActive(false);
		MinusLifePartIcon.SetActive(false);
	}
	
	/// <summary>
	/// Applies at once, with no delay, and flashes the label green.
	/// </summary>
	public void OnLivesValueIncreased(int v)
	{
		LivesLabel.text = v.ToString();
		LifeSprite.fillAmount = 1f;
		
		LivesLabel.GetComponent<TweenColor>().to = Color.green;
		LivesLabel.GetComponent<TweenColor>().ResetToBeginning();
		LivesLabel.GetComponent<TweenColor>().PlayForward();
	}
	
	/// <summary>
	/// time is in seconds and counts down in Update. If time is zero or less, Update never runs the
	/// countdown and the icons stay visible until DeactivateParlyzTimer.
	/// </summary>
	public void ActivateParlyzTimer(string sName, float time)
	{
		ParlyzIcon.spriteName = sName;
		ParlyzMiniIcon.spriteName = sName;
		_parlyzTimer = time;
		_parlyzTime = time;
		ParlyzIcon.gameObject.SetActive(true);
		ParlyzMiniIcon.gameObject.SetActive(true);
		ParlyzIcon.fillAmount = 1f;
	}
	
	public void DeactivateParlyzTimer()
	{
		// Zeroing the timer stops Update's countdown, so this can also end the effect early.
		_parlyzTimer = 0f;
		ParlyzIcon.gameObject.SetActive(false);
		ParlyzMiniIcon.gameObject.SetActive(false);
	}
	
	public void SwitchPauseButton(bool state)
	{
		if (state)
		{
			PauseButton.SetActive(true);
		}
		else
		{
			PauseButton.SetActive(false);
		}
	}

	public void OnCameraReset()
	{
		GameHandler.Instance.ResetCamera();
	}

	public void OnTargetAim()
	{
		GameHandler.Instance.AimOnNextTarget();
		// When the aim button was the highlighted tutorial step, a click moves the highlight to
		// the forward button.
		if (_isTargetAimHighlighted)
		{
			HighlightTargetAimButton(false);
			HighlightForwardButton(true);
		}
	}

	public void OnForwardButtonClicked()
	{
		if (_isForwardHighlighted)
		{
			HighlightForwardButton(false);
		}
	}

	public void ActivateResetCameraButton(bool state)
	{
		if (state)
		{
			CameraResetButton.SetActive(true);
		}
		else
		{
			CameraResetButton.SetActive(false);
		}
	}

	public void ActivateTargetAimButton(bool state)
	{
		if (state)
		{
			TargetAimButton.SetActive(true);
		}
		else
		{
			TargetAimButton.SetActive(false);
		}
	}

	public void ActivateBatteryTargetIcon(bool state)
	{
		if (state)
		{
			BatteryTargetIcon.SetActive(true);
		}
		else
		{
			BatteryTargetIcon.SetActive(false);
		}
	}

	public void DisableTutFg()
	{
		if (BonusFg.activeSelf)
		{
			BonusFg.SetActive(false);
		}
	}

	public void HighlightTargetAimButton(bool state)
	{
		// false stops the stored pulse and restores scale 1. true starts a new pulse between 1 and
		// 1.2 with a 1-second cycle.
		if (!state)
		{
			_isTargetAimHighlighted = false;
			if (_highlightCoroutine != null)
			{
				StopCoroutine(_highlightCoroutine);
			}
			TargetAimButton.transform.localScale = Vector3.one;
		}
		else
		{
			_isTargetAimHighlighted = true;
			_highlightCoroutine = StartCoroutine(_onHighlightButton(TargetAimButton.transform, 1f, 1f, 1.2f));
		}
	}

	public void HighlightForwardButton(bool state)
	{
		if (!state)
		{
			_isForwardHighlighted = false;
			if (_highlightCoroutine != null)
			{
				StopCoroutine(_highlightCoroutine);
			}
			ForwardButton.transform.localScale = Vector3.one;
		}
		else
		{
			_isForwardHighlighted = true;
			_highlightCoroutine = StartCoroutine(_onHighlightButton(ForwardButton.transform, 1f, 1f, 1.2f));
		}
	}

	/// <summary>
	/// Runs until stopped. t wraps into [0,1), e.g. 0.98 plus 0.05 becomes 0.03, and the scale is
	/// min + curve(t)·(max−min) on every axis.
	/// </summary>
	private IEnumerator _onHighlightButton(Transform tr, float cycleTime, float min, float max)
	{
		float t = 0f;
		while (true)
		{
			yield return null;
			t += Time.deltaTime / cycleTime;
			if (t >= 1f)
			{
				t--;
			}
			tr.localScale = Vector3.one * min + _highlightCurve.Evaluate(t) * (max - min) * Vector3.one;
		}
	}
}
