using System;
using System.IO;
using Example;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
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
            Scenes.RegisterAll();
        }

        protected void Launch()
        {
            Application.LoadLevel(Scenes.First);
            Engine.Frame();
        }

        protected T Get<T>()
        {
            return ((MVCSContext)Context.firstContext).injectionBinder.GetInstance<T>();
        }

        protected static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        public void Dispose()
        {
            Engine.Reset();
            Context.firstContext = null;
            Directory.Delete(folder, true);
        }
    }
}
