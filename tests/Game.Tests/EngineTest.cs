using System;
using System.IO;
using System.Linq;
using Evolution.Web;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of tests that run on the engine stand-in: a fresh engine and a fresh data folder each.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath;

        protected EngineTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            EngineHost.Reset();
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given number. While a web request is open the frames
        /// run in real time and are not counted (the client times requests out in game time).
        /// </summary>
        protected static void RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = 0.0;
            for (var i = 0; i < maxFrames && !condition(); )
            {
                var open = Connections.Any(c => c.openConnections > 0);
                if (open) System.Threading.Thread.Sleep(1); else i++;
                var now = clock.Elapsed.TotalSeconds;
                EngineHost.RunFrame(open ? (float) (now - last) : 1f / 30f);
                last = now;
            }
            Assert.True(condition(), "condition not reached within " + maxFrames + " frames");
        }

        /// <summary>
        /// Runs frames until the condition holds: in real time while a web request is open (the client times them out
        /// in game time), else 50 ms a frame, so the request queue's pauses and the animations pass quickly.
        /// </summary>
        protected static void RunUntilAnswered(Func<bool> condition, double seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = 0.0;
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "no answer within " + seconds + " s");
                var open = Connections.Any(c => c.openConnections > 0);
                if (open)
                    System.Threading.Thread.Sleep(1);
                var now = clock.Elapsed.TotalSeconds;
                EngineHost.RunFrame(open ? (float) (now - last) : 0.05f);
                last = now;
            }
        }

        /// <summary>Starts a call and runs frames until its callback has fired; returns the value passed to it.</summary>
        internal static T Answer<T>(Action<Action<T>> call)
        {
            var done = false;
            var result = default(T);
            call(value => { result = value; done = true; });
            RunUntilAnswered(() => done);
            return result;
        }

        protected static EvoHttpConnection[] Connections
        {
            get { return UnityEngine.Object.FindObjectsOfType<EvoHttpConnection>(); }
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
