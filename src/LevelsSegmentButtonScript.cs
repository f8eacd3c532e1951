/*
 * Switches a level segment between an unlocked look, with model and play button, and a locked
 * look, with lock sprite and locked button. A click reports SegmentId to MenuHandler in either
 * state.
 */
using UnityEngine;

public class LevelsSegmentButtonScript : MonoBehaviour
{
	public int SegmentId;
	public GameObject LockSprite;
	public GameObject Model;
	public GameObject PlayButton;
	public GameObject LockedButton;
	
	private bool _isActive;
	
	public void Activate()
	{
		LockSprite.SetActive(false);
		Model.SetActive(true);
		PlayButton.SetActive(true);
		LockedButton.SetActive(false);
	}

	public void Deactivate()
	{
		LockSprite.SetActive(true);
		Model.SetActive(false);
		PlayButton.SetActive(false);
		LockedButton.SetActive(true);
	}
	
	public void OnClick()
	{
		MenuHandler.instance.OnLevelSegmentSelected(SegmentId);
	}
}
