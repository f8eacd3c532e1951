// The menu's jobs (JOBS.md J1-J26, J44, J45), each run from the start's MenuScene through the
// game's own scripts, the way a player's taps reach them.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Helpers here chain the player's taps to reach a screen; LH, Saved, Find, Tap, Showing,
    /// Shown, Seconds, StepUntil and NoErrors come from MenuTest.
    /// </summary>
    public class MenuJobTests : MenuTest
    {
        static void Rate(params int[] ratings)
        {
            // Only the given leading levels are written; later entries keep what they had, -1 on a
            // new player, so Rate(3, 2, 0) leaves levels 0 to 2 open and the rest locked.
            for (int i = 0; i < ratings.Length; i++) LH.LevelRatings[i] = ratings[i];
            LH.SaveLevelRatings();
        }

        /// <summary>
        /// Music plays on the manager's first AudioSource; LastSfx takes the last source, which the
        /// tests read as the latest sound effect.
        /// </summary>
        static AudioSource MusicSource => AudioManager.instance.GetComponents<AudioSource>()[0];
        static AudioSource LastSfx => AudioManager.instance.GetComponents<AudioSource>().Last();

        /// <summary>Main menu → standard mode → the character screen.</summary>
        static MenuHandler OpenCharacters()
        {
            MenuHandler menu = OpenMenu();
            // StartButton leads to the mode choice and NoARPlayButton picks the standard mode,
            // which opens the character screen.
            Tap(Find("StartButton"));
            Tap(Find("NoARPlayButton"));
            return menu;
        }

        /// <summary>The character screen's Play opens the level map; a segment button opens that segment.</summary>
        static MenuHandler OpenSegment(int id)
        {
            MenuHandler menu = OpenCharacters();
            Tap(menu.PlayButton);
            Tap(menu.LevelsSegmentButtons[id]);
            return menu;
        }

        /// <summary>
        /// The object's name is passed as the assertion message, so a failure tells which object
        /// was in the wrong state.
        /// </summary>
        static void Active(params GameObject[] objects) => Assert.All(objects, o => Assert.True(o.activeSelf, o.name));
        static void Inactive(params GameObject[] objects) => Assert.All(objects, o => Assert.False(o.activeSelf, o.name));

        /// <summary>
        /// A level button counts as clickable only while its Collider is enabled; J15 also shows a
        /// tap on a disabled one is refused.
        /// </summary>
        static bool Clickable(LevelButtonScript b) => b.GetComponent<Collider>().enabled;

        [Fact]
        public void J1_DatabaseLoadsAndFillsTheLevelButtons()
        {
            MenuHandler menu = OpenMenu();
            Assert.True(DatabaseHandler.Instance.IsInitialized);
            // The database is also written to a gamedata file under the persistent path.
            Assert.True(File.Exists(Path.Combine(PersistentPath, "gamedata")));
            // Segment init ran from the database's callback: each level button has its number and
            // an icon row built from level_data.message_icon.
            Assert.Equal(6, menu.LevelIconsContainers[0].transform.childCount);
            Assert.Equal("9", Find<LevelButtonScript>("Level9").NumberLabel.text);
            // Segment 1 starts at level 6, so its fourth icon row (index 3) belongs to level 9 and
            // shows only the fly-bomb and bomb icons, in that order.
            UISprite[] icons = menu.LevelIconsContainers[1].GetComponentsInChildren<LevelIconsContainer>()[3].Icons;
            Assert.Equal(new[] { "flyBombIcon", "bombIcon" }, icons.Where(i => i.gameObject.activeSelf).Select(i => i.spriteName));
        }

        [Fact]
        public void J2_PrivacyGateIsRememberedAndFollowsTheServerVersion()
        {
            OpenMenu();
            LockPrivacy privacy = Find<LockPrivacy>("LockPrivacy");
            // On a first launch the privacy block covers the menu until the player agrees.
            Assert.True(privacy.Block.activeSelf);
            // The version check reaches the server stand-in and stores its version.
            Assert.True(StepUntil(() => PlayerPrefs.GetInt("PrivacyAgreeServVer") == 1));

            Tap(Find("PrivacyReadButton"));
            // English is the default language, so the privacy text opens with lang=eng.
            Assert.Contains(Engine.Log, l => l.StartsWith("OpenURL: ") && l.EndsWith("/doc/?lang=eng"));
            Tap(Find("PrivacyYesButton"));
            Assert.False(privacy.Block.activeSelf);
            // Agreeing stores the flag and the version that was agreed to, 1 here.
            Assert.Equal(1, PlayerPrefs.GetInt("IsPrivacyAgree"));
            Assert.Equal(1, PlayerPrefs.GetInt("PrivacyAgreeLocalVer"));

            // Next launch: no block, and the banner is created now that the player agreed. The
            // server now has a newer text: it is read this time and shows the block on the launch after.
            GameServer.PrivacyVersion = 2;
            // The raised version is put back to 1 in finally, so later tests see the first version
            // even if an assertion throws.
            try
            {
                Engine.Reset();
                // Earlier AdMob calls are cleared so only this launch's banner call is looked for.
                AdMobAndroid.Calls.Clear();
                OpenMenu();
                Assert.False(Find<LockPrivacy>("LockPrivacy").Block.activeSelf);
                Assert.Contains(AdMobAndroid.Calls, c => c.StartsWith("createBanner("));
                Assert.True(StepUntil(() => PlayerPrefs.GetInt("PrivacyAgreeServVer") == 2));
                // This launch stored server version 2 against the agreed 1, so the launch after it
                // shows the block again.
                Engine.Reset();
                OpenMenu();
                Assert.True(Find<LockPrivacy>("LockPrivacy").Block.activeSelf);
            }
            finally { GameServer.PrivacyVersion = 1; }
        }

        [Fact]
        public void J8_MenuMusicClickSoundAndSettingsSwitches()
        {
            MenuHandler menu = OpenMenu();
            Assert.True(AudioManager.instance.MusicIsPlaying);
            // The menu music clip starts unmuted as soon as the menu opens.
            Assert.Equal("Menu", MusicSource.clip.name);
            Assert.False(MusicSource.mute);

            Tap(Find("StartButton"));
            Assert.Equal("Click", LastSfx.clip.name);
            Assert.True(LastSfx.isPlaying);
            Assert.False(LastSfx.mute);

            SettingsPanelScript settings = menu.SettingsPanel.GetComponent<SettingsPanelScript>();
            // Sound is switched off first and music second; both flags end false and both keys are
            // saved as 0.
            Tap(settings.SettingsSound);
            Tap(settings.SettingsMusic);
            Assert.Equal((false, false), (LH.SoundIsOn, LH.MusicIsOn));
            // The default of 1 makes a missing key read as 1 and fail the check, so the zeros must
            // have been written.
            Assert.Equal((0, 0), (PlayerPrefs.GetInt("SoundIsOn", 1), PlayerPrefs.GetInt("MusicIsOn", 1)));
            Assert.True(MusicSource.mute && LastSfx.mute);
            Tap(Find("NoARPlayButton"));
            // A tap still plays Click after sound is off, only muted.
            Assert.Equal("Click", LastSfx.clip.name);
            Assert.True(LastSfx.mute);
            NoErrors();
        }

        [Fact]
        public void J9_LanguageSwitchRelabelsTheMenu()
        {
            MenuHandler menu = OpenMenu();
            UILabel title = Find<UILabel>("Title");
            UISprite titleSprite = Find<UISprite>("TitleSprite");
            Assert.Equal("Play", title.text);
            Assert.Equal("title_eng", titleSprite.spriteName);
            SettingsPanelScript settings = menu.SettingsPanel.GetComponent<SettingsPanelScript>();

            // Russian sets LanguageInternationalFlag to false, relabels the title and its sprite,
            // and swaps the two buttons' highlight sprites.
            Tap(settings.RusButton);
            Assert.False(LH.LanguageInternationalFlag);
            Assert.Equal("Играть", title.text);
            Assert.Equal("title_rus", titleSprite.spriteName);
            Assert.Equal("icon_active", settings.RusButton.spriteName);
            Assert.Equal("frame_item_3", settings.EngButton.spriteName);
            // The default of 1 makes the check fail unless a 0 was actually saved.
            Assert.Equal(0, PlayerPrefs.GetInt("LanguageInternationalFlag", 1));
            Tap(Find("StartButton"));
            Tap(Find("NoARPlayButton"));
            // A screen opened after the switch, the character screen, also uses the Russian name.
            Assert.Equal("Нолик", menu.CharacterName.text);

            Tap(settings.EngButton);
            Assert.Equal("Play", title.text);
            Assert.Equal("title_eng", titleSprite.spriteName);
            Assert.True(LH.LanguageInternationalFlag);
            NoErrors();
        }

        [Fact]
        public void J10_MainMenuOpensAndAReturnFromAGameOpensTheLevelMap()
        {
            // The title shows first; its start button's logo tween opens the main menu.
            MenuHandler menu = OpenTitle();
            Assert.False(menu.MainMenuContainer.activeInHierarchy);
            // PastTitle takes the menu past the title screen to the main menu.
            PastTitle();
            Tap(Find("StartButton"));
            Active(menu.NewGameContainer); Inactive(menu.MainMenuContainer);
            Tap(Find("NewGameBackButton"));
            Assert.True(menu.MainMenuContainer.activeSelf);
            // The first menu counts one session.
            Assert.Equal(1, LH.SessionsCount);

            // Back from a game on level 8 after its repair button was pressed: the level map opens
            // on segment 1 with its repair popup; the session is not counted again.
            LH.CurrentLevelId = 8;
            LH.RepairFlag = true;
            Rate(3, 3, 3, 3, 3, 3, 2, 1, 0);
            GameStart.Load("MenuScene");
            // Menu is read again after the scene load, because the earlier MenuHandler belonged to
            // the first scene.
            Engine.Run(3);
            NoErrors();
            menu = Menu;
            Showing(menu.LevelPanel);
            Active(menu.LevelsSegments[1].gameObject, menu.RepairPopup); Inactive(menu.LevelsSegments[0].gameObject);
            // RepairFlag is cleared once the repair popup is shown.
            Assert.False(LH.RepairFlag);
            Assert.Equal(1, LH.SessionsCount);
            // The persistent AudioManager came along; the scene made no second one.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());
            Assert.Equal(MusicClips.Menu, AudioManager.instance.CurrentMusicClipName);
            // The first menu's bank labels let go of the shop's events with their scene.
            Assert.Single(CurrencyShopHandler.OnBankCoinsChanged.GetInvocationList());
            Assert.Single(CurrencyShopHandler.OnBankBonesChanged.GetInvocationList());
        }

        [Fact]
        public void J11_StandardModeAndARRefusedUntilFourLevelsAreRated()
        {
            MenuHandler menu = OpenMenu();
            Tap(Find("StartButton"));
            // With no level rated, AR mode is refused and the character screen stays closed.
            Tap(menu.ARPlayButton);
            Active(menu.ARForbiddenPopup); Inactive(menu.CharacterContainer);
            Tap(Find("ARForbiddenCloseButton"));
            Assert.False(menu.ARForbiddenPopup.activeSelf);

            Tap(Find("NoARPlayButton"));
            Assert.False(LH.IsARGameMode);
            Active(menu.CharacterContainer, menu.CharDogs[0]); Inactive(menu.NewGameContainer);

            // Four rated levels are the threshold; after this, AR is let through and IsARGameMode
            // turns true.
            Rate(3, 2, 1, 1);
            menu = OpenMenu();
            Tap(Find("StartButton"));
            Tap(menu.ARPlayButton);
            Assert.True(LH.IsARGameMode);
            Active(menu.CharacterContainer); Inactive(menu.ARForbiddenPopup);
            NoErrors();
        }

        [Fact]
        public void J12_BrowsingCharacters()
        {
            // Character 5 is set to -1, which shows as coming soon; 0 is a character for sale and
            // a positive value an unlocked one, as the saved "1 1 0 0 0 0" after a purchase shows.
            LH.UnlockedChars[5] = -1;
            LH.SaveUnlockedChars();
            MenuHandler menu = OpenCharacters();
            Assert.Equal("Nolik", menu.CharacterName.text);
            Active(menu.PlayButton); Inactive(menu.BuyButton);

            Tap(Find("RightButton"));
            Assert.Equal("Simka", menu.CharacterName.text);
            Active(menu.BuyButton); Inactive(menu.PlayButton);
            // Simka costs 100 coins and is not yet bought, so Buy replaces Play.
            Assert.Equal("100", menu.CharacterPrice.text);
            Assert.Equal(0, LH.CurrentCharacterId);
            // CurrentCharacterId changes only once the 0.6 s slide has ended, not on the tap.
            Seconds(0.6f);
            Assert.Equal(1, LH.CurrentCharacterId);
            Assert.Equal(new Vector3(0, -260, -300), menu.CharDogs[1].transform.localPosition);

            Tap(Find("LeftButton"));
            // Two taps left from character 1 wrap round, 1 to 0 to 5.
            Tap(Find("LeftButton"));
            Seconds(0.6f);
            Assert.Equal(5, LH.CurrentCharacterId);
            Assert.Equal("Firer", menu.CharacterName.text);
            Active(menu.SoonLabel); Inactive(menu.BuyButton, menu.PlayButton);

            Tap(Find("CharacterBackButton"));
            Active(menu.Dogs[0]); Inactive(menu.CharacterContainer);
            // Coming back to the screen, the current character is still one for later.
            Tap(Find("NoARPlayButton"));
            // The price row is hidden as well for a character that is coming soon.
            Active(menu.SoonLabel); Inactive(menu.BuyButton, menu.PlayButton, menu.CharacterPrice.transform.parent.gameObject);
            NoErrors();
        }

        [Fact]
        public void J13_BuyingACharacterWithCoins()
        {
            // 150 coins less Simka's 100 leaves the 50 checked below, in the field, in PlayerPrefs
            // and on the bank label.
            Saved("BankCoins", 150);
            MenuHandler menu = OpenCharacters();
            Tap(Find("RightButton"));
            Seconds(0.6f);
            Tap(menu.BuyButton);
            Assert.True(menu.BuyCharPopup.activeSelf);
            Assert.Equal("Buy Simka ?", menu.BuyCharLabel.text);
            Tap(Find("BuyCharAcceptButton"));
            Assert.False(menu.BuyCharPopup.activeSelf);
            Assert.Equal(50, LH.BankCoins);
            Assert.Equal(50, PlayerPrefs.GetInt("BankCoins"));
            // Character 1 turns from 0 (for sale) to 1 (unlocked) in the saved list.
            Assert.Equal("1 1 0 0 0 0", PlayerPrefs.GetString("UnlockedChars"));
            Assert.Equal("50", Find<UILabel>("BankCoins").text);
            Active(menu.PlayButton); Inactive(menu.BuyButton);

            // 50 coins do not buy the next one: the no-money popup leads to the currency shop.
            Tap(Find("RightButton"));
            Seconds(0.6f);
            // The next character costs more than 50, so Buy opens the no-money popup instead of
            // the buy popup.
            Tap(menu.BuyButton);
            Active(menu.BuyCharNoMoneyPopup); Inactive(menu.BuyCharPopup);
            Tap(Find("BuyCharBuyMoneyButton"));
            Assert.False(menu.BuyCharNoMoneyPopup.activeSelf);
            Showing(menu.CurrencyShopPanel);
            Assert.Equal(50, LH.BankCoins);
            Assert.Equal(0, LH.UnlockedChars[2]);
            NoErrors();
        }

        [Fact]
        public void J14_LevelMapAndSegmentsOpenByRatingsAndRepairs()
        {
            // All six levels of segment 0 are rated but level 6 is still -1, so segment 1 stays
            // locked.
            Rate(3, 2, 1, 3, 3, 1);
            MenuHandler menu = OpenCharacters();
            Tap(menu.PlayButton);
            Showing(menu.GlobalLevelsPanel);
            Active(menu.LevelsSegmentButtons[0].PlayButton, menu.LevelsSegmentButtons[1].LockedButton); Inactive(menu.LevelsSegmentButtons[1].PlayButton);

            Tap(menu.LevelsSegmentButtons[0]);
            Showing(menu.LevelPanel);
            LevelButtonScript level0 = Find<LevelButtonScript>("Level0"), level2 = Find<LevelButtonScript>("Level2");
            // Stars shown match the rating: 3 on level 0, 1 on level 2.
            Assert.Equal(3, level0.Stars.Count(s => s.gameObject.activeSelf));
            Assert.Equal(1, level2.Stars.Count(s => s.gameObject.activeSelf));
            Assert.True(Clickable(Find<LevelButtonScript>("Level5")));
            // Five paths between the six levels and one to the repair button.
            Assert.Equal(6, menu.LevelsSegments[0].LevelContainer.GetComponentsInChildren<MeshRenderer>().Length);
            Assert.True(Find<RepairButtonScript>("RepairButton").Button.activeSelf);

            Tap(Find("LevelSegmentCloseButton"));
            // One step is needed because the path objects are destroyed only at the end of the
            // frame.
            Engine.Step();
            Showing(menu.GlobalLevelsPanel);
            Assert.Equal(0, menu.LevelsSegments[0].LevelContainer.GetComponentsInChildren<MeshRenderer>().Length);
            // A locked segment's button opens a popup rather than the segment.
            Tap(menu.LevelsSegmentButtons[1].LockedButton);
            Assert.True(menu.LockedSegmentPopup.activeSelf);
            Tap(Find("LockedSegmentPopupCloseButton"));
            Assert.False(menu.LockedSegmentPopup.activeSelf);
            Tap(Find("GlobalLevelsCloseButton"));
            Showing(menu.MainMenuPanel);

            // Once segment 0 is repaired (its boundary level open), segment 1 opens with one level.
            LH.RepairStagesStates[0] = 1;
            // Level 6 is now open at 0 and segment 0's repair stage is set, so segment 1 plays
            // with level 6 clickable and level 7 still locked.
            Rate(3, 2, 1, 3, 3, 1, 0);
            menu = OpenSegment(1);
            Assert.True(menu.LevelsSegmentButtons[1].PlayButton.activeSelf);
            Assert.True(Clickable(Find<LevelButtonScript>("Level6")));
            Assert.False(Clickable(Find<LevelButtonScript>("Level7")));
            Assert.True(menu.LevelsSegments[1].Fg.activeSelf);
            NoErrors();
        }

        [Fact]
        public void J15_StartingALevelLoadsTheGameSceneWithItsId()
        {
            // Levels 0 to 2 are open, so level 3's collider is off and a tap on it is refused.
            Rate(3, 2, 0);
            MenuHandler menu = OpenSegment(0);
            Assert.False(Clickable(Find<LevelButtonScript>("Level3")));
            Assert.False(UICamera.Tap(Find("Level3")));
            Tap(Find("Level2"));
            // Tapping a level stores its id and counts one standard-mode start before the loading
            // panel shows.
            Assert.Equal(2, LH.CurrentLevelId);
            Assert.Equal(1, PlayerPrefs.GetInt("StandardModeCount"));
            Showing(menu.LoadingPanel);
            Engine.Step();
            NoErrors();
            // Two steps in, the loading label reads 90 % and the standard game scene is loaded
            // with the level id kept.
            Engine.Step();
            Assert.Equal("90 %", menu.LoadingLabel.text);
            Assert.Equal("NoARGameSceneBone", Engine.LoadedScene);
            Assert.Equal(2, LH.CurrentLevelId);

            // AR mode (four rated levels) loads the AR scene; its map skips the first four levels.
            Engine.Reset();
            // Four rated levels plus an open level 4 allow AR mode, whose map starts at level 4,
            // so level 1 cannot be clicked.
            Rate(3, 2, 1, 1, 0);
            menu = OpenMenu();
            Tap(Find("StartButton"));
            Tap(menu.ARPlayButton);
            Tap(menu.PlayButton);
            Tap(menu.LevelsSegmentButtons[0]);
            Assert.False(Clickable(Find<LevelButtonScript>("Level1")));
            Tap(Find("Level4"));
            // The start is counted under ARModeCount, not StandardModeCount.
            Assert.Equal(1, PlayerPrefs.GetInt("ARModeCount"));
            Engine.Run(2);
            Assert.Equal("ARGameScene", Engine.LoadedScene);
            Assert.Equal(4, LH.CurrentLevelId);
        }

        [Fact]
        public void J16_EnergyShowsAndRestoresOverTime()
        {
            // The menu's clock takes the server's time, which comes in whole seconds.
            double now = GameServer.UnixTime();
            Saved("CurrentEnergy", 3);
            // The round-trip format with the invariant culture lets the saved time be read back as
            // the same double in any locale.
            Saved("EnergyTime", (now - 590).ToString("R", CultureInfo.InvariantCulture));
            MenuHandler menu = OpenMenu();
            Assert.Equal(new[] { true, true, true, false, false }, menu.EnergyLabel.Bars.Select(b => b.activeSelf));
            Assert.True(menu.EnergyTimer.transform.parent.gameObject.activeSelf);
            Assert.Matches("^0:(09|10)$", menu.EnergyTimer.GetComponent<UILabel>().text);
            // Its reply comes in real time, and these frames run faster: it is taken first.
            Assert.True(StepUntil(() => Engine.Log.Contains("ALL GOOD")));

            // Twelve one-second frames pass the 10 s mark: energy goes to 4, is saved, a fourth
            // bar lights and the new period shows a little under 10 minutes.
            Engine.Run(12, 1f);
            Assert.Equal(4, LH.CurrentEnergy);
            Assert.Equal(4, PlayerPrefs.GetInt("CurrentEnergy"));
            Assert.Equal(4, menu.EnergyLabel.Bars.Count(b => b.activeSelf));
            Assert.Matches("^9:[45]\\d$", menu.EnergyTimer.GetComponent<UILabel>().text);

            // The last unit fills the bar and hides the timer.
            Engine.Run(600, 1f);
            Assert.Equal(5, LH.CurrentEnergy);
            Assert.False(menu.EnergyTimer.transform.parent.gameObject.activeSelf);
            Assert.True(LH.EnergyTime < 0);
            NoErrors();
        }

        [Fact]
        public void J17_BuyingEnergyWithCoins()
        {
            // 45 coins and energy 2 leave 3 units missing: all costs 3 × 10 = 30, one costs 10.
            Saved("BankCoins", 45);
            Saved("CurrentEnergy", 2);
            MenuHandler menu = OpenMenu();
            Tap(Find("EnergyButton"));
            Assert.True(menu.BuyEnergyPopup.activeSelf);
            Assert.Equal("30", menu.AllEnergyPrice.text);
            Assert.Equal("10", menu.OneEnergyPrice.text);
            Tap(Find("BuyOneEnergyButton"));
            Assert.False(menu.BuyEnergyPopup.activeSelf);
            // 45 - 10 = 35 coins, energy 3, three bars lit.
            Assert.Equal(35, LH.BankCoins);
            Assert.Equal(3, PlayerPrefs.GetInt("CurrentEnergy"));
            Assert.Equal(3, menu.EnergyLabel.Bars.Count(b => b.activeSelf));

            Tap(Find("EnergyButton"));
            // With 2 units missing the full price drops to 20; buying it leaves 15 coins and full
            // energy.
            Assert.Equal("20", menu.AllEnergyPrice.text);
            Tap(Find("BuyAllEnergyButton"));
            Assert.Equal(15, PlayerPrefs.GetInt("BankCoins"));
            Assert.Equal(5, LH.CurrentEnergy);
            Assert.Equal("15", Find<UILabel>("BankCoins").text);
            Assert.False(menu.EnergyTimer.transform.parent.gameObject.activeSelf);
            // EnergyTime turns negative only after the next frame, not at the purchase.
            Engine.Step();
            Assert.True(LH.EnergyTime < 0);
            NoErrors();
        }

        [Fact]
        public void J17_RestoringEnergyFromTheCharacterScreenAndShortOfCoins()
        {
            // Energy 0 swaps Play for Restore on the character screen.
            Saved("BankCoins", 15);
            Saved("CurrentEnergy", 0);
            MenuHandler menu = OpenCharacters();
            Active(menu.RestoreButton); Inactive(menu.PlayButton);
            Tap(menu.RestoreButton);
            // Restoring costs 10 coins for one unit (15 to 5), then goes on to the level map.
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentEnergy"));
            Assert.Equal(5, PlayerPrefs.GetInt("BankCoins"));
            Showing(menu.GlobalLevelsPanel);

            // 5 coins buy no energy: the currency shop opens instead.
            Tap(Find("EnergyButton"));
            Tap(Find("BuyOneEnergyButton"));
            Assert.True(Shown(menu.CurrencyShopPanel));
            Assert.Equal(1, LH.CurrentEnergy);
            Assert.Equal(5, LH.BankCoins);
            Tap(menu.CurrencyBackButton);
            Assert.False(Shown(menu.CurrencyShopPanel));
            NoErrors();
        }

        [Fact]
        public void J18_RepairingASegmentWithEnoughBatteries()
        {
            // Segment 0 is fully rated and ten batteries meet the 10/10 need, so Fix shows and
            // Cancel does not.
            Rate(3, 2, 1, 3, 3, 1);
            LH.CurrentRepairCount[0] = 10;
            LH.SaveCurrentRepairCount();
            MenuHandler menu = OpenSegment(0);
            RepairPopupScript popup = menu.RepairPopup.GetComponent<RepairPopupScript>();
            Tap(Find("RepairButton"));
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("10/10", popup.ProgressLabel.text);
            Active(popup.FixButton); Inactive(popup.CancelButton);

            Tap(popup.FixButton);
            Assert.True(popup.Lightning.activeSelf);
            // After the lightning the popup closes by 2.2 s and the repair is stored.
            Seconds(2.2f);
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(1, LH.RepairStagesStates[0]);
            // The repair opens level 6 at 0, seen in the saved ratings "3 2 1 3 3 1 0 -1", and the
            // map returns to the segment list with segment 1 playable.
            Assert.StartsWith("1 0", PlayerPrefs.GetString("RepairStagesStates"));
            Assert.Equal(0, LH.LevelRatings[6]);
            Assert.StartsWith("3 2 1 3 3 1 0 -1", PlayerPrefs.GetString("LevelRatings"));
            Assert.True(menu.NewSegmentPopup.activeSelf);
            Showing(menu.GlobalLevelsPanel);
            Assert.True(menu.LevelsSegmentButtons[1].PlayButton.activeSelf);
            Tap(Find("NewSegmentPopupCloseButton"));
            Assert.False(menu.NewSegmentPopup.activeSelf);
            NoErrors();
        }

        [Fact]
        public void J19_SettingsOpenSaveAndComeBack()
        {
            MenuHandler menu = OpenMenu();
            Tap(Find("SettingsButton"));
            Showing(menu.SettingsPanel);
            SettingsPanelScript settings = menu.SettingsPanel.GetComponent<SettingsPanelScript>();
            // SpaceAR goes from on to off and the inverted camera from 1 to -1, saved at once.
            Tap(settings.SettingsSpaceAR);
            Tap(settings.SettingsInvCam);
            Assert.False(LH.SpaceARIsOn);
            Assert.Equal(-1, LH.InversedCameraIsOn);
            Assert.Equal(-1, PlayerPrefs.GetInt("InversedCameraIsOn"));
            Tap(Find("CloseButton"));
            Showing(menu.MainMenuPanel);

            Engine.Reset();
            menu = OpenMenu();
            settings = menu.SettingsPanel.GetComponent<SettingsPanelScript>();
            // After a restart each checkbox shows the saved value; sound was not touched and stays
            // on.
            Active(settings.SettingsInvCam.Checked, settings.SettingsSound.Checked); Inactive(settings.SettingsSpaceAR.Checked);
            Assert.Equal("frame_item_3", settings.SettingsSpaceAR.Icon.spriteName);
            NoErrors();
        }

        [Fact]
        public void J21_CurrencyShopAndItsTabs()
        {
            MenuHandler menu = OpenMenu();
            Tap(Find("ShopButton"));
            Showing(menu.CurrencyShopPanel);
            CurrencyShopHandler shop = menu.CurrencyShop;
            Active(shop.CoinsContainer); Inactive(shop.BonesContainer);
            // The coins tab opens first; prices and counts are listed in the same order, smallest
            // pack first.
            Assert.Equal(new[] { "59 RUB", "283 RUB", "590 RUB" }, shop.CoinsPrices.Select(l => l.text));
            Assert.Equal(new[] { "50", "300", "1000" }, shop.CoinCounts.Select(l => l.text));

            // The tapped tab is highlighted with the button_green sprite.
            Tap(shop.BonesTitle);
            Assert.True(shop.BonesContainer.activeSelf);
            Assert.Equal("button_green", shop.BonesTitle.spriteName);
            Assert.Equal(new[] { "25", "150", "500" }, shop.BonesPrices.Select(l => l.text));
            Assert.Equal(new[] { "500", "3000", "10000" }, shop.BonesCounts.Select(l => l.text));
            Tap(shop.CoinsTitle);
            Assert.Equal("button_green", shop.CoinsTitle.spriteName);

            Tap(menu.CurrencyBackButton);
            Showing(menu.MainMenuPanel);
            NoErrors();
        }

        [Fact]
        public void J22_BuyingBonesWithCoins()
        {
            // The middle bones pack gives 3000 bones for 150 coins: 40 + 3000 = 3040 bones and 200
            // - 150 = 50 coins.
            Saved("BankCoins", 200);
            Saved("BankBones", 40);
            MenuHandler menu = OpenMenu();
            CurrencyShopHandler shop = menu.CurrencyShop;
            Tap(Find("ShopButton"));
            Tap(shop.BonesTitle);
            Tap(shop.BuyBonesButtons[1]);
            Assert.True(shop.AcceptBonesPopup.activeSelf);
            Assert.Equal("Buy 3000 batteries?", shop.AcceptBonesLabel.text);
            Tap(Find("AcceptBonesButton"));
            Assert.False(shop.AcceptBonesPopup.activeSelf);
            Assert.Equal(3040, PlayerPrefs.GetInt("BankBones"));
            Assert.Equal(50, PlayerPrefs.GetInt("BankCoins"));
            Assert.Equal("3040", menu.BankBonesLabel.text);
            Assert.Equal("50", Find<UILabel>("BankCoins").text);
            Assert.Contains(AudioManager.instance.GetComponents<AudioSource>(), a => a.clip?.name == "Buying" && a.isPlaying);

            // 50 coins fall short of 150, so the not-enough popup opens and the bones stay
            // unchanged.
            Tap(shop.BuyBonesButtons[1]);
            Active(shop.NotEnoughMoneyPopup); Inactive(shop.AcceptBonesPopup);
            Tap(Find("NoMoneyCloseButton"));
            Assert.False(shop.NotEnoughMoneyPopup.activeSelf);
            Assert.Equal(3040, LH.BankBones);
            NoErrors();
        }

        [Fact]
        public void J25_AchievementsListAndInfoPopup()
        {
            // The player is at rank 2 with achievement 105 saved as won.
            Saved("CurrentRank", 2);
            Saved("Achievements", "105");
            MenuHandler menu = OpenMenu();
            AchievementsHandler ach = Find<AchievementsHandler>("Achievements");
            Tap(Find("AchievementsButton"));
            Showing(menu.MainMenuPanel, menu.AchievementsPanel);
            Assert.Equal(DatabaseHandler.Instance.GetAchievementsData().Count, ach.Grid.transform.childCount);
            AchievementItemScript first = ach._achievementItems[(AchievementType)101];
            AchievementItemScript rank4 = ach._achievementItems[(AchievementType)103];
            AchievementItemScript won = ach._achievementItems[(AchievementType)105];
            // Achievement 103 needs rank 4, above the saved rank 2, so its locker shows; 101 is
            // neither locked nor won.
            Active(rank4.Locker); Inactive(first.Locker, first.UnlockedIcon);
            Assert.Equal("Rank 4", rank4.LockerLabel.text);
            Assert.True(won.UnlockedIcon.activeSelf);
            // The grid lays items 200 units apart, so the second child sits at x = 200.
            Assert.Equal(new Vector3(200, 0, 0), ach.Grid.transform.GetChild(1).localPosition);

            AchievementInfoPopup info = ach.InfoPopup.GetComponent<AchievementInfoPopup>();
            Tap(first);
            Assert.True(info.gameObject.activeSelf);
            Assert.True(info.IsOpened);
            Assert.Equal("Collector I", info.Name.text);
            Assert.Equal("Collect 100 batteries", info.Description.text);
            Seconds(1.2f);
            // Tapping another item while the popup is open swaps its text and leaves it open at
            // full scale.
            Tap(won);
            Seconds(1.2f);
            Assert.Equal("Good flight I", info.Name.text);
            Assert.True(info.IsOpened);
            Assert.Equal(Vector3.one, info.transform.localScale);
            Tap(Find("AchievementsCloseButton"));
            Showing(menu.MainMenuPanel);
            NoErrors();
        }

        [Fact]
        public void J26_RankInfoShowsTheBonesToTheNextRank()
        {
            OpenMenu();
            RankContainerScript rank = Find<RankContainerScript>("RankContainer");
            Tap(rank);
            // A new player at rank 1 needs 100 bones for rank 2.
            Assert.Equal("100 bones to the next rank", rank.RankInfoLabel.text);
            TweenAlpha fade = rank.RankInfoLabel.GetComponent<TweenAlpha>();
            Assert.False(fade.enabled);
            // The fade starts only after about 5 s of showing the info.
            Seconds(5.2f);
            Assert.True(fade.enabled);
            NoErrors();
        }

        [Fact]
        public void J44_WipingSavedDataStartsANewPlayer()
        {
            Saved("BankCoins", 300);
            Rate(3, 3, 0);
            OpenMenu();
            // Deleting saves removes the stored keys themselves, not just their values.
            Tap(Find("DeleteSavesButton"));
            Assert.False(PlayerPrefs.HasKey("BankCoins"));
            Assert.False(PlayerPrefs.HasKey("LevelRatings"));
            Engine.Reset();
            OpenMenu();
            // After a restart the defaults are back: no coins and level 1 locked.
            Assert.Equal(0, LH.BankCoins);
            Assert.Equal(-1, LH.LevelRatings[1]);
            Assert.Equal("0", Find<UILabel>("BankCoins").text);
        }

        [Fact]
        public void J45_OpeningALink()
        {
            MenuHandler menu = OpenMenu();
            Tap(Find("AboutButton"));
            Showing(menu.MainMenuPanel, menu.AboutPanel);
            // The link is handed to OpenURL, which the engine records in its log.
            Tap(Find("SiteLink"));
            Assert.Contains("OpenURL: http://example.com/", Engine.Log);
        }

        // ---- rules the jobs rest on ----

        /// <summary>Segment n+1 unlocks once more levels are open (rating ≥ 0) than RepairStage[n].</summary>
        [Theory]
        [InlineData(6, 1)]
        [InlineData(7, 2)]
        [InlineData(12, 2)]
        [InlineData(13, 3)]
        [InlineData(19, 4)]
        public void SegmentsUnlockByOpenLevelsPastEachRepairStage(int open, int segments)
        {
            // All levels but the last are rated 2 and the last is open at 0; 6 open give one
            // playable segment, 7 give two, 13 three and 19 four, out of four in all.
            Rate(Enumerable.Range(0, open).Select(i => i == open - 1 ? 0 : 2).ToArray());
            MenuHandler menu = OpenCharacters();
            Tap(menu.PlayButton);
            Assert.Equal(segments, menu.LevelsSegmentButtons.Count(b => b.PlayButton.activeSelf));
            Assert.Equal(4 - segments, menu.LevelsSegmentButtons.Count(b => b.LockedButton.activeSelf));
        }

        /// <summary>Fixing needs the batteries and the segment's last level beaten.</summary>
        [Theory]
        [InlineData(9, 1, false, false)]
        [InlineData(10, 1, true, false)]
        [InlineData(12, 0, false, true)]
        public void RepairNeedsBatteriesAndTheLastLevelBeaten(int batteries, int lastRating, bool fix, bool beat)
        {
            // Level 5 is the segment's last level; 9 batteries fall one short of 10, and a rating
            // of 0 means open but not beaten.
            Rate(3, 3, 3, 3, 3, lastRating);
            LH.CurrentRepairCount[0] = batteries;
            OpenSegment(0);
            RepairPopupScript popup = Menu.RepairPopup.GetComponent<RepairPopupScript>();
            Tap(Find("RepairButton"));
            // Fix and Cancel always show opposite each other.
            Assert.Equal(fix, popup.FixButton.activeSelf);
            Assert.Equal(!fix, popup.CancelButton.activeSelf);
            Assert.Equal(beat, popup.BeatLabel.activeSelf);
            // When the last level is unbeaten, the beat label takes the place of the battery row.
            Assert.Equal(!beat, popup.BatteryIcon.transform.parent.gameObject.activeSelf);
        }

        /// <summary>Coins exactly at a price buy; one less opens the no-money popup.</summary>
        [Theory]
        [InlineData(100, 25, 10, true)]
        [InlineData(99, 24, 9, false)]
        public void PriceChecksAllowExactlyThePrice(int charCoins, int bonesCoins, int energyCoins, bool buys)
        {
            // With energy at 4, one unit fills the bar.
            Saved("CurrentEnergy", 4);
            MenuHandler menu = OpenCharacters();
            // Coins are set on the field after the menu has opened, one value per check: the
            // character costs 100, the smallest bones pack 25, one energy 10.
            LH.BankCoins = charCoins;
            Tap(Find("RightButton"));
            Seconds(0.6f);
            Tap(menu.BuyButton);
            Assert.Equal(buys, menu.BuyCharPopup.activeSelf);
            Assert.Equal(!buys, menu.BuyCharNoMoneyPopup.activeSelf);

            LH.BankCoins = bonesCoins;
            Tap(menu.CurrencyShop.BonesTitle);
            Tap(menu.CurrencyShop.BuyBonesButtons[0]);
            Assert.Equal(buys, menu.CurrencyShop.AcceptBonesPopup.activeSelf);
            Assert.Equal(!buys, menu.CurrencyShop.NotEnoughMoneyPopup.activeSelf);

            LH.BankCoins = energyCoins;
            Tap(Find("EnergyButton"));
            Tap(Find("BuyOneEnergyButton"));
            // With 10 coins one unit is bought, leaving 0 and full energy; with 9 nothing changes.
            Assert.Equal(buys ? 5 : 4, LH.CurrentEnergy);
            Assert.Equal(buys ? 0 : 9, LH.BankCoins);
        }
    }
}
