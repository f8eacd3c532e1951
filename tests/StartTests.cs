// The start: MenuScene comes up from GameStart as the engine would load it.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Opens the start's MenuScene and reaches its objects the way a player's taps do.</summary>
    public abstract class MenuTest : GameTest
    {
        protected static LogHandler LH => LogHandler.instance;
        protected static MenuHandler Menu => MenuHandler.instance;

        /// <summary>Loads MenuScene through the start and runs a few frames (the database opens on the first).</summary>
        protected static MenuHandler OpenTitle(int frames = 3)
        {
            GameStart.Register();
            GameStart.Load("MenuScene");
            Engine.Run(frames);
            NoErrors();
            return MenuHandler.instance;
        }

        /// <summary>The title's start button, then frames until the logo's tween has opened the main menu and its scripts started.</summary>
        protected static MenuHandler PastTitle()
        {
            Tap(Find("TitleStartButton"));
            Assert.True(StepUntil(() => Menu.MainMenuContainer.activeSelf, 60));
            Engine.Step();
            return Menu;
        }

        protected static MenuHandler OpenMenu(int frames = 3)
        {
            OpenTitle(frames);
            return PastTitle();
        }

        /// <summary>A saved value as a returning player has it (read by LogHandler at start).</summary>
        protected static void Saved(string key, int value) => PlayerPrefs.SetInt(key, value);
        protected static void Saved(string key, string value) => PlayerPrefs.SetString(key, value);

        protected static void NoErrors()
        {
            Assert.Empty(Engine.Exceptions);
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Error:"));
        }

        protected static void Tap(GameObject go) => Assert.True(UICamera.Tap(go), go.name + " is not touchable");
        protected static void Tap(Component c) => Tap(c.gameObject);

        /// <summary>A scene object by name (active or not).</summary>
        protected static GameObject Find(string name) =>
            Engine.Objects.First(g => g.name == name && g.transform.root.name == "UI Root");

        protected static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>();

        /// <summary>Exactly these of the menu's panels show.</summary>
        protected static void Showing(params MovePanelScript[] shown)
        {
            MenuHandler m = Menu;
            MovePanelScript[] all = { m.MainMenuPanel, m.SettingsPanel, m.CurrencyShopPanel, m.AchievementsPanel,
                m.LoadingPanel, m.AboutPanel, m.LevelPanel, m.GlobalLevelsPanel };
            Assert.Equal(all.Select(p => shown.Contains(p)), all.Select(Shown));
        }

        protected static void Seconds(float s) => Engine.Run(Mathf.CeilToInt(s * 30f));
    }

    public class StartTests : MenuTest
    {
        [Fact]
        public void MenuSceneComesUpWithTheSavedBank()
        {
            Saved("BankCoins", 120);
            Saved("BankBones", 3400);

            MenuHandler menu = OpenMenu();

            Assert.Equal("MenuScene", Engine.LoadedScene);
            Assert.Same(menu, Object.FindObjectOfType<MenuHandler>());
            // Start ran: the two menu characters stand in the scene, the main panel shows.
            Assert.Equal(2, menu.Dogs.Length);
            Assert.True(menu.Dogs.All(d => d != null && d.activeSelf));
            Showing(menu.MainMenuPanel);
            Assert.True(menu.MainMenuContainer.activeInHierarchy);
            Assert.Equal("3400", menu.BankBonesLabel.text);
            Assert.Equal("120", Find<UILabel>("BankCoins").text);
            Assert.Equal(1, LH.SessionsCount);
            NoErrors();
        }
    }
}
