/*
 * Shows one popup with an achievement's name and description at a given point, scaled in and out
 * by its TweenScale. Init places and fills it, then plays the tween forward, and a click plays it
 * in reverse. ClosePopup instead stores new content and plays the tween in reverse.
 * OnPopupStateChanged, attached in Start to the tween's finish, then applies the stored content
 * and scales the popup in again, so one popup can hop from item to item.
 */
using UnityEngine;

public class AchievementInfoPopup : MonoBehaviour {
	
	public bool IsOpened;
	public UILabel Name;
	public UILabel Description;
	
	private int _posIndex;
	private Vector3 _pos;
	private string _name;
	private string _description;
	private bool _isClosing;
	
	private void Start()
	{
		gameObject.GetComponent<TweenScale>().onFinished.Add(new EventDelegate(OnPopupStateChanged));
	}
	
	public void Init(int posIndex, Vector3 pos, string name, string description)
	{
		// Indexes 0, 1 and 2 all set the same position with z flattened to 0; any other index
		// leaves the popup where it was.
		if(posIndex == 0)
		{
			transform.position = new Vector3(pos.x,pos.y,0);
		}
		else if(posIndex== 1)
		{
			transform.position = new Vector3(pos.x,pos.y,0);		
		}
		else if(posIndex == 2)
		{
			transform.position = new Vector3(pos.x,pos.y,0);	
		}
		Name.text = name;
		Description.text = description;
		IsOpened = true;
		gameObject.GetComponent<TweenScale>().PlayForward();
	}
	
	private void OnClick()
	{
		gameObject.GetComponent<TweenScale>().PlayReverse();
		IsOpened = false;	
	}
	
	public void ClosePopup(int posIndex, Vector3 pos, string name, string desc)
	{
		_posIndex = posIndex;
		_pos = pos;
		_name = name;
		_description = desc;
		_isClosing = true;
		gameObject.GetComponent<TweenScale>().PlayReverse();
	}
	
	public void OnPopupStateChanged()
	{
		// Only the reverse run started by ClosePopup reopens the popup. The forward finish and a
		// click's reverse also fire this callback but find _isClosing false, because it is cleared
		// before the forward run starts.
		if(_isClosing)
		{
			_isClosing = false;
			if(_posIndex == 0)
			{
				transform.position = new Vector3(_pos.x, _pos.y, 0);
			}
			else if(_posIndex== 1)
			{
				transform.position = new Vector3(_pos.x, _pos.y, 0);		
			}
			else if(_posIndex == 2)
			{
				transform.position = new Vector3(_pos.x, _pos.y, 0);	
			}
			Name.text = _name;
			Description.text = _description;
			
			gameObject.GetComponent<TweenScale>().PlayForward();
			IsOpened = true;
		}
	}
}
