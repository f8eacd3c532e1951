// The game's data file read and edited through DatabaseHandler, as the game and the level editor call it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests here get the handler through OpenDb, or in the editor test through one frame of
    /// Engine.Step, and then assert on the rows DatabaseHandler returns or on what its edit methods
    /// leave behind.
    /// </summary>
    public class DatabaseTests : GameTest
    {
        /// <summary>
        /// Upgrade ids in the exact order GetShopUpgradesData must return them. The list is not
        /// sorted (300 comes before 201), so the comparison also fixes the row order.
        /// </summary>
        static readonly int[] UpgradeIds = { 200, 300, 201, 202, 402, 203, 403, 205, 206, 207, 309, 510 };

        // As in the game: the first access creates the handler, its Start runs Init on the next frame.
        static DatabaseHandler OpenDb()
        {
            DatabaseHandler db = DatabaseHandler.Instance;
            Engine.Step();
            // A single Step must be enough, so Init has to finish within that one frame.
            Assert.True(db.IsInitialized);
            return db;
        }

        /// <summary>
        /// Counts one type's objects in a level. The enum is cast because GetLevelObjects takes the
        /// type as an int.
        /// </summary>
        static int Count(DatabaseHandler db, int level, SpaceObjectType type) => db.GetLevelObjects(level, (int)type).Count;

        [Fact]
        public void InitCopiesTheBundledFileCallsBackAndTheCopyGoesWithTheHandler()
        {
            bool called = false;
            // The callback is subscribed before the first Step, so it is already registered when
            // Init runs on that frame.
            DatabaseHandler.Instance.initCallback += () => called = true;
            Assert.False(DatabaseHandler.Instance.IsInitialized);
            OpenDb();
            Assert.True(called);
            string copy = Path.Combine(PersistentPath, "gamedata");
            // The copy in the persistent path must match the bundled file byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "gamedata")), File.ReadAllBytes(copy));

            // Destroying the handler's object and running one frame must delete the copy. The next
            // access to Instance then has to build a handler that initialises again.
            UnityEngine.Object.Destroy(DatabaseHandler.Instance.gameObject);
            Engine.Step();
            Assert.False(File.Exists(copy));

            // Off Android the bundled file is read from the streaming assets folder.
            Application.platform = RuntimePlatform.IPhonePlayer;
            // Level 0 coming back with Id 0 shows that the file read from the streaming assets
            // folder parses.
            Assert.Equal(0, OpenDb().GetLevelData(0).Id);
        }

        [Fact]
        public void LevelRowsParseTheirLists()
        {
            DatabaseHandler db = OpenDb();
            Level tutorial = db.GetLevelData(0);
            // The basic tutorial counts its steps in goal slot 3 and needs BonesToCatch actions per step.
            Assert.Equal(new[] { 0, 0, 0, 3, 0, 0, 0 }, tutorial.Scores);
            Assert.Equal(3, tutorial.BonesToCatch);
            // Six falses: the basic tutorial enables none of the six spawn kinds.
            Assert.Equal(Enumerable.Repeat(false, 6), tutorial.AvailableSpawns);
            Assert.Equal(new List<int> { 0 }, tutorial.IconIds);
            Assert.Equal(new List<int> { 1 }, tutorial.PrizeCounts);
            Assert.Equal(new List<int> { 112 }, tutorial.PrizeIds);
            Assert.False(string.IsNullOrEmpty(tutorial.Description));
            Assert.False(string.IsNullOrEmpty(tutorial.DescriptionRu));

            Level bombs = db.GetLevelData(9);
            Assert.Equal(new[] { 6, 2, 0, 0, 0, 0, 0 }, bombs.Scores);
            Assert.Equal(new List<bool> { true, true, true, false, false, true }, bombs.AvailableSpawns);
            Assert.Equal(new List<int> { 6, 2 }, db.GetLevelIconId(9));
            // Level 17 is the gravity tutorial, so it must carry at least one gravity object.
            Assert.True(db.GetLevelData(17).GravityCount > 0);
            Assert.Equal(new List<int> { 3 }, db.GetLevelData(23).PrizeCounts);

            // Ids run from 0 to 23. Asking for 24 gives null from both lookups rather than an
            // exception.
            Assert.Null(db.GetLevelData(24));
            Assert.Null(db.GetLevelIconId(24));
        }

        [Fact]
        public void EveryLevelHasWhatTheGameSceneReads()
        {
            DatabaseHandler db = OpenDb();
            LogHandler log = LogHandler.instance;
            // RepairStage holds rising level bounds, and its last entry must equal the number of
            // levels. A level belongs to the first stage whose bound exceeds its id. For example,
            // with bounds 8, 16 and 24, id 10 falls in stage 1.
            Assert.Equal(log.RepairStage.Last(), log.LevelRatings.Count);
            int[] specialPerStage = new int[log.RepairStage.Length];
            for (int id = 0; id < log.LevelRatings.Count; id++)
            {
                Level level = db.GetLevelData(id);
                Assert.Equal(id, level.Id);
                Assert.Equal(6, level.AvailableSpawns.Count);
                Assert.NotEmpty(level.IconIds);
                // Only levels at or past the third bound rotate the play area: RotateArea is 1
                // there and 0 before.
                Assert.Equal(id >= log.RepairStage[2] ? 1 : 0, level.RotateArea);
                Assert.True(level.ThreeStarsTime < level.TwoStarsTime);
                // Each prize id must name a shop item whose Ids string is that same id, so the
                // prize can be looked up directly in the shop table.
                Assert.All(level.PrizeIds, p => Assert.Equal(p.ToString(), db.GetShopItemData(p).Ids));
                // Every level needs a BELKA object and exactly one PORTAL.
                Assert.NotNull(db.GetLevelObject(id, (int)SpaceObjectType.BELKA));
                Assert.Equal(1, Count(db, id, SpaceObjectType.PORTAL));
                // The counts in a level row must agree with its objects. BonesCount must match
                // exactly. Special batteries and the first goal slot may not exceed the bones,
                // gravity may not exceed the asteroids, and bone bonuses may not exceed the bonus
                // objects.
                int bones = Count(db, id, SpaceObjectType.BONE);
                Assert.Equal(level.BonesCount, bones);
                Assert.InRange(level.SpecialBatteriesCount, 0, bones);
                Assert.InRange(level.Scores[0], 0, bones);
                // At least one goal slot must be positive, so no level is left without a goal.
                Assert.Contains(level.Scores, s => s > 0);
                Assert.InRange(level.GravityCount, 0, Count(db, id, SpaceObjectType.ASTEROID));
                Assert.InRange(level.BoneBonusCount, 0, Count(db, id, SpaceObjectType.BONUS));
                specialPerStage[Array.FindIndex(log.RepairStage, b => id < b)] += level.SpecialBatteriesCount;

                // The level's segment must hold defined enum values for spawning, shooting, the
                // multiplier and music, and a positive Time.
                GameSegment segment = db.GetSegmentData(level.GameSegmentId);
                Assert.True(Enum.IsDefined(typeof(SpawnType), segment.Spawn));
                Assert.True(Enum.IsDefined(typeof(SpawnShootType), segment.SpawnShoot));
                Assert.True(Enum.IsDefined(typeof(SpawnMultiplierType), segment.SpawnMultiplier));
                Assert.True(Enum.IsDefined(typeof(MusicClips), segment.MusicId));
                Assert.True(segment.Time > 0);
            }
            // The special batteries of a stage's levels are exactly what its repair needs.
            Assert.Equal(log.RepairCount, specialPerStage);
        }

        [Fact]
        public void LevelObjectsAndSegments()
        {
            DatabaseHandler db = OpenDb();
            // Type 7, the last of the eight object types, sits at the origin in level 0.
            SpaceObject start = db.GetLevelObject(0, 7);
            Assert.Equal((0f, 0f, 0f), (start.X, start.Y, start.Z));
            // A type the level lacks gives null, not an exception.
            Assert.Null(db.GetLevelObject(0, (int)SpaceObjectType.BOMB));

            // The gravity tutorial's batteries lie on one line ahead of the start.
            List<SpaceObject> line = db.GetLevelObjects(17, (int)SpaceObjectType.BONE);
            Assert.Equal(4, line.Count);
            Assert.All(line, b => Assert.Equal((0f, 0f), (b.X, b.Y)));
            // Comparing the Z values with their sorted copy checks that the rows already come back
            // in rising Z order.
            Assert.Equal(line.Select(b => b.Z).OrderBy(z => z), line.Select(b => b.Z));

            // Without a type, GetLevelObjects returns all of the level's rows. Level 23 uses all
            // eight type ids, 0 to 7.
            List<SpaceObject> all = db.GetLevelObjects(23);
            Assert.All(all, o => Assert.Equal(23, o.LevelId));
            Assert.Equal(Enumerable.Range(0, 8), all.Select(o => o.TypeId).Distinct().OrderBy(t => t));

            GameSegment first = db.GetSegmentData(db.GetLevelData(0).GameSegmentId);
            Assert.Equal(SpawnMultiplierType.NO, (SpawnMultiplierType)first.SpawnMultiplier);
            Assert.False(first.CreateBonesFlag);
            Assert.True(db.GetSegmentData(5).CreateBonusesFlag);
            // An unknown segment id gives null. GetSegmentsData(1) must return six segments.
            Assert.Null(db.GetSegmentData(-1));
            Assert.Equal(6, db.GetSegmentsData(1).Count);
        }

        [Fact]
        public void RanksStartAtOneAndEndWithoutANextRank()
        {
            DatabaseHandler db = OpenDb();
            // Rank ids start at 1. Asking for rank 0 gives an empty list, not null.
            Assert.Empty(db.GetRankData(0));
            Rank first = db.GetRankData(1)[0];
            Assert.True(first.BonesToNextRank > 0);
            Assert.Equal(new List<int> { 0, 1, 2 }, first.AvailableBonuses);
            Assert.Equal(6, first.AvailableSpawns.Count);
            // Walks up the ranks until GetRankData returns an empty list. The last rank found must
            // have BonesToNextRank 0, since no rank follows it.
            int last = 1;
            while (db.GetRankData(last + 1).Count > 0) last++;
            Assert.Equal(0, db.GetRankData(last)[0].BonesToNextRank);
        }

        [Fact]
        public void ShopItemsUpgradesAchievementsAndHints()
        {
            DatabaseHandler db = OpenDb();
            List<ShopItem> items = db.GetShopItemsData();
            // Each item holds exactly one id, because Single throws otherwise. The 15 ids must be
            // 100 to 114 with no gaps.
            Assert.Equal(Enumerable.Range(100, 15), items.Select(i => i.Items.Single()).OrderBy(i => i));
            Assert.All(items, i => Assert.Equal(i.ShopTypeId, i.CurrencyId));
            Assert.Equal("Shield", db.GetShopItemData(105).Name);
            // An id with no item throws here, unlike the level and segment lookups, which give
            // null.
            Assert.Throws<ArgumentOutOfRangeException>(() => db.GetShopItemData(99));

            // The start shop lists only the items unlocked at the level.
            Assert.Empty(db.GetShopItemsData(1, 2));
            Assert.Equal(new[] { 112 }, db.GetShopItemsData(1, 3).Select(i => i.Items[0]));
            Assert.Empty(db.GetShopItemsData(2, 3));
            Assert.Equal(new[] { 100 }, db.GetShopItemsData(2, 4).Select(i => i.Items[0]));
            // By the last level, the two shop types together list all 15 items.
            Assert.Equal(15, db.GetShopItemsData(1, 23).Count + db.GetShopItemsData(2, 23).Count);
            // An item is forced on the first play of its level: the level before gives it as a prize
            // and the level has a slot of its kind.
            foreach (ShopItem item in items)
            {
                Assert.Contains(item.Items[0], db.GetLevelData(item.FromLevel - 1).PrizeIds);
                Level level = db.GetLevelData(item.FromLevel);
                // Items of shop type 1 need a bone-bonus slot in their level; items of any other
                // type need a coin-bonus slot.
                Assert.True((item.ShopTypeId == 1 ? level.BoneBonusCount : level.CoinBonusCount) > 0);
            }

            List<ShopUpgrade> upgrades = db.GetShopUpgradesData();
            Assert.Equal(UpgradeIds, upgrades.Select(u => u.Id));
            // Each upgrade must list one price per level it can reach.
            Assert.All(upgrades, u => Assert.Equal(u.LevelCount, u.Prices.Count));

            // Achievement rows must follow the AchievementType enum one to one, in the enum's
            // value order.
            Assert.Equal(Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>().Select(a => (int)a), db.GetAchievementsData().Select(a => a.Id));
            // No achievement may require a rank below 1, the first rank id.
            Assert.All(db.GetAchievementsData(), a => Assert.True(a.Rank >= 1));
            Assert.All(db.GetPreGameHintsData(), h => Assert.False(string.IsNullOrEmpty(h.Hint) || string.IsNullOrEmpty(h.RuHint)));
            // The Assert.All above passes on an empty list, so this check is what requires at
            // least one hint.
            Assert.NotEmpty(db.GetPreGameHintsData());
        }

        [Fact]
        public void EditorSavesDeletesAndLoadsALevelsObjects()
        {
            LevelEditorScript editor = new GameObject("Editor").AddComponent<LevelEditorScript>();
            Assert.True(DatabaseHandler.Instance.IsInitialized);
            editor.LevelId = 2;
            editor.Grid = new GameObject("Grid").transform;
            // Eight objects, one per type and named after it, in enum order so that index i stands
            // for type i. The loaded child's name is expected to start with its type's name.
            editor.Objects = Enumerable.Range(0, 8).Select(i => new GameObject(((SpaceObjectType)i).ToString())).ToArray();
            ObjectToSaveScript bone = new GameObject("Bone").AddComponent<ObjectToSaveScript>();
            bone.Type = SpaceObjectType.BONE;
            bone.transform.localPosition = new Vector3(1f, 2f, 3f);
            GameObject hidden = new GameObject("Hidden");
            // A second object to save, left with its default Type and deactivated after its Start
            // runs. The single saved row shows that the save skips it.
            hidden.AddComponent<ObjectToSaveScript>();
            // A frame runs Start of the objects to save (and the handler's own Init) before any button.
            Engine.Step();
            hidden.SetActive(false);

            // Deleting level 2's objects must leave level 3's objects alone.
            editor.DeleteLevelData();
            Assert.Empty(DatabaseHandler.Instance.GetLevelObjects(2));
            Assert.NotEmpty(DatabaseHandler.Instance.GetLevelObjects(3));

            editor.SaveLevelData();
            SpaceObject row = DatabaseHandler.Instance.GetLevelObjects(2).Single();
            // BONE is stored as type id 5, and the local position is saved as X, Y and Z
            // unchanged.
            Assert.Equal((5, 1f, 2f, 3f), (row.TypeId, row.X, row.Y, row.Z));
            editor.LoadLevelData();
            // Loading must place exactly the saved row back under Grid, at its saved position.
            Assert.Equal(1, editor.Grid.childCount);
            Assert.StartsWith("BONE", editor.Grid.GetChild(0).name);
            Assert.Equal(new Vector3(1f, 2f, 3f), editor.Grid.GetChild(0).localPosition);
        }

        [Fact]
        public void InsertLevelShiftsTheLaterLevelsAndTheirObjects()
        {
            DatabaseHandler db = OpenDb();
            string desc4 = db.GetLevelData(4).Description, desc5 = db.GetLevelData(5).Description;
            int objects5 = db.GetLevelObjects(5).Count, objects23 = db.GetLevelObjects(23).Count;

            // InsertLevel(5) opens an empty level at 5 and moves the old levels 5 to 23, with
            // their objects, up to 6 to 24. Level 4 stays where it was.
            db.InsertLevel(5);

            Assert.Equal(5, db.GetLevelData(5).Id);
            // The new row has Id 5, no bones and no objects.
            Assert.Equal(0, db.GetLevelData(5).BonesCount);
            Assert.Empty(db.GetLevelObjects(5));
            Assert.Equal(desc5, db.GetLevelData(6).Description);
            Assert.Equal(objects5, db.GetLevelObjects(6).Count);
            // The old level 23's objects now belong to 24, the new last id.
            Assert.Equal(objects23, db.GetLevelObjects(24).Count);
            Assert.Equal(24, db.GetLevelData(24).Id);
            Assert.Equal(desc4, db.GetLevelData(4).Description);
        }

        [Fact]
        public void RemoveLevelDropsItsObjectsAndShiftsTheLaterOnesDown()
        {
            DatabaseHandler db = OpenDb();
            string desc6 = db.GetLevelData(6).Description;
            int objects6 = db.GetLevelObjects(6).Count, objects4 = db.GetLevelObjects(4).Count;

            // RemoveLevel(5) drops level 5 and its objects and moves levels 6 to 23 down by one.
            // Id 23 is then left with no row and no objects.
            db.RemoveLevel(5);

            Assert.Equal(desc6, db.GetLevelData(5).Description);
            Assert.Equal(objects6, db.GetLevelObjects(5).Count);
            // Levels before the removed one keep their objects.
            Assert.Equal(objects4, db.GetLevelObjects(4).Count);
            Assert.Null(db.GetLevelData(23));
            Assert.Empty(db.GetLevelObjects(23));
        }
    }
}
