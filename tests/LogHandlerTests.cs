// LogHandler: a new player's state, saving through PlayerPrefs, energy restore, language switch.
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test works on LogHandler.instance and, after Engine.Reset, reads the instance again
    /// instead of reusing the earlier reference, so each check is on what was stored and then
    /// loaded back.
    /// </summary>
    public class LogHandlerTests : MenuTest
    {
        [Fact]
        public void NewPlayerStartsWithFullEnergyAndFirstLevelOpen()
        {
            LogHandler lh = LogHandler.instance;
            Assert.Equal(5, lh.CurrentEnergy);
            // A negative EnergyTime is the state with no restore running, the same state the
            // energy test reaches once energy is back at 5.
            Assert.True(lh.EnergyTime < 0);
            Assert.Equal(24, lh.LevelRatings.Count);
            // A rating of 0 marks an open level not yet rated and -1 a locked one, so a new player
            // can play only level 0.
            Assert.Equal(0, lh.LevelRatings[0]);
            Assert.Equal(-1, lh.LevelRatings[1]);
            Assert.True(lh.UnlockedChars[0] > 0);
            Assert.Equal(1, lh.CurrentBonusUpgrades[ShopItemType.MAGNETUPDATE_POWER]);
            Assert.Equal(15, lh.CurrentBonuses.Length);
            Assert.Equal(-1, lh.CurrentLevelId);
            Assert.Equal(1, lh.InversedCameraIsOn);
            Assert.Equal(1, lh.CurrentRank);
            Assert.NotNull(lh.PromoHandler);
        }

        [Fact]
        public void SavedValuesComeBackAfterRestart()
        {
            LogHandler lh = LogHandler.instance;
            lh.BankCoins = 250;
            lh.SaveBankCoins();
            lh.LevelRatings[1] = 2;
            lh.SaveLevelRatings();
            // From the starting upgrade level of 1, this single increment gives the 2 checked
            // after the reset.
            lh.CurrentBonusUpgrades[ShopItemType.SHIELD_TIME]++;
            lh.SaveCurrentBonuses();
            // SessionsCount and CurrentLevelId are changed with no Save call; after the reset the
            // count is expected back at 1, but the level id is expected at its default -1.
            lh.SessionsCount += 1;
            lh.CurrentLevelId = 3;

            Engine.Reset();
            lh = LogHandler.instance;
            Assert.Equal(250, lh.BankCoins);
            Assert.Equal(2, lh.LevelRatings[1]);
            Assert.Equal(2, lh.CurrentBonusUpgrades[ShopItemType.SHIELD_TIME]);
            Assert.Equal(1, lh.SessionsCount);
            Assert.Equal(-1, lh.CurrentLevelId);
        }

        [Fact]
        public void EnergyRestoresOverTimeUpToFive()
        {
            // The timer's label sits under a parent group because the group, not the label, is
            // what gets shown and hidden.
            GameObject group = new GameObject("EnergyTimerGroup");
            GameObject timerGO = new GameObject("EnergyTimer");
            timerGO.transform.parent = group.transform;
            timerGO.AddComponent<UILabel>();
            EnergyTimerScript timer = timerGO.AddComponent<EnergyTimerScript>();
            EnergyLabelScript bars = new GameObject("EnergyLabel").AddComponent<EnergyLabelScript>();
            bars.Bars = new GameObject[5];
            for (int i = 0; i < 5; i++) bars.Bars[i] = new GameObject("Bar" + i);
            timer.Init();
            bars.Init();

            // As GameHandler does on a game over.
            LogHandler lh = LogHandler.instance;
            // Spending 2 of 5 leaves 3, and stamping EnergyTime with the current time starts a
            // restore period from zero.
            lh.CurrentEnergy -= 2;
            lh.SaveCurrentEnergy();
            lh.EnergyTime = lh.CurrentTime;
            lh.SaveEnergyTime();
            lh.ChangeEnergyTimersState(true);

            // One second into a 600-second period leaves 9:59 on the timer.
            Engine.Step(1f);
            Assert.Equal("9:59", timerGO.GetComponent<UILabel>().text);
            Assert.True(group.activeSelf);

            // At 601 s one unit is back (3 to 4), so bar index 3 lights while index 4 stays off,
            // and the next period has restarted at 9:59.
            Engine.Step(600f);
            Assert.Equal(4, lh.CurrentEnergy);
            Assert.True(bars.Bars[3].activeSelf);
            Assert.False(bars.Bars[4].activeSelf);
            Assert.Equal("9:59", timerGO.GetComponent<UILabel>().text);

            // 3000 s more passes the last unit; energy stops at 5, EnergyTime drops back below
            // zero and the timer's group is hidden.
            Engine.Step(3000f);
            Assert.Equal(5, lh.CurrentEnergy);
            Assert.True(bars.Bars[4].activeSelf);
            Assert.True(lh.EnergyTime < 0);
            Assert.False(group.activeSelf);
        }

        [Fact]
        public void EnergyRestoredWhileClosedIsAddedAtLoad()
        {
            LogHandler lh = LogHandler.instance;
            lh.CurrentEnergy = 1;
            lh.SaveCurrentEnergy();
            // 1300 s is two whole 600-second periods plus 100 s, so loading turns 1 into 3; still
            // below 5, the restore keeps running with a positive EnergyTime.
            lh.EnergyTime = lh.CurrentTime - 1300;
            lh.SaveEnergyTime();

            Engine.Reset();
            Assert.Equal(3, LogHandler.instance.CurrentEnergy);
            Assert.True(LogHandler.instance.EnergyTime > 0);
        }

        [Fact]
        public void RankFollowsTotalBonesAgainstTheRankData()
        {
            DatabaseHandler db = DatabaseHandler.Instance;
            // One engine step is given before the rank data is read.
            Engine.Step();
            // Reaching rank 3 from rank 1 takes rank 1's plus rank 2's BonesToNextRank; one bone
            // short stays at rank 2, and the exact sum reaches rank 3.
            int toRank3 = db.GetRankData(1)[0].BonesToNextRank + db.GetRankData(2)[0].BonesToNextRank;
            LogHandler lh = LogHandler.instance;
            lh.TotalBones = toRank3 - 1;
            lh.SaveTotalBones();
            Assert.Equal(2, lh.CurrentRank);
            lh.TotalBones = toRank3;
            lh.SaveTotalBones();
            Assert.Equal(3, lh.CurrentRank);
            // A huge total caps the rank at the last one: that rank has data and the rank after it
            // has none.
            lh.TotalBones = 1000000000;
            lh.SaveTotalBones();
            Assert.Single(db.GetRankData(lh.CurrentRank));
            Assert.Empty(db.GetRankData(lh.CurrentRank + 1));
        }

        [Fact]
        public void LanguageSwitchReachesLabelsAndIsSaved()
        {
            OpenMenu();
            UILabel label = Find<UILabel>("Title");
            Assert.Equal("Play", label.text);

            Tap(Find("SettingsButton"));
            Tap(Find("RusButton"));
            Assert.Equal("Играть", label.text);

            // Before a scene load every subscriber is dropped.
            LogHandler.instance.ClearEvents();
            // With every handler dropped, setting the flag and asking for an update leaves the
            // label in Russian.
            LogHandler.instance.LanguageInternationalFlag = true;
            LogHandler.instance.UpdateLanguageLabels();
            Assert.Equal("Играть", label.text);

            // The flag was set on the field with no save, so after a restart the saved Russian
            // choice (false) comes back.
            Engine.Reset();
            Assert.False(LogHandler.instance.LanguageInternationalFlag);
        }
    }
}
