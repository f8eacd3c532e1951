// Shared test helpers: every test gets a fresh engine stand-in and its own persistent data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string PersistentPath;

        protected GameTest()
        {
            PersistentPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PersistentPath);
            Application.persistentDataPath = PersistentPath;
            // The build output holds the data file (src/gamedata), read as the package's asset.
            Application.dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
            Engine.Reset();
        }

        /// <summary>Runs frames until done (replies from the server stand-in come in on another thread).</summary>
        protected static bool StepUntil(Func<bool> done, int frames = 2000)
        {
            for (int i = 0; i < frames && !done(); i++) { Engine.Step(); System.Threading.Thread.Sleep(5); }
            return done();
        }

        /// <summary>A panel shows once MovePanelScript.Appear has brought its container on screen.</summary>
        protected static bool Shown(MovePanelScript panel) =>
            panel.transform.GetChild(0).GetComponent<UIWidget>().leftAnchor.absolute == 0;

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(PersistentPath, true); } catch (IOException) { }
        }
    }
}
