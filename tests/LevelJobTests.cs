// The level jobs (JOBS.md J27-J41), each played from the start's NoARGameSceneBone through the
// game's own scripts: hints, shop rows and popups are tapped, control buttons held and the camera
// slider dragged as a player would; the engine stand-in's frames and physics do the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test drives one level through the game's own scripts: Open or Launch loads the scene,
    /// Run and Engine.Step advance frames, and taps, holds and drags go through UICamera. The
    /// helpers read live state from the GameHandler and LogHandler singletons and read private
    /// fields by name through Get. The held-button map is static, so it outlives a single test.
    /// </summary>
    public class LevelJobTests : GameTest
    {
        /// <summary>No script may have thrown while the level was played.</summary>
        public override void Dispose()
        {
            // The exceptions are joined before base.Dispose runs, and the assertion comes after
            // it, so the base cleanup still happens when a script has thrown.
            string thrown = string.Join("\n", Engine.Exceptions.Select(e => e.ToString()));
            base.Dispose();
            Assert.True(thrown.Length == 0, thrown);
        }

        /// <summary>
        /// GH and LH look up the singletons on every access, so after Engine.Reset or a scene load
        /// they return the current instances rather than ones captured earlier.
        /// </summary>
        static GameHandler GH => GameHandler.Instance;
        static LogHandler LH => LogHandler.instance;
        /// <summary>
        /// Read afresh each time as well, so it follows the character that the loaded level
        /// created.
        /// </summary>
        static Transform Belka => GH.Belka.transform;

        /// <summary>
        /// Reflection on the object's runtime type finds public or non-public instance fields by
        /// exact name. The cast unboxes, so T must match the field's type exactly (float for the
        /// fuel, not double). An unknown name makes GetField return null, and the call then throws.
        /// </summary>
        static T Get<T>(object o, string field) =>
            (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        /// <summary>
        /// The game's private fuel value, read straight from the field rather than from the fuel
        /// bar's label.
        /// </summary>
        static float Fuel => Get<float>(GH, "_currentFuel");

        /// <summary>
        /// The 1e-4 slack absorbs float drift in t. Run(1f) at the default 1/30 s takes exactly 30
        /// steps, and Run(0.1f) takes 3, where drift could otherwise add one more.
        /// </summary>
        static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Engine.Step(dt);
        }

        /// <summary>
        /// The button's name becomes the failure message when the tap does not land on it.
        /// </summary>
        static void Tap(GameObject go) => Assert.True(UICamera.Tap(go, Vector2.zero), go.name);
        /// <summary>
        /// Finds the child by its path under the popup. A wrong path yields null, and reading
        /// gameObject then throws.
        /// </summary>
        static GameObject Button(Component popup, string path) => popup.transform.Find(path).gameObject;

        /// <summary>Opens a level as the menu does, with earlier levels passed.</summary>
        static void Open(int level, int character = 0)
        {
            // Earlier levels are marked with three stars so the menu would allow this level. The
            // current level's rating is only raised to 0 if it was negative, and a rating set
            // before the call is kept. The single frame after the load runs the scripts' Start.
            GameStart.Register();
            for (int i = 0; i < level; i++) LH.LevelRatings[i] = 3;
            LH.LevelRatings[level] = Math.Max(LH.LevelRatings[level], 0);
            LH.CurrentLevelId = level;
            LH.CurrentCharacterId = character;
            GameStart.Load("NoARGameSceneBone");
            Engine.Step();
        }

        /// <summary>Closes the level's hint; levels 0-2 launch at once, later ones open the start shop.</summary>
        static void CloseHint()
        {
            // Fails at once if the level opened without its hint, rather than tapping a hidden
            // button.
            Assert.True(GH.HintPopup.gameObject.activeSelf);
            Tap(GH.HintPopup.OkButtonTween.gameObject);
        }

        /// <summary>Opens a level, closes the hint, starts from the shop if it shows, and waits for the take-off.</summary>
        static void Launch(int level, int character = 0)
        {
            // Rating 1 is set before Open, and Open keeps it because Max(1, 0) is 1. The level
            // then counts as played, and the shop's start button is not held back for a new
            // booster (J28 shows it held back on an unrated level).
            if (level > 2) LH.LevelRatings[level] = 1;
            Open(level, character);
            CloseHint();
            if (level > 2)
            {
                // The start shop panel must have slid in before its start button is tapped.
                Assert.True(Shown(GH.StartShopHandler.GetComponent<MovePanelScript>()));
                Tap(GH.StartShopHandler.StartButton);
            }
            // 1.2 s covers the take-off, so every later step of a test runs in flight.
            Run(1.2f);
            Assert.True(GH.GameStarted);
        }

        /// <summary>Taps away any hint that pauses the flight (the mini hint's button opens after its tween).</summary>
        static void CloseHints()
        {
            // The mini hint's tap is not asserted: while its tween runs the tap may miss, and
            // callers call this every frame, so a later frame tries again.
            if (GH.HintPopup.gameObject.activeSelf) Tap(GH.HintPopup.OkButtonTween.gameObject);
            if (GH.MiniHintPopup.gameObject.activeSelf) UICamera.Tap(GH.MiniHintPopup.OkButtonTween.gameObject, Vector2.zero);
        }

        /// <summary>
        /// Every button ever passed to Hold stays in this map with the state last asked for, so
        /// ReleaseAll can let all of them go. Being static, the map carries its keys over from one
        /// test to the next.
        /// </summary>
        static readonly Dictionary<ControllerScript, bool> held = new Dictionary<ControllerScript, bool>();

        static void Hold(ControllerScript button, bool down)
        {
            // Each control button gets its own pointer id, from 10 plus the code of its name's
            // first character, so several can be pressed at once. A name starting with 'F' gives
            // 10 + 70 = 80. Two buttons whose names start with the same letter would share an id.
            int id = 10 + (int)button.name[0];
            // The press or release is sent only when the button's own IsPressed differs from the
            // request. Holding the same state every frame therefore sends nothing new.
            bool was = button.IsPressed;
            if (down && !was) UICamera.Press(button.gameObject, Vector2.zero, id);
            if (!down && was) UICamera.Release(id);
            held[button] = down;
        }

        static void ReleaseAll()
        {
            // The keys are copied first because Hold writes into held while the loop runs.
            foreach (var b in held.Keys.ToList()) Hold(b, false);
        }

        /// <summary>Flies with the arrow buttons to a point: sideways, a tap on Stop, then forward until done.</summary>
        static void FlyTo(Vector3 target, Func<bool> done, float timeout = 12f)
        {
            // Two phases. First Left or Right until x is within 0.12 of the target, then all
            // buttons are released and Stop is tapped once. Then only Forward or Back follow z,
            // and x is never corrected again. Each frame counts as 1/30 s of the timeout, so 12 s
            // allows 360 frames.
            bool aligned = false;
            for (float t = 0; t < timeout && !done(); t += 1f / 30f)
            {
                // A hint shown mid-flight pauses the game, so it is closed before any input is
                // given that frame.
                CloseHints();
                Vector3 d = target - Belka.position;
                // For example, d.x = 0.1 ends the sideways phase, while d.x = -0.15 keeps Left
                // held.
                if (!aligned && Mathf.Abs(d.x) < 0.12f)
                {
                    aligned = true;
                    ReleaseAll();
                    Tap(GH.StopButton.gameObject);
                }
                // All four buttons are set every frame. A button whose condition turns false is
                // released on that same frame, for instance Right once d.x changes sign.
                Hold(GH.RightButton, !aligned && d.x > 0);
                Hold(GH.LeftButton, !aligned && d.x < 0);
                Hold(GH.ForwardButton, aligned && d.z > 0);
                Hold(GH.BackButton, aligned && d.z < 0);
                Engine.Step();
            }
            ReleaseAll();
            // done is checked once more after the loop, so a timeout fails with the target and the
            // character's last position.
            Assert.True(done(), "flight to " + target + ", at " + Belka.position);
        }

        /// <summary>
        /// Only the level's own batteries, sorted by world z ascending. The list is rebuilt on each
        /// access, so batteries already caught no longer appear.
        /// </summary>
        static List<BoneScript> Bones => UnityEngine.Object.FindObjectsOfType<BoneScript>().Where(b => b.IsLevelObject).OrderBy(b => b.transform.position.z).ToList();

        /// <summary>Catches every battery of the level in order of distance, then flies into the opened portal.</summary>
        static void CatchAllAndEnterPortal()
        {
            foreach (BoneScript b in Bones)
            {
                BoneScript bone = b;
                // Unity's == on a destroyed object is true, so each flight ends when that battery
                // has been caught and destroyed.
                FlyTo(bone.transform.position, () => bone == null);
            }
            // The first portal of the level. The flight into it ends when the game's private
            // passed flag turns true.
            PortalScript portal = Get<List<PortalScript>>(GH, "_levelPortals")[0];
            FlyTo(portal.transform.position, () => Get<bool>(GH, "_levelIsPassed"));
        }

        /// <summary>Puts the character where a hazard or pickup is (the end of a flight) and lets physics meet them.</summary>
        static void Meet(Component thing, Vector3 offset = default)
        {
            // Teleports instead of flying. Run(0.1f) then gives 3 frames for the physics contact
            // to register.
            Belka.position = thing.transform.position + offset;
            Run(0.1f);
        }

        [Fact]
        public void J27_LevelIsSetUpFromTheDatabase()
        {
            Open(3, 2);
            // Verta's prefab under the play space, mirrored start position, level objects and goals.
            Assert.StartsWith("Verta", GH.Belka.name);
            Assert.Equal(GH.SpawnerHandler.transform.parent, Belka.parent);
            // For level 3 this means 5 batteries, 3 asteroids and 1 portal. The game stays paused
            // because the hint is open.
            Assert.Equal(5, Get<List<GameObject>>(GH, "_currentBones").Count);
            Assert.Equal(3, Get<List<AsteroidScript>>(GH, "_levelAsteroids").Count);
            Assert.Single(Get<List<PortalScript>>(GH, "_levelPortals"));
            Assert.Equal(5, GH.BonesToCatch);
            Assert.Equal(100f, GH.FuelCount);
            Assert.NotNull(GameObject.Find("SpaceScene_1(Clone)"));
            Assert.Equal("Galaxy 3", GH.HintPopup.LevelLabel.text);
            Assert.Equal("5", GH.HintPopup.BonesCountLabels[0].text);
            Assert.True(GH.GamePaused);
        }

        [Fact]
        public void J28_BoosterShopSellsForBonesAndCoinsAndStartsWithThem()
        {
            // Buying one life and one magnet takes the bank from 150 to 50 bones and from 20 to 15
            // coins, so the two rows cost 100 bones and 5 coins between them.
            LH.BankBones = 150; LH.BankCoins = 20;
            Open(4);
            CloseHint();
            StartShopHandler shop = GH.StartShopHandler;
            var rows = shop.ItemsGrid.GetComponentsInChildren<StartShopItemScript>();
            // Rows are found by their first item id. The asserts below pair item 112 with
            // CurrentBonuses[12] and item 100 with CurrentBonuses[0].
            StartShopItemScript life = rows.Single(r => r.Item.Items[0] == 112), magnet = rows.Single(r => r.Item.Items[0] == 100);
            // The magnet is new on level 4: the start button waits until it is chosen.
            Assert.False(shop.StartButton.activeSelf);
            Tap(life.BuyButton.gameObject);
            Tap(magnet.BuyButton.gameObject);
            Assert.Equal(50, LH.BankBones);
            Assert.Equal(15, LH.BankCoins);
            Assert.Equal(1, LH.CurrentBonuses[12]);
            Assert.Equal(1, LH.CurrentBonuses[0]);
            Tap(life.ChooseButton.gameObject);
            Tap(magnet.ChooseButton.gameObject);
            Assert.True(shop.StartButton.activeSelf);
            Tap(shop.StartButton);
            Run(1.2f);
            Assert.True(GH.GameStarted);
            // Three lives, as J29 shows on a launch without boosters, plus the one from the chosen
            // life booster.
            Assert.Equal(4, GH.PlayerLives);
            Assert.Equal("4", GH.GameInterface.LivesLabel.text);
            Assert.Single(GH.GameInterface.BonusContainer.GetComponentsInChildren<BoughtBonusScript>());
            // The spent bones are already written to PlayerPrefs, not only held in memory.
            Assert.Equal(50, PlayerPrefs.GetInt("BankBones"));
        }

        [Fact]
        public void J28_BuyingMoreOfAChosenBoosterKeepsItChosen()
        {
            // One life is already in stock, so it can be chosen before anything is bought. The
            // purchase after the choice must not reset it.
            LH.BankBones = 200; LH.CurrentBonuses[12] = 1;
            Open(4);
            CloseHint();
            StartShopItemScript life = GH.StartShopHandler.ItemsGrid.GetComponentsInChildren<StartShopItemScript>().Single(r => r.Item.Items[0] == 112);
            Tap(life.ChooseButton.gameObject);
            Tap(life.BuyButton.gameObject);
            Assert.Equal("icon_okay", life.ChooseButtonIcon.spriteName);
            // Its next tap cancels the choice.
            Tap(life.ChooseButton.gameObject);
            Assert.False(GH.StartShopHandler.PassiveItemsIcons[0].OkIcon.activeSelf);
        }

        [Fact]
        public void J28_AReplayAfterTheForcedBoosterStartsWithTheBoostersInStock()
        {
            LH.CurrentBonuses[0] = 1;
            Open(4);
            CloseHint();
            StartShopHandler shop = GH.StartShopHandler;
            Tap(shop.ItemsGrid.GetComponentsInChildren<StartShopItemScript>().Single(r => r.Item.Items[0] == 100).ChooseButton.gameObject);
            Tap(shop.StartButton);
            Run(1.2f);
            // No waiting: the batteries and the portal are met at once.
            WinAfter(0f);
            ToEndPopup();
            // The replay returns to the start shop, whose start button is now active without a new
            // choice.
            Tap(Button(GH.EndGamePopup, "Replay"));
            Assert.True(shop.StartButton.activeSelf);
            Tap(shop.StartButton);
            Run(1.2f);
            // Now rated, nothing is forced: the stock goes in (the magnet and the first pass's gift
            // shield), and the booster hint does not come back.
            Assert.Equal(new[] { ShopItemType.MAGNET, ShopItemType.SHIELD }, GH.GameInterface.BonusContainer.GetComponentsInChildren<BoughtBonusScript>().Select(b => b.Item));
            Assert.False(GH.GameInterface.BonusFg.activeSelf);
        }

        [Fact]
        public void J29_ClosingTheHintLaunchesTheFlight()
        {
            // Level 1 launches straight from the hint, but GameStarted only turns true once the
            // take-off frames have run.
            Open(1);
            CloseHint();
            Assert.False(GH.GameStarted);
            Run(1.2f);
            Assert.True(GH.GameStarted);
            Assert.False(GH.Belka.rigidbody.isKinematic);
            Assert.True(GH.SpawnerHandler.IsSpawning);
            Assert.Equal("0 /3", GH.GameInterface.ScoreLabels[0].text);
            Assert.Equal("3", GH.GameInterface.LivesLabel.text);
            Assert.Equal(MusicClips.Flight1, AudioManager.instance.CurrentMusicClipName);
            Assert.Contains("Start", GH.Belka.GetComponent<Animator>().Triggers);
            Assert.Equal(Quaternion.identity, GH.LevelGridController.Pivot.localRotation);
            // A level of the last segment turns its area from take-off on.
            Engine.Reset();
            Launch(18);
            Quaternion turned = GH.LevelGridController.Pivot.localRotation;
            Assert.NotEqual(Quaternion.identity, turned);
            // Run(0.5f) is 15 frames of 1/30 s, so the bound below is 15 × 3 × 0.1 = 4.5 degrees.
            Run(0.5f);
            Assert.NotEqual(turned, GH.LevelGridController.Pivot.localRotation);
            // A new player's rank turns it slowly: at most 0.1 degrees a frame on each axis.
            Assert.True(Quaternion.Angle(turned, GH.LevelGridController.Pivot.localRotation) < 15 * 3 * 0.1f);
        }

        [Fact]
        public void J30_ButtonsAndSliderFlyTheCharacterAndFuelRunsDown()
        {
            Launch(6);
            float start = Fuel;
            Run(1f);
            float idle = start - Fuel;
            // Idle burn over one second is 0.5, checked to two decimal places.
            Assert.Equal(0.5f, idle, 2);
            Hold(GH.ForwardButton, true);
            Run(1f);
            Hold(GH.ForwardButton, false);
            // start − idle − Fuel is the second second's drop alone. With Forward held it is 2.5,
            // against 0.5 when idle.
            Assert.Equal(2.5f, start - idle - Fuel, 1);
            Assert.True(Belka.position.z > 0.5f);
            // The fuel bar's label shows the fuel with two decimals.
            Assert.Equal(Fuel.ToString("0.00"), GH.GameInterface.FuelBar.CountLabel.text);
            // Dragging the camera slider to the right turns the camera joint about its up axis.
            UICamera.Press(GH.CameraSlider.gameObject, new Vector2(400, 300), 1);
            // Ten drags of 20 px move pointer 1 from x 400 to 600, with a frame stepped after each
            // so the slider reacts to every move.
            for (int i = 1; i <= 10; i++) { UICamera.Drag(new Vector2(400 + 20 * i, 300), 1); Engine.Step(); }
            UICamera.Release(1);
            Assert.NotEqual(0f, GH.CameraJoint.transform.eulerAngles.y);
        }

        [Fact]
        public void J30_SoundSwitchedInTheLevelReachesVoiceBorderAndFuelWarning()
        {
            // Sound is switched off before the scene loads, so the level starts muted.
            LH.SoundIsOn = false;
            Launch(15);
            // Voice, border and warning sources: the hurt line of a bomb, a border touch and low fuel, all muted.
            AudioSource[] sources = AudioManager.instance.GetComponents<AudioSource>().Skip(1).Take(3).ToArray();
            Meet(UnityEngine.Object.FindObjectsOfType<BombScript>().Single());
            // An x of 3.8 puts the character against a border, as J33 also uses to make it spark.
            Belka.localPosition = new Vector3(3.8f, 0f, 3f);
            Run(0.1f);
            Hold(GH.ForwardButton, true);
            // Half-second steps with Forward held until the fuel is just under 19, at most 200
            // steps (100 s). This stops well before the fuel runs out.
            for (int i = 0; i < 200 && Fuel > 19f; i++) Engine.Step(0.5f);
            Hold(GH.ForwardButton, false);
            Assert.All(sources, s => Assert.True(s.mute));
            // The warning still plays while muted; only its volume is cut.
            Assert.True(sources[2].isPlaying);
            // The warning's pulse plays once, not again on every fuel update.
            TweenScale pulse = GH.GameInterface.FuelBar.GetComponent<TweenScale>();
            Run(0.6f);
            Engine.Step();
            // The pulse must be off on two frames in a row after 0.6 s, so it was not started
            // again by a later fuel update.
            bool replayed = pulse.enabled;
            Engine.Step();
            Assert.False(replayed || pulse.enabled);
            // The reset button opens the pause panel, as J36 shows. From there Settings is
            // reached, and each tap on the sound switch flips all three sources.
            Tap(GH.ResetButton);
            Tap(Button(GH.PausePanel, "Container/Settings"));
            Tap(GH.SettingsPanelHandler.SettingsSound.gameObject);
            Assert.All(sources, s => Assert.False(s.mute));
            Tap(GH.SettingsPanelHandler.SettingsSound.gameObject);
            Assert.All(sources, s => Assert.True(s.mute));
        }

        [Fact]
        public void J31_AimTurnsTheCameraToTheNearestBatteryAndResetTurnsItBack()
        {
            Launch(1);
            Transform joint = GH.CameraJoint.transform;
            // The nearest battery is measured from the camera joint before the aim is tapped.
            Vector3 nearest = Bones.OrderBy(b => Vector3.Distance(b.transform.position, joint.position)).First().transform.position;
            Tap(GH.GameInterface.TargetAimButton);
            Run(1.2f);
            // 1.2 s later the joint must face that battery within 2 degrees. After the reset, 0.7
            // s is enough to face the character's forward within 5 degrees.
            Assert.True(Vector3.Angle(joint.forward, nearest - joint.position) < 2f);
            Tap(GH.GameInterface.CameraResetButton);
            Run(0.7f);
            Assert.True(Vector3.Angle(joint.forward, Belka.forward) < 5f);
        }

        [Fact]
        public void J32_J39_CatchingTheBatteriesOpensThePortalAndWinsTheLevel()
        {
            // Starting from 10 bones, the 3 batteries of level 1 bring the bank to 13.
            LH.BankBones = 10;
            Launch(1);
            CatchAllAndEnterPortal();
            Assert.Equal(3, GH.Scores[0]);
            Run(4.2f);
            Assert.True(GH.GameEnded);
            // The win rates level 1 with three stars and leaves level 2 unrated at 0.
            Assert.Equal(3, LH.LevelRatings[1]);
            Assert.Equal(0, LH.LevelRatings[2]);
            Assert.Equal(13, LH.BankBones);
            Assert.Equal(2, LH.CurrentRepairCount[0]);
            Assert.Equal(1, LH.CurrentBonuses[12]);
            // The repair progress comes first, then the gift, then the end popup with the best score.
            Assert.True(GH.RepProgressPopup.gameObject.activeSelf);
            Assert.Equal("2/10", GH.RepProgressPopup.ProgressLabel.text);
            Tap(GH.RepProgressPopup.OkButton);
            // The rate popup does not appear after every win, so it is only closed when shown.
            if (GH.RatePopup.gameObject.activeSelf) Tap(Button(GH.RatePopup, "Later"));
            Assert.True(GH.GiftsPopup.gameObject.activeSelf);
            Tap(Button(GH.GiftsPopup, "Get"));
            Assert.True(GH.EndGamePopup.gameObject.activeSelf);
            Assert.Equal(3, LH.LevelBestScores[1]);
            Assert.Equal("lamp_on", GH.EndGamePopup.EndGameLamps[2].spriteName);
        }
    
        /// <summary>Closes what comes after a win (repair progress, rate, gifts) until the end popup shows.</summary>
        static void ToEndPopup()
        {
            // 4.2 s matches the wait after a win used in the other tests. Each popup is closed
            // only if it is up, in the order they follow one another.
            Run(4.2f);
            if (GH.RepProgressPopup.gameObject.activeSelf) Tap(GH.RepProgressPopup.OkButton);
            if (GH.RatePopup.gameObject.activeSelf) Tap(Button(GH.RatePopup, "Later"));
            if (GH.GiftsPopup.gameObject.activeSelf) Tap(Button(GH.GiftsPopup, "Get"));
            Assert.True(GH.EndGamePopup.gameObject.activeSelf);
        }

        /// <summary>Level 0: turn the camera with the slider, press arrows, then move and stop three times.</summary>
        static void PlayTutorial()
        {
            Open(0);
            // Each tutorial step is checked by the hint's text before its hint is closed.
            Assert.Equal("Slide the screen to turn camera", GH.HintPopup.MessageLabel.text);
            CloseHint();
            Run(1.2f);
            UICamera.Press(GH.CameraSlider.gameObject, new Vector2(400, 300), 1);
            // Three drags of 20 px in each direction trace a square of 60 px, which ends where the
            // press began.
            Vector2[] moves = { new Vector2(0, 20), new Vector2(20, 0), new Vector2(0, -20), new Vector2(-20, 0) };
            Vector2 pos = new Vector2(400, 300);
            foreach (Vector2 m in moves)
                for (int i = 0; i < 3; i++) { pos += m; UICamera.Drag(pos, 1); Engine.Step(); }
            UICamera.Release(1);
            Assert.Equal("Press control buttons to move", GH.HintPopup.MessageLabel.text);
            CloseHint();
            // Three taps on Left meet the 'press control buttons' step.
            for (int i = 0; i < 3; i++) Tap(GH.LeftButton.gameObject);
            Assert.Equal("Start moving, then press the red button to stop", GH.HintPopup.MessageLabel.text);
            CloseHint();
            // Three rounds of moving back for 0.1 s and then stopping meet the last step.
            for (int i = 0; i < 3; i++)
            {
                Hold(GH.BackButton, true);
                Run(0.1f);
                Hold(GH.BackButton, false);
                Tap(GH.StopButton.gameObject);
            }
        }

        [Fact]
        public void J33_HazardsCostLivesOrParalyse()
        {
            Launch(15);
            // The hint button reopens the level's hint, and CloseHint asserts that it is up before
            // closing it.
            Tap(GH.HintButton);
            CloseHint();
            // The offset puts the character off the crystal's centre; the contact still paralyses
            // it.
            Meet(UnityEngine.Object.FindObjectsOfType<CrystalScript>().Single(), new Vector3(-0.25f, 0f, -0.3f));
            Assert.True(GH.Belka.Parlyz.isPlaying);
            // 3.1 s later the paralysis icon is shown.
            Run(3.1f);
            Assert.True(GH.GameInterface.ParlyzIcon.gameObject.activeSelf);
            Meet(UnityEngine.Object.FindObjectsOfType<BombScript>().Single());
            // A bomb takes a whole life: 3 becomes 2.
            Assert.Equal(2, GH.PlayerLives);
            // 3.4 s gets past the 3.2 s window after a hit, so the next hazard counts.
            Run(3.4f);
            Meet(UnityEngine.Object.FindObjectsOfType<RocketScript>().First(r => r.IsLevelObject));
            Assert.Equal(1, GH.PlayerLives);
            Run(3.4f);
            // A flying asteroid takes a fifth of a life; a second one within its 3.2 s, or a level asteroid, does nothing.
            AsteroidScript[] flying = { };
            // Frames are stepped until two flying asteroids exist, at most 900 frames.
            for (int i = 0; i < 900 && flying.Length < 2; i++) { Engine.Step(); flying = UnityEngine.Object.FindObjectsOfType<AsteroidScript>().Where(a => !a.IsLevelObject).ToArray(); }
            Meet(flying[0]);
            Meet(flying[1]);
            Run(0.9f);
            Assert.Equal(1, GH.PlayerLives);
            // One hit leaves 0.8 of the life bar. The second asteroid, met within 3.2 s, takes
            // nothing more.
            Assert.Equal(0.8f, GH.GameInterface.LifeSprite.fillAmount, 3);
            // Touching a border sparks on it.
            Belka.localPosition = new Vector3(3.8f, 0f, 3f);
            Run(0.1f);
            // Some border collider has gained a child from the touch.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<BoxCollider>().Where(c => c.CompareTag("Border")), b => b.transform.childCount > 0);
        }

        [Fact]
        public void J32_J33_GravityFieldPullsAndCountsTowardTheGoal()
        {
            Launch(14);
            AsteroidScript well = UnityEngine.Object.FindObjectsOfType<GravityScript>().Single().GetComponentInParent<AsteroidScript>();
            // 1.5 to the left of the well is inside its field, so 0.2 s is enough for the pull to
            // count.
            Belka.position = well.transform.position + Vector3.left * 1.5f;
            Run(0.2f);
            // The field counts for Scores[5], which the second score label shows as "1 /1".
            Assert.Equal(1, GH.Scores[5]);
            Assert.Equal("1 /1", GH.GameInterface.ScoreLabels[1].text);
            Assert.True(Vector3.Distance(Belka.position, well.transform.position) < 1.5f);
        }

        [Fact]
        public void J34_SegmentSpawnsPausedRowWaves()
        {
            Launch(12);
            SpawnerScript s = GH.SpawnerHandler;
            Assert.Equal(SpawnShootType.PAUSE, s.CurrentSpawnShootType);
            Assert.Equal(SpawnType.ROW, s.CurrentSpawnType);
            Assert.Equal(2, Get<int>(s, "_multiplier"));
            Assert.Equal(MusicClips.Danger, AudioManager.instance.CurrentMusicClipName);
            Run(3f);
            // After 3 s the first wave exists. Every object is parented to the play space and is a
            // rocket, a bonus or a battery.
            var wave = Get<List<GameObject>>(s, "_existingSpaceObjects");
            Assert.NotEmpty(wave);
            Assert.All(wave, o => Assert.Equal(Belka.parent, o.transform.parent));
            Assert.All(wave, o => Assert.True(o.GetComponent<SpaceObjectScript>() is RocketScript || o.GetComponent<BonusScript>() != null || o.GetComponent<BoneScript>() != null));
            // A battery caught while its wave is held is gone, and the rest of the wave still leaves.
            var held = Get<List<GameObject>>(s, "_currentPauseSpawnObjects");
            // Frames are stepped until exactly two objects are held, with a battery first, at most
            // 600 frames.
            for (int i = 0; i < 600 && !(held.Count == 2 && held[0].GetComponent<BoneScript>() != null); i++) Engine.Step();
            GameObject caught = held[0], next = held[1];
            Meet(caught.transform);
            // The character goes back to the start at once, so it does not touch the next held
            // object.
            Belka.localPosition = Vector3.zero;
            Assert.True(caught == null);
            // Once the held list empties (at most 120 frames), the remaining object must have
            // started moving.
            for (int i = 0; i < 120 && held.Count > 0; i++) Engine.Step();
            Assert.True(Get<bool>(next.GetComponent<SpaceObjectScript>(), "_isMoving"));
            // A flying bonus picked up is used up.
            BonusScript bonus = null;
            // Frames are stepped until some bonus is moving, at most 900, so only a flying one is
            // met.
            for (int i = 0; i < 900 && bonus == null; i++) { Engine.Step(); bonus = UnityEngine.Object.FindObjectsOfType<BonusScript>().FirstOrDefault(b => Get<bool>(b, "_isMoving")); }
            Meet(bonus);
            Assert.True(bonus == null);
        }

        [Fact]
        public void J35_BonusesArePickedUpAndUsed()
        {
            LH.BankBones = 100;
            // A shield is already in stock. The fuel booster is bought here, and both are then
            // chosen.
            LH.CurrentBonuses[5] = 1;
            Open(6);
            CloseHint();
            var rows = GH.StartShopHandler.ItemsGrid.GetComponentsInChildren<StartShopItemScript>();
            StartShopItemScript fuel = rows.Single(r => r.Item.Items[0] == 111), shield = rows.Single(r => r.Item.Items[0] == 105);
            Tap(fuel.BuyButton.gameObject);
            Tap(fuel.ChooseButton.gameObject);
            Tap(shield.ChooseButton.gameObject);
            Tap(GH.StartShopHandler.StartButton);
            Run(1.2f);
            Hold(GH.BackButton, true);
            Run(3f);
            Hold(GH.BackButton, false);
            // Three seconds of backward flight burn the fuel below 95, so the canister has
            // something to refill.
            Assert.True(Fuel < 95f);
            Meet(UnityEngine.Object.FindObjectsOfType<AddFuelScript>().Single());
            // The canister fills the tank to between 99.5 and 100, and the pickup is counted in
            // TotalBonuses.
            Assert.InRange(Fuel, 99.5f, 100f);
            Assert.Equal(1, LH.TotalBonuses);
            Tap(GH.GameInterface.BonusContainer.GetComponentInChildren<BoughtBonusScript>().gameObject);
            Assert.True(GH.Belka.ShieldIsOn);
            // Using the shield takes it out of stock. After 12 s it has ended.
            Assert.Equal(0, LH.CurrentBonuses[5]);
            Run(12f);
            Assert.False(GH.Belka.ShieldIsOn);
        }

        [Fact]
        public void J35_ScoreMultiplierIsSpentAndSaved()
        {
            LH.CurrentBonuses[3] = 1;
            // Rating level 9 first means the shop forces nothing and starts with just the
            // multiplier.
            LH.LevelRatings[9] = 1;
            Open(9);
            CloseHint();
            Tap(GH.StartShopHandler.ItemsGrid.GetComponentsInChildren<StartShopItemScript>().Single(r => r.Item.Items[0] == 103).ChooseButton.gameObject);
            Tap(GH.StartShopHandler.StartButton);
            Run(1.2f);
            Tap(GH.GameInterface.BonusContainer.GetComponentInChildren<BoughtBonusScript>().gameObject);
            Assert.Equal(2, GH.ScoreMultiplier);
            // CurrentBonuses is saved as a space-separated string, and its fourth entry (index 3)
            // is now 0.
            Assert.Equal("0", PlayerPrefs.GetString("CurrentBonuses").Split(' ')[3]);
        }

        [Fact]
        public void J35_AMagnetUsedAfterARestartRunsOutCleanly()
        {
            LH.CurrentBonuses[0] = 1;
            Launch(12);
            var spawned = Get<List<GameObject>>(GH.SpawnerHandler, "_currentBones");
            // Frames are stepped until the spawner has flying batteries, at most 900, so the
            // restart has some to remove.
            for (int i = 0; i < 900 && spawned.Count == 0; i++) Engine.Step();
            // The first run's flying batteries go with the restart; the magnet's end must not reach them.
            Tap(GH.ResetButton);
            Tap(Button(GH.PausePanel, "Container/Restart"));
            Tap(GH.StartShopHandler.StartButton);
            Run(1.2f);
            Tap(GH.GameInterface.BonusContainer.GetComponentsInChildren<BoughtBonusScript>().Single(b => b.Item == ShopItemType.MAGNET).gameObject);
            // The wait covers the bonus time plus 0.5 s. Dispose also fails the test if the
            // magnet's end threw.
            Run(GH.BonusDuration + 0.5f);
            Assert.False(Get<bool>(GH, "_magnetFlag"));
        }

        [Fact]
        public void J35_MagnetBalloonsAndBoosterWorkUntilTheirTimersRunOut()
        {
            // Stock for indices 0, 1 and 7; index 0 is the magnet, as the check after its use
            // shows.
            LH.CurrentBonuses[0] = LH.CurrentBonuses[1] = LH.CurrentBonuses[7] = 1;
            Open(14);
            CloseHint();
            // Balloons are new on level 14, so the shop keeps the picks: balloons with the magnet first.
            void Pick(params ShopItemType[] items)
            {
                var rows = GH.StartShopHandler.ItemsGrid.GetComponentsInChildren<StartShopItemScript>();
                // Rows are matched by the enum's integer value against the row's first item id.
                foreach (ShopItemType i in items) Tap(rows.Single(r => r.Item.Items[0] == (int)i).ChooseButton.gameObject);
                Tap(GH.StartShopHandler.StartButton);
                // Each Pick ends after the 1.2 s take-off, so the bonuses can be used at once.
                Run(1.2f);
            }
            void Use(ShopItemType item) => Tap(GH.GameInterface.BonusContainer.GetComponentsInChildren<BoughtBonusScript>().Single(b => b.Item == item).gameObject);
            Pick(ShopItemType.BALLOONS, ShopItemType.MAGNET);
            BombScript bomb = UnityEngine.Object.FindObjectsOfType<BombScript>().Single();
            Use(ShopItemType.BALLOONS);
            Use(ShopItemType.MAGNET);
            Assert.True(bomb.IsBalloon);
            Assert.Equal(0, LH.CurrentBonuses[0]);
            // The magnet pulls the nearest battery into the character, then the next, until all are caught.
            Vector3 at = GH.Belka.MainCollider.transform.position;
            BoneScript near = Bones.OrderBy(b => Vector3.Distance(b.transform.position, at)).First();
            float d = Vector3.Distance(near.transform.position, at);
            Engine.Step(0.005f);
            // One step of 0.005 s moves the nearest battery 0.6 closer, a pull of 120 units a
            // second, checked to two decimals.
            Assert.Equal(d - 0.6f, Vector3.Distance(near.transform.position, at), 2);
            // At the start's frame step the nearest two are in within a tenth of a second.
            Run(0.1f);
            Assert.True(near == null);
            Assert.Equal("2 /7", GH.GameInterface.ScoreLabels[0].text);
            // 10 s is enough for the balloons to end and for every battery to be pulled in: 7 in
            // all.
            Run(10f);
            Assert.False(bomb.IsBalloon);
            Assert.Empty(Bones);
            Assert.Equal(7, GH.Scores[0]);
            // Restarted, the booster doubles the character's speed for the bonus time.
            Tap(GH.ResetButton);
            Tap(Button(GH.PausePanel, "Container/Restart"));
            Pick(ShopItemType.BALLOONS, ShopItemType.SPEEDBOOSTER);
            Use(ShopItemType.SPEEDBOOSTER);
            // The booster makes CurrentSpeed twice the base Speed. After 10.1 s it is back to the
            // base value.
            Assert.Equal(2 * GH.Belka.Speed, GH.Belka.CurrentSpeed);
            Assert.Equal(0, LH.CurrentBonuses[7]);
            Run(10.1f);
            Assert.Equal(GH.Belka.Speed, GH.Belka.CurrentSpeed);
        }

        [Fact]
        public void J36_PauseResumeAndRestart()
        {
            Launch(1);
            // Bones is sorted by z, so this is the battery with the lowest z.
            BoneScript first = Bones[0];
            FlyTo(first.transform.position, () => first == null);
            Assert.Equal(1, GH.Scores[0]);
            // The pause panel slides in over the game panel, whose controls are hidden.
            Assert.True(Shown(GH.GamePanel));
            Assert.False(Shown(GH.PausePanel));
            Tap(GH.ResetButton);
            Assert.True(GH.GamePaused);
            Assert.True(Shown(GH.PausePanel));
            Assert.True(Shown(GH.GamePanel));
            // The game's controls are hidden while paused.
            Assert.False(GH.GameContainer.activeSelf);
            float fuel = Fuel;
            Run(1f);
            // No fuel burns during a second of pause.
            Assert.Equal(fuel, Fuel);
            Tap(Button(GH.PausePanel, "Container/Continue"));
            Assert.False(GH.GamePaused);
            Assert.False(Shown(GH.PausePanel));
            Tap(GH.ResetButton);
            Tap(Button(GH.PausePanel, "Container/Restart"));
            // Half a second after the restart the flight runs again, the score is 0, all 3
            // batteries are back and the character is near its start.
            Run(0.5f);
            Assert.True(GH.GameStarted);
            Assert.False(GH.GamePaused);
            Assert.Equal(0, GH.Scores[0]);
            Assert.Equal(3, Bones.Count);
            Assert.True(Belka.localPosition.magnitude < 0.1f);
        }

        [Fact]
        public void J37_TutorialsAndHints()
        {
            PlayTutorial();
            // Finishing the tutorial rates level 0 with three stars and leaves level 1 at 0.
            Assert.Equal(3, LH.LevelRatings[0]);
            Assert.Equal(0, LH.LevelRatings[1]);
            // Level 1: without turning the camera, the flight hint follows after 7 s.
            Engine.Reset();
            Launch(1);
            // 7.2 s without turning the camera passes the 7 s after which the flight hint appears
            // and pauses the game.
            Run(7.2f);
            Assert.StartsWith("Fixik flies towards the direction of the camera", GH.HintPopup.MessageLabel.text);
            Assert.True(GH.GamePaused);
            // Level 17: the gravity tutorial shows the trajectory hint and looks at the grid.
            Engine.Reset();
            // Rated at 1, level 17 opens the start shop without forcing anything, so its start
            // button can be tapped at once.
            LH.LevelRatings[17] = 1;
            Open(17);
            CloseHint();
            Tap(GH.StartShopHandler.StartButton);
            Assert.StartsWith("Choose the trajectory", GH.MiniHintPopup.MessageLabel.text);
            Assert.Equal(GH.LevelGridController.transform.parent, GH.CameraJoint.ObjectToFollow);
            // The stop button's group is hidden during this tutorial.
            Assert.False(GH.StopButton.transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void J38_LosingForFuelAndContinuingForBones()
        {
            LH.BankBones = 60;
            Launch(6);
            Hold(GH.ForwardButton, true);
            // Forward is held in half-second steps until the fail popup appears, at most 200
            // steps.
            for (int i = 0; i < 200 && !GH.FailGamePopup.gameObject.activeSelf; i++) Engine.Step(0.5f);
            FailGamePopupScript fail = GH.FailGamePopup;
            Assert.True(fail.gameObject.activeSelf);
            Assert.True(fail.ByFuelLabel.activeSelf);
            Assert.True(fail.ContinueContainer.activeSelf);
            Assert.Equal(4, LH.CurrentEnergy);
            GameObject cont = Button(fail, "ContinueContainer/Continue");
            // The message lists the popup, container and parent states so a hidden button can be
            // traced.
            Assert.True(cont.activeInHierarchy, "popup " + fail.gameObject.activeInHierarchy + " cont " + fail.ContinueContainer.activeSelf + " parent " + fail.transform.parent.gameObject.activeInHierarchy);
            Tap(cont);
            // Continuing costs 50 bones, leaving 10 of the 60.
            Assert.Equal(10, LH.BankBones);
            Run(4.7f);
            Assert.False(GH.GameEnded);
            Assert.False(GH.GamePaused);
            // Four point seven seconds after continuing, play has resumed with the fuel between 48
            // and 50 and all 3 lives.
            Assert.InRange(Fuel, 48f, 50f);
            Assert.Equal(3, GH.PlayerLives);
        }

        [Fact]
        public void J38_LosingTheLastLifeSpendsEnergy()
        {
            Launch(22);
            // Two bombs and a rocket of the level, each after the hurt window of the last, take the three lives.
            // The area turns about the start, so the character waits there, out of the hazards' way.
            var hazards = UnityEngine.Object.FindObjectsOfType<SpaceObjectScript>().Where(h => h.IsLevelObject && (h is BombScript || h is RocketScript)).ToList();
            Assert.Equal(3, hazards.Count);
            // Each hazard is met, the character goes back to the start, and 3.4 s pass, more than
            // the 3.2 s window after a hit, so all three count.
            foreach (SpaceObjectScript h in hazards) { Meet(h); Belka.localPosition = Vector3.zero; Run(3.4f); }
            FailGamePopupScript fail = GH.FailGamePopup;
            Assert.Equal(0, GH.PlayerLives);
            Assert.True(fail.gameObject.activeSelf);
            Assert.True(fail.ByLivesLabel.activeSelf);
            Assert.True(fail.ContinueContainer.activeSelf);
            Assert.Equal(4, LH.CurrentEnergy);

            // The popup's energy shop: one unit for 10 coins fills the bar.
            LH.BankCoins = 10;
            Tap(Button(fail, "BuyEnergy"));
            Assert.Equal("10", fail.OneEnergyPrice.text);
            Tap(Button(fail, "BuyEnergyPopup/BuyOneEnergy"));
            // One unit costs all 10 coins and raises the energy from 4 to 5.
            Assert.Equal((5, 0), (LH.CurrentEnergy, LH.BankCoins));
            Assert.False(fail.BuyEnergyPopup.activeSelf);
        }

        [Fact]
        public void J38_OutOfTimeWithNoEnergyLeftRestoresEnergyForCoins()
        {
            // With a single unit of energy, losing this level leaves none.
            LH.CurrentEnergy = 1;
            LH.BankCoins = 10;
            Launch(8);
            // Frames are stepped in half seconds until the level fails, at most 300 steps (150 s).
            for (int i = 0; i < 300 && !GH.FailGamePopup.gameObject.activeSelf; i++) Engine.Step(0.5f);
            FailGamePopupScript fail = GH.FailGamePopup;
            Assert.Equal(0, LH.CurrentEnergy);
            // With no energy there is no retry; the restore offer shows instead.
            Assert.False(fail.RetryButton.activeSelf);
            Assert.True(fail.RestoreContainer.activeSelf);
            Tap(Button(fail, "RestoreContainer/Restore"));
            Assert.Equal(1, LH.CurrentEnergy);
            Assert.Equal(0, LH.BankCoins);
            Run(4.7f);
            Assert.False(GH.GameEnded);
            // After the restore the level runs again and its time label reads 120.
            Assert.Equal("120", GH.GameInterface.TimeLabel.text);
        }

        [Fact]
        public void J40_ReplayNextLevelAndBackToMenu()
        {
            Launch(1);
            CatchAllAndEnterPortal();
            ToEndPopup();
            // The replay restarts level 1 directly, since levels 0-2 have no start shop.
            Tap(Button(GH.EndGamePopup, "Replay"));
            Run(0.3f);
            Assert.True(GH.GameStarted);
            Assert.Equal(0, GH.Scores[0]);
            CatchAllAndEnterPortal();
            ToEndPopup();
            Tap(Button(GH.EndGamePopup, "NextLevelContainer/Next"));
            Run(0.3f);
            // Next moves the current level to 2, whose hint names it "Galaxy 2".
            Assert.Equal(2, LH.CurrentLevelId);
            Assert.Equal("Galaxy 2", GH.HintPopup.LevelLabel.text);
            Tap(GH.ResetButton);
            // The menu button on the pause panel loads the menu scene.
            Tap(Button(GH.PausePanel, "Container/Menu"));
            Run(0.3f);
            Assert.Equal("MenuScene", Engine.LoadedScene);
        }

        [Fact]
        public void J41_RatePopupAfterAWinLaterComplaintOrStore()
        {
            // Later and Complaint leave the game unrated, so a new session offers the popup again after a win.
            foreach (string button in new[] { "Later", "Complaint", "Rate" })
            {
                // Each button gets a fresh engine and a new tutorial win, so each answer is seen
                // on a popup that has just opened.
                Engine.Reset();
                PlayTutorial();
                Assert.True(GH.RatePopup.gameObject.activeSelf);
                Assert.True(LH.IsRateShown);
                Tap(Button(GH.RatePopup, button));
                // Closed, it hands on to the gifts of the first pass, or straight to the end popup on a replay.
                Assert.False(GH.RatePopup.gameObject.activeSelf);
                // Later hands on to the gifts popup; Complaint and Rate go to the end popup.
                Assert.True(button == "Later" ? GH.GiftsPopup.gameObject.activeSelf : GH.EndGamePopup.gameObject.activeSelf);
                Assert.Equal(button == "Rate", LH.IsRated);
                // At most one OpenURL line may be logged: none for Later, a mailto link for
                // Complaint and the Android store link for Rate.
                string url = Engine.Log.SingleOrDefault(l => l.StartsWith("OpenURL: "));
                Assert.Equal(button == "Later", url == null);
                if (button == "Complaint") Assert.StartsWith("OpenURL: mailto:", url);
                if (button == "Rate") Assert.Equal("OpenURL: " + LH.RateURL_Android, url);
            }
            // Rate is last in the array, so this check reads the rating that its session saved.
            Assert.Equal(1, PlayerPrefs.GetInt("IsRated"));
        }
    
        /// <summary>Level 17's gravity tutorial: gain speed with Forward, then glide through the batteries in a row into the portal.</summary>
        static void GlideThroughLevel17()
        {
            // Level 17 is left unrated, with item 114 in stock, and that row is chosen before the
            // start.
            LH.LevelRatings[17] = 0;
            LH.CurrentBonuses[14] = 1;
            Open(17);
            CloseHint();
            var rows = GH.StartShopHandler.ItemsGrid.GetComponentsInChildren<StartShopItemScript>();
            Tap(rows.Single(r => r.Item.Items[0] == 114).ChooseButton.gameObject);
            Tap(GH.StartShopHandler.StartButton);
            // Hints are closed each frame until the gravity tutorial's private step reaches 2 and
            // the game is no longer paused, at most 200 frames.
            for (int i = 0; i < 200 && (Get<int>(GH, "_gTutorialStep") < 2 || GH.GamePaused); i++) { CloseHints(); Engine.Step(); }
            Hold(GH.ForwardButton, true);
            // Forward is held only until the first battery scores, at most 300 frames. After that
            // the character glides on without steering.
            for (int i = 0; i < 300 && GH.Scores[0] == 0; i++) Engine.Step();
            Hold(GH.ForwardButton, false);
            // Hints are still closed each frame until the level counts as passed, at most 600
            // frames, and 4.2 s then let the win finish.
            for (int i = 0; i < 600 && !Get<bool>(GH, "_levelIsPassed"); i++) { CloseHints(); Engine.Step(); }
            Run(4.2f);
        }

        [Fact]
        public void Rule_ComboScoresMultiplyAlongARun()
        {
            // The bank starts empty, so its final value is exactly the run's score.
            LH.BankBones = 0;
            GlideThroughLevel17();
            // Four batteries in a row without steering: 1 + 2 + 3 + 4.
            Assert.Equal(10, GH.Scores[0]);
            Assert.Equal(10, LH.BankBones);
            Assert.Equal(3, LH.LevelRatings[17]);
        }

        /// <summary>Waits, then meets every battery and the portal of the level (the flights themselves are J32's).</summary>
        static void WinAfter(float seconds)
        {
            // The wait is stepped in half seconds: WinAfter(40f) is 80 steps of 0.5 s.
            for (float t = 0; t < seconds; t += 0.5f) Engine.Step(0.5f);
            // Each battery is met from 0.2 behind it, and any hint the catch brings up is closed.
            foreach (BoneScript b in Bones) { Meet(b, Vector3.back * 0.2f); CloseHints(); }
            // Up to 30 frames are allowed for the pause from a hint to end before the portal is
            // met.
            for (int i = 0; i < 30 && GH.GamePaused; i++) { CloseHints(); Engine.Step(); }
            Meet(Get<List<PortalScript>>(GH, "_levelPortals")[0]);
            Run(4.2f);
        }

        [Fact]
        public void Rule_StarsFollowTheFlightTime()
        {
            Launch(3);
            WinAfter(40f);
            // About 40 s of flight earns two stars, so the third lamp stays off.
            Assert.Equal(2, LH.LevelRatings[3]);
            ToEndPopup();
            Assert.Equal("lamp_off", GH.EndGamePopup.EndGameLamps[2].spriteName);
            Tap(Button(GH.EndGamePopup, "Replay"));
            Tap(GH.StartShopHandler.StartButton);
            Run(0.3f);
            // About 50 s on the replay earns one star. It replaces the earlier two, and the saved
            // rating string holds 1 at index 3.
            WinAfter(50f);
            // A slower run overwrites the rating, as saved.
            Assert.Equal(1, LH.LevelRatings[3]);
            Assert.Equal("1", PlayerPrefs.GetString("LevelRatings").Split(' ')[3]);
        }
    }
}
