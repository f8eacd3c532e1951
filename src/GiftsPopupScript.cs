/*
 * Shows a reward popup with one icon per prize and hands those icons over when the player
 * confirms. Init fills icons in list order and shows the popup. OnGetPressed hides it, passes the
 * sprite names, icons and level flag to GameHandler.OnGiftsGet, and then restarts each icon's
 * scale and position tweens.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftsPopupScript : MonoBehaviour 
{
	public UISprite[] Icons;
	public GameObject TransitionContainer;
	public UIGrid Grid;
	public UILabel Description;

	private string[] spriteNames;
	private List<UISprite> _cTransitionIcons;
	private bool _nextLevelFlag;
	
	public void Init(List<int> prizesCount, string[] prizesSpriteNames, bool nextLevelFlag, string desc)
	{

		_nextLevelFlag = nextLevelFlag;
		TransitionContainer.SetActive(true);
		
		Description.text = desc;
		spriteNames = prizesSpriteNames;
		
		for (int i = 0; i < Icons.Length; i++)
		{
			Icons[i].gameObject.SetActive(false);
		}
		
		_cTransitionIcons = new List<UISprite>();
		// prizesCount and prizesSpriteNames are parallel lists, and there must be no more prizes
		// than Icons. Each icon's first child label shows the count, e.g. 3 gives "+3".
		for (int i = 0; i < prizesCount.Count; i++)
		{
			Icons[i].gameObject.SetActive(true);
			
			Icons[i].spriteName = prizesSpriteNames[i];
			Icons[i].transform.GetChild(0).GetComponent<UILabel>().text = "+" + prizesCount[i].ToString();
			_cTransitionIcons.Add(Icons[i]);
		}
		
		// The grid is laid out again after the set of active icons changes.
		Grid.Reposition();
		gameObject.SetActive(true);
	}

	public void OnGetPressed()
	{
		gameObject.SetActive(false);
		GameHandler.Instance.OnGiftsGet(spriteNames, _cTransitionIcons, _nextLevelFlag);
		
		for (int i = 0; i < _cTransitionIcons.Count; i++)
		{
			TweenScale ts = _cTransitionIcons[i].GetComponent<TweenScale>();
			TweenPosition tp = _cTransitionIcons[i].GetComponent<TweenPosition>();
			
			ts.ResetToBeginning();
			ts.Play();
			
			tp.ResetToBeginning();
			tp.Play();
		}
	}
}
