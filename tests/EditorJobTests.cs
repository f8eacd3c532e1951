// J43: the level editor scene, started by name as the start does, driven through LevelEditorScript's buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EditorJobTests : GameTest
    {
        static LevelEditorScript OpenEditor()
        {
            GameStart.Register();
            GameStart.Load(GameStart.EditorScene);
            // The first frame runs the database's Start, which copies the data file afresh.
            Engine.Step();
            Assert.Equal(GameStart.EditorScene, Engine.LoadedScene);
            return LevelEditorScript.instance;
        }

        static void Tap(string button) => Assert.True(UICamera.Tap(GameObject.Find(button + "Button")));

        static DatabaseHandler Db => DatabaseHandler.Instance;

        static List<(int, float, float, float)> Rows(int level) =>
            Db.GetLevelObjects(level).Select(o => (o.TypeId, o.X, o.Y, o.Z)).OrderBy(r => r).ToList();

        static string Level(int l) => Db.GetLevelData(l).Description + ": " + string.Join(" ", Rows(l));
        static List<string> Snapshot() => Enumerable.Range(0, 24).Select(Level).ToList();

        [Fact]
        public void EditorLoadsSavesInsertsRemovesAndDeletesALevel()
        {
            LevelEditorScript editor = OpenEditor();
            editor.LevelId = 3;
            var stored = Rows(3);
            int levels = 24, objects4 = Db.GetLevelObjects(4).Count;

            // Load: one object per row under the grid, of the stored type at the stored position.
            Tap("LoadLevelData");
            var placed = editor.Grid.GetComponentsInChildren<ObjectToSaveScript>().ToList();
            Assert.Equal(stored, placed.Select(p => ((int)p.Type, p.transform.localPosition.x, p.transform.localPosition.y, p.transform.localPosition.z)).OrderBy(r => r).ToList());
            Engine.Step();

            // Delete, move one object, hide another, save: the active objects are written back.
            Tap("DeleteLevelData");
            Assert.Empty(Db.GetLevelObjects(3));
            placed[0].transform.localPosition = new Vector3(1f, 2f, 3f);
            placed[1].gameObject.SetActive(false);
            Tap("SaveLevelData");
            var saved = Rows(3);
            Assert.Equal(stored.Count - 1, saved.Count);
            Assert.Contains(((int)placed[0].Type, 1f, 2f, 3f), saved);

            // Insert at 3: the later levels move up one, the new level 3 gets the grid's objects.
            Tap("InsertLevel");
            Assert.NotNull(Db.GetLevelData(levels));
            Assert.Equal(3, Db.GetLevelData(3).Id);
            Assert.Equal(saved, Rows(3));
            Assert.Equal(saved, Rows(4));
            Assert.Equal(objects4, Db.GetLevelObjects(5).Count);

            // Remove 3: back to 24 levels, the old level 3 (as saved) at 3 again.
            Tap("RemoveLevel");
            Assert.Null(Db.GetLevelData(levels));
            Assert.Equal(saved, Rows(3));
            Assert.Equal(objects4, Db.GetLevelObjects(4).Count);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InsertThenRemoveAtTheFirstLevelLeavesEveryLevelAsItWas()
        {
            LevelEditorScript editor = OpenEditor();
            var before = Snapshot();
            editor.LevelId = 0;
            editor.SaveObjects += () => { };

            Tap("InsertLevel");
            Assert.Empty(Db.GetLevelObjects(0));
            Assert.Null(Db.GetLevelData(0).Description);
            for (int l = 0; l < 24; l++)
            {
                Assert.Equal(before[l], Level(l + 1));
            }

            Tap("RemoveLevel");
            Assert.Equal(before, Snapshot());
            Assert.Null(Db.GetLevelData(24));
        }
    }
}
