using System;
using System.Collections.Generic;
using System.IO;
using Example;
using TabTale.Analytics;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// Each test starts from a reset engine, with PlayerPrefs in a folder of its own, and the
    /// host's scenes and prefabs registered.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string folder;

        protected GameTest()
        {
            folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs.json"));
            Debug.quiet = true;
            Restart();
        }

        /// <summary>
        /// As if the app were started anew: the engine and the context go, saved prefs stay.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            Context.firstContext = null;
            ModalUnderAgeScrollControl.SetUPElement = null;
            ModalUnderAgeScrollControl.SetCENTARElement = null;
            ModalUnderAgeScrollControl.SetDOWNElement = null;
            Scenes.RegisterAll();
        }

        /// <summary>
        /// Starts the game as the start command does, up to the tap-to-play screen.
        /// </summary>
        protected void Launch()
        {
            Application.LoadLevel(Scenes.First);
            Engine.Frames(3);
        }

        protected T Get<T>()
        {
            return ((MVCSContext)Context.firstContext).injectionBinder.GetInstance<T>();
        }

        protected static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        protected List<LoggedEvent> Events()
        {
            return ((AnalyticsService)Get<IAnalyticsService>()).events;
        }

        protected LoggedEvent LastEvent(string name)
        {
            return Events().FindLast(e => e.name == name);
        }

        /// <summary>
        /// Runs frames until the condition holds, at most the given seconds.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10f)
        {
            for (int frame = 0; frame < seconds * 60 && !condition(); frame++)
            {
                Engine.Frame();
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            Engine.Reset();
            Context.firstContext = null;
            Directory.Delete(folder, true);
        }
    }
}
