// J42: AR mode, from the menu's AR choice to a level in ARGameScene: the target menu, the Vuforia
// stand-in's tracking (TrackableBehaviour.SetStatus) starting, pausing and resuming the game, and the joysticks.
using System;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

namespace Tests
{
    public class ARJobTests : MenuTest
    {
        static GameHandler GH => GameHandler.Instance;

        public override void Dispose()
        {
            string thrown = string.Join("\n", Engine.Exceptions.Select(e => e.ToString()));
            base.Dispose();
            Assert.True(thrown.Length == 0, thrown);
        }

        // Level objects are found under any root, and tapped at the screen's corner.
        static new GameObject Find(string name) => Engine.Objects.First(g => g.name == name);
        static new void Tap(GameObject go) => Assert.True(UICamera.Tap(go, Vector2.zero), go.name);
        static void Run(float seconds) => Engine.Run((int)Math.Round(seconds * 30));

        /// <summary>The menu's way into AR: four rated levels, AR mode, the level map, level 4.</summary>
        static TargetHandlerScript OpenARLevel()
        {
            for (int i = 0; i < 4; i++) LH.LevelRatings[i] = 3;
            LH.LevelRatings[4] = 0;
            MenuHandler menu = OpenMenu();
            Tap(Find("StartButton"));
            Tap(menu.ARPlayButton);
            Tap(menu.PlayButton);
            Tap(menu.LevelsSegmentButtons[0].gameObject);
            Tap(Find("Level4"));
            Engine.Run(3);
            Assert.Equal("ARGameScene", Engine.LoadedScene);
            Assert.True(GH.IsAR && LH.IsARGameMode);
            Assert.True(GH.TargetHandler.gameObject.activeInHierarchy);
            return GH.TargetHandler;
        }

        static void Track(GameObject target, TrackableBehaviour.Status status) => target.GetComponent<TrackableBehaviour>().SetStatus(status);

        /// <summary>Found: the level's start shop opens (level 4 has bonus slots); its Start launches the flight.</summary>
        static void StartFromShop()
        {
            Assert.True(GH.GamePaused);
            Tap(GH.StartShopHandler.StartButton);
            Run(1.2f);
            Assert.True(GH.GameStarted);
            Assert.False(GH.GamePaused);
        }

        [Fact]
        public void J42PredefinedTargetFoundStartsLostPausesFoundResumesAndJoysticksFly()
        {
            TargetHandlerScript menu = OpenARLevel();
            GameObject info = Find("LostTargetContainer");

            Tap(Find("PredefinedButton"));
            Assert.Equal(0, LH.CurrentARMode);
            Assert.False(menu.gameObject.activeSelf);
            Assert.True(info.activeSelf);
            Assert.True(GH.GamePaused);
            Assert.Contains(Prime31.FlurryAnalytics.Logged, c => c.Name == "Target" && c.Parameters["choose"] == "premium");

            // The camera finds the target: the game resumes and the start shop opens.
            Track(menu.PredefinedImageTarget, TrackableBehaviour.Status.TRACKED);
            Assert.False(info.activeSelf);
            Assert.False(DefaultTrackableEventHandler.TargetIsLost);
            StartFromShop();

            // Lost: paused, the hint shows; found again: resumed.
            Track(menu.PredefinedImageTarget, TrackableBehaviour.Status.NOT_FOUND);
            Assert.True(GH.GamePaused);
            Assert.True(info.activeSelf);
            Assert.False(GH.GameContainer.activeSelf);
            Run(0.5f);
            Track(menu.PredefinedImageTarget, TrackableBehaviour.Status.TRACKED);
            Assert.False(GH.GamePaused);
            Assert.True(GH.GameContainer.activeSelf);

            // The joysticks fly the character: left moves it sideways, right lifts it along the depth axis.
            Vector3 start = GH.Belka.transform.localPosition;
            GH.LeftJoystick.position = new Vector2(1f, 0f);
            Run(0.5f);
            GH.LeftJoystick.Reset();
            Vector3 moved = GH.Belka.transform.localPosition;
            Assert.True(moved.x - start.x > 0.1f, "left joystick: " + start + " -> " + moved);
            GH.RightJoystick.position = new Vector2(0f, 1f);
            Run(0.5f);
            Vector3 lifted = GH.Belka.transform.localPosition;
            Assert.True(Mathf.Abs(lifted.z - moved.z) > 0.1f, "right joystick: " + moved + " -> " + lifted);
        }

        [Fact]
        public void J42UserDefinedTargetIsSetThenFoundStartsTheGameAndBackReturnsToTheMenu()
        {
            TargetHandlerScript menu = OpenARLevel();

            // Back from the search hint returns to the target menu.
            Tap(Find("PredefinedButton"));
            Tap(Find("LostTargetContainer").transform.Find("Back").gameObject);
            Assert.True(menu.gameObject.activeSelf);

            Tap(Find("UserDefinedButton"));
            Assert.False(menu.PredefinedImageTarget.activeSelf);
            Assert.True(menu.UserDefinedImageTarget.activeSelf);
            Assert.True(GH.TargetButton.activeSelf);
            Engine.Step();

            // The photo button: the template becomes the current target.
            Tap(GH.TargetButton);
            Assert.False(GH.TargetButton.activeSelf);
            Assert.Equal(1, LH.CurrentARMode);
            UserDefinedTargetEventHandler builder = UserDefinedTargetEventHandler.instance;
            Assert.Same(menu.UserDefinedImageTarget.GetComponent<DefaultTrackableEventHandler>(), builder.CurrentTargetHandler);
            Assert.Same(menu.UserDefinedImageTarget, LH.CurrentUserTarget);

            // The camera finds the photographed target.
            Track(menu.UserDefinedImageTarget, TrackableBehaviour.Status.TRACKED);
            StartFromShop();
            Track(menu.UserDefinedImageTarget, TrackableBehaviour.Status.NOT_FOUND);
            Assert.True(GH.GamePaused);
            Track(menu.UserDefinedImageTarget, TrackableBehaviour.Status.TRACKED);
            Assert.False(GH.GamePaused);
        }
    }
}
