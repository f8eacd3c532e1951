/*
 * Draws a chosen-item slot in one of three states, filled (Init), empty (Deinit) or locked (Lock).
 * Each state sets all three child visuals explicitly.
 */
using UnityEngine;

public class ChosenItemIconScript : MonoBehaviour {
	
	public UISprite Icon;
	public GameObject OkIcon;
	public GameObject LockIcon;
	
	private void Awake()
	{
		LockIcon.SetActive(false);
	}
	
	public void Init(string iconName)
	{
		Icon.spriteName = iconName;
		Icon.gameObject.SetActive(true);
		OkIcon.SetActive(true);
		LockIcon.SetActive(false);
	}
	
	public void Deinit(int id)
	{
		Icon.gameObject.SetActive(false);
		OkIcon.SetActive(false);
		LockIcon.SetActive(false);
		// Id 0 gets "frame_item_1" and any other id gets "frame_item_2"; Init leaves the frame
		// sprite as it was.
		if(id == 0)
		{
			GetComponent<UISprite>().spriteName = "frame_item_1";
		}
		else
		{
			GetComponent<UISprite>().spriteName = "frame_item_2";
		}
	}
	
	public void Lock()
	{
		Icon.gameObject.SetActive(false);
		OkIcon.SetActive(false);
		LockIcon.SetActive(true);
		GetComponent<UISprite>().spriteName = "frame_item_3";
	}
}
