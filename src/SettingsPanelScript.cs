/*
 * Settings panel that mirrors the persisted settings held by LogHandler into toggle buttons and
 * language sprites, and writes each change back. Init wires every StateButtonScript to a handler
 * that updates LogHandler and saves at once. The sound and music handlers also pass the state on
 * to AudioManager. Open stores a callback, which OnClose runs before sliding the panel out through
 * MovePanelScript.
 */
using System;
using UnityEngine;

public class SettingsPanelScript : MonoBehaviour {
    public PromoPopupScript PromoPopup;

    public StateButtonScript SettingsSound;
    public StateButtonScript SettingsMusic;
    public StateButtonScript SettingsSpaceAR;
    public StateButtonScript SettingsInvCam;

    public UISprite RusButton;
    public UISprite EngButton;

    private Action _callback;

    public void Init() {
        SettingsSound.Init(LogHandler.instance.SoundIsOn, OnSoundStateChange);
        SettingsMusic.Init(LogHandler.instance.MusicIsOn, OnMusicStateChange);
        SettingsSpaceAR.Init(LogHandler.instance.SpaceARIsOn, OnSpaceARStateChange);
        // The inverted-camera setting is stored as an int: -1 shows as checked, and any other
        // value shows as unchecked.
        SettingsInvCam.Init(LogHandler.instance.InversedCameraIsOn == -1, OnInversedCameraStateChange);

        // Pushes the stored sound and music states to AudioManager when the panel is set up; as a
        // side effect this also saves the settings again.
        OnSoundStateChange(LogHandler.instance.SoundIsOn);
        OnMusicStateChange(LogHandler.instance.MusicIsOn);

        if(LogHandler.instance.LanguageInternationalFlag) {
            RusButton.spriteName = "frame_item_3";
            EngButton.spriteName = "icon_active";
        }
        else {
            EngButton.spriteName = "frame_item_3";
            RusButton.spriteName = "icon_active";
        }

        // The language buttons take clicks through UIEventTrigger lists on the same sprites that
        // show which language is active.
        EventDelegate.Add(EngButton.GetComponent<UIEventTrigger>().onClick, OnEngPressed);
        EventDelegate.Add(RusButton.GetComponent<UIEventTrigger>().onClick, OnRusPressed);
    }

	public void Open(Action callback) {
        _callback = callback;

        GetComponent<MovePanelScript>().Appear();
	}

    public void OnClose() {
        // _callback is set only by Open, so OnClose relies on Open having been called first.
        _callback();
        GetComponent<MovePanelScript>().Disappear();
    }

    public void OnRusPressed() {
        EngButton.spriteName = "frame_item_3";
        RusButton.spriteName = "icon_active";
        
        LogHandler.instance.LanguageInternationalFlag = false;
        LogHandler.instance.UpdateLanguageLabels();
        LogHandler.instance.SaveSettings();
    }

    public void OnEngPressed() {
        RusButton.spriteName = "frame_item_3";
        EngButton.spriteName = "icon_active";
        
        LogHandler.instance.LanguageInternationalFlag = true;
        LogHandler.instance.UpdateLanguageLabels();
        LogHandler.instance.SaveSettings();
    }

    public void OnPromoPressed() {
        PromoPopup.SendPopup.SetActive(true);
    }
    
    void OnSoundStateChange(bool state) {
        LogHandler.instance.SoundIsOn = state;
        LogHandler.instance.SaveSettings();

        AudioManager.instance.SwitchSoundState(state);
    }

    void OnMusicStateChange(bool state) {
        LogHandler.instance.MusicIsOn = state;
        LogHandler.instance.SaveSettings();

        AudioManager.instance.SwitchMusicState(state);
    }

    void OnSpaceARStateChange(bool state) {
        LogHandler.instance.SpaceARIsOn = state;
        LogHandler.instance.SaveSettings();
    }

    void OnInversedCameraStateChange(bool state) {
        // Checked (true) stores -1 and unchecked stores 1, matching the comparison in Init.
        LogHandler.instance.InversedCameraIsOn = (!state) ? 1 : -1;
        LogHandler.instance.SaveSettings();
    }
}
