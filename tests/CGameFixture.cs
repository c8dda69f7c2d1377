using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace word_game.Tests
{
    // the real Game1, with one frame of its loop at a time
    class CTestGame : Game1
    {
        private TimeSpan m_Total;

        /// <summary>
        /// Each call advances total time by the step and runs Update and Draw once. The default 50
        /// ms gives 20 frames per game second.
        /// </summary>
        public void Frame(int nMilliseconds = 50)
        {
            TimeSpan step = TimeSpan.FromMilliseconds(nMilliseconds);
            m_Total += step;
            GameTime time = new GameTime(m_Total, step);
            Update(time);
            Draw(time);
        }
    }

    // starts Game1 once, under Xvfb, on a thread of its own that every test runs on (OpenGL wants one thread)
    public sealed class CGameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> m_Work = new BlockingCollection<Action>();
        private readonly Thread m_Thread;
        internal CTestGame Game;
        internal readonly string SaveFolder;
        private readonly string m_szData;

        public CGameFixture()
        {
            // high scores go to a folder of the test's own
            m_szData = Directory.CreateTempSubdirectory("word_game").FullName;
            // This is set before the game starts, so saved scores land in the temporary folder.
            // Dispose deletes that folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_szData);
            SaveFolder = Path.Combine(m_szData, "SavedGames", "word game");

            // One worker thread runs the queued actions in order until CompleteAdding is called.
            m_Thread = new Thread(() => { foreach (Action action in m_Work.GetConsumingEnumerable()) action(); });
            m_Thread.Start();
            // The game is created and its first frame run on the worker thread, the same thread
            // every later action uses.
            Run(() => { Game = new CTestGame(); Game.RunOneFrame(); });
        }

        public void Run(Action action)
        {
            // An exception on the worker is captured and rethrown on the caller with its original
            // stack trace.
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_Work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        public void Dispose()
        {
            // The game is disposed on its own thread before the worker stops. The folder is
            // deleted only after the thread has joined, so nothing is still writing to it.
            Run(() => Game.Dispose());
            m_Work.CompleteAdding();
            m_Thread.Join();
            Directory.Delete(m_szData, true);
        }

        // the keys held down, through MonoGame's own keyboard list
        internal static void SetKeys(params Keys[] keys)
        {
            // This calls MonoGame's non-public Keyboard.SetKeys. An empty list means no key is
            // down.
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(keys) });
        }

        // a frame with no key down, then a press and release of each key, drawn each time; gives the code of the last press
        internal static CGameState.eReturnCodes Press(CGameState state, params Keys[] keys)
        {
            // Every update sees the same fixed 16 ms step with a total time of zero.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
            CGameState.eReturnCodes code = state.Update(frame);
            foreach (Keys key in keys)
            {
                SetKeys(key);
                // The code comes from the press frame, not the release frame.
                code = state.Update(frame);
                state.Draw();
                SetKeys();
                state.Update(frame);
            }
            return code;
        }

        internal static FieldInfo FieldOf(Type type, string szName)
        {
            // GetField does not return private fields declared on a base type, so each base type
            // is searched in turn.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(szName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(szName);
        }

        internal static T Field<T>(object obj, string szName)
        {
            return (T)FieldOf(obj.GetType(), szName).GetValue(obj);
        }
    }

    [CollectionDefinition("game")]
    public class CGameCollection : ICollectionFixture<CGameFixture>
    {
    }

    // runs a class's tests in the order they are written: they share one game
    public class CWrittenOrder : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // Ordering by metadata token follows the order in which the methods are declared.
            return testCases.OrderBy(test => test.TestMethod.Method.ToRuntimeMethod().MetadataToken);
        }
    }
}
