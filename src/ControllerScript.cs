/*
 * On-screen control that exposes whether it is held through IsPressed and runs Callback on click.
 * Setting IsDisabled greys the sprite and clears the press; while disabled, presses and clicks are
 * ignored.
 */
using System;
using UnityEngine;

public class ControllerScript : MonoBehaviour
{
    private static Color _disabledColor = new Color32(66,66,66,255);

    private bool _isDisabled;
    public bool IsPressed;
    public System.Action Callback; 
    private UISprite _sprite;

    public bool IsDisabled
    {
        set
        {
            _isDisabled = value;
            if (value)
            {
                _sprite.color = _disabledColor;
                // Releases the press so a control disabled while held does not stay pressed.
                Reset();
            }
            else
            {
                _sprite.color = Color.white;
            }
        }
    }

    void Awake()
    {
        // IsDisabled uses _sprite, so it must not be set before Awake has run.
        _sprite = GetComponent<UISprite>();
    }

    void OnPress(bool state)
    {
        if (!_isDisabled)
        {
            if (state)
            {
                IsPressed = true;
            }
            else
            {
                IsPressed = false;
            }
        }
    }

    void OnClick()
    {
        if (!_isDisabled)
        {
            if (Callback != null)
            {
                Callback();
            }
        }
    }

    public void Reset()
    {
        IsPressed = false;
    }
}
