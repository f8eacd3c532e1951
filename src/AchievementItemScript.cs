/*
 * Fills one achievement tile and reports taps on it. Init shows a rank lock when the player's rank
 * is below the achievement's; otherwise it shows the unlocked mark if the achievement is recorded
 * as earned. A click hands the position index, tap point and localized text to the callback, whose
 * signature matches AchievementInfoPopup's Init and ClosePopup.
 */
using UnityEngine;
using System;

public class AchievementItemScript : MonoBehaviour {
	
	public GameObject UnlockedIcon;
	public GameObject Locker;
	public UILabel LockerLabel;
	public UISprite Icon;
	
	private Achievement _data;
	private int _posIndex;
	
	private Action<int, Vector3, string, string> _callback;
	
	public void Init(int posInd, Achievement a, Action<int, Vector3, string, string> callback)
	{
		_callback = callback;
		_data = a;
		_posIndex = posInd;
		// The icon sprite is named by the numeric id, e.g. Id 7 uses sprite "7".
		Icon.spriteName = a.Id.ToString();
		
		if(LogHandler.instance.CurrentRank < _data.Rank)
		{
			Locker.SetActive(true);
			if(LogHandler.instance.LanguageInternationalFlag)
			{
				LockerLabel.text = "Rank " + _data.Rank;
			}
			else
			{
				LockerLabel.text = "Ранг " + _data.Rank;
			}
		}
		else
		{
			bool val;
			// TryGetValue leaves val false for an absent type, so unrecorded achievements count as
			// not earned.
			LogHandler.instance.CurrentAchievements.TryGetValue((AchievementType)_data.Id, out val);
			if(val)
			{
				UnlockedIcon.SetActive(true);
			}
		}
	}
	
	public void UnlockAchievement()
	{
		UnlockedIcon.SetActive(true);
	}
	
	private void OnClick()
	{
		if(LogHandler.instance.LanguageInternationalFlag)
		{
			// lastHit.point is the world-space point of the tap, used as the popup's position.
			_callback(_posIndex, UICamera.lastHit.point, _data.Name, _data.Description);
		}
		else
		{
			_callback(_posIndex, UICamera.lastHit.point, _data.NameRu, _data.DescriptionRu);
		}
	}
}
