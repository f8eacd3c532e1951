/*
 * Switches a button sprite between its base name and the same name with "_eng" appended, according
 * to LogHandler's language flag. _intFlag records whether the suffix is currently applied, so
 * language updates add or strip it only once.
 */
using System;
using UnityEngine;

public class StopButtonScript : MonoBehaviour {
    public Action ClickAction;

    UISprite _sprite;

    bool _intFlag;

	// Use this for initialization
	void Start () {
        _sprite = GetComponent<UISprite>();
        
        string spriteName = _sprite.spriteName;
        if(LogHandler.instance.LanguageInternationalFlag) {
            if(!_intFlag) _sprite.spriteName = spriteName + "_eng";
            _intFlag = true;
        }
        LogHandler.instance.onLanguageUpdated += OnUpdated;
	}

    public void OnTitleChanged() {
        
        string spriteName = _sprite.spriteName;
        
        if(LogHandler.instance.LanguageInternationalFlag) {
            _sprite.spriteName = spriteName + "_eng";
            _intFlag = true;
        }
    }

    void OnUpdated() {

        string spriteName = _sprite.spriteName;
        
        if(LogHandler.instance.LanguageInternationalFlag) {
            if(!_intFlag) _sprite.spriteName = spriteName + "_eng";
            _intFlag = true;
        }
        else {
            // Strips the last four characters, which are the "_eng" suffix; for example, "btn_eng"
            // becomes "btn".
            if(_intFlag) _sprite.spriteName = spriteName.Remove(spriteName.Length - 4, 4);
            _intFlag = false;
        }
    }
}
