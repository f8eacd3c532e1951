/*
 * Switches a title sprite between its base name and an "_eng" variant to follow the language flag,
 * resizing the widget to the atlas sprite each time. _intFlag records whether the suffix is
 * applied, so it is added or stripped only once. Start applies the current language and subscribes
 * OnUpdated to later changes.
 */
using UnityEngine;

public class BandTitleScript : MonoBehaviour {
	
	private bool _intFlag;
	
	private void Start()
	{
		string spriteName = GetComponent<UISprite>().spriteName;
		if(LogHandler.instance.LanguageInternationalFlag)
		{
			if(!_intFlag)
			{
				GetComponent<UISprite>().spriteName = spriteName + "_eng";
			}
			// The widget takes the chosen sprite's native size, since the two variants can differ
			// in size.
			UISpriteData sData = GetComponent<UISprite>().GetAtlasSprite();
			GetComponent<UISprite>().width = sData.width;
			GetComponent<UISprite>().height = sData.height;
			_intFlag = true;
		}
		LogHandler.instance.onLanguageUpdated += OnUpdated;		
	}
	
	/// <summary>
	/// Unlike Start and OnUpdated, this appends the suffix without checking _intFlag, so the
	/// current name must still be the base name.
	/// </summary>
	public void OnTitleChanged()
	{
		string spriteName = GetComponent<UISprite>().spriteName;
		if(LogHandler.instance.LanguageInternationalFlag)
		{
			GetComponent<UISprite>().spriteName = spriteName + "_eng";
			UISpriteData sData = GetComponent<UISprite>().GetAtlasSprite();
			GetComponent<UISprite>().width = sData.width;
			GetComponent<UISprite>().height = sData.height;
			_intFlag = true;
		}
	}
	
	private void OnUpdated()
	{
		string spriteName = GetComponent<UISprite>().spriteName;
		if(LogHandler.instance.LanguageInternationalFlag)
		{
			if(!_intFlag)
			{
				GetComponent<UISprite>().spriteName = spriteName + "_eng";
			}
			UISpriteData sData = GetComponent<UISprite>().GetAtlasSprite();
			GetComponent<UISprite>().width = sData.width;
			GetComponent<UISprite>().height = sData.height;
			_intFlag = true;
		}
		else
		{
			if(_intFlag)
			{
				// Drops the last four characters, the length of "_eng", e.g. "title_eng" becomes
				// "title".
				GetComponent<UISprite>().spriteName = spriteName.Remove(spriteName.Length - 4, 4);
			}
			UISpriteData sData = GetComponent<UISprite>().GetAtlasSprite();
			GetComponent<UISprite>().width = sData.width;
			GetComponent<UISprite>().height = sData.height;
			_intFlag = false;
		}	
	}
}
