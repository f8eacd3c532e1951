/*
 * Two-state toggle button. Init sets the state and callback without calling the callback, and each
 * click flips the state, updates the checkmark and icon, then reports the new state.
 */
using System;
using UnityEngine;

public class StateButtonScript : MonoBehaviour {
    public GameObject Checked;
    public UISprite Icon;

    bool _state;
    Action<bool> _callback;

    public void Init(bool state, Action<bool> callback) {
        _state = state;
        _callback = callback;

        if(state) {
            Checked.SetActive(true);
            Icon.spriteName = "icon_active";
        }
        else {
            Checked.SetActive(false);
            Icon.spriteName = "frame_item_3";
        }
    }

    void OnClick() {
        _state = !_state;

        if(_state) {
            Checked.SetActive(true);
            Icon.spriteName = "icon_active";
        }
        else {
            Checked.SetActive(false);
            Icon.spriteName = "frame_item_3";
        }

        // _callback must have been set by Init before the first click.
        _callback(_state);
    }
}
