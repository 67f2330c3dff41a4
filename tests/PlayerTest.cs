using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the player afresh on the example's scenes and keeps what it prints.
    /// </summary>
    public abstract class PlayerTest
    {
        protected readonly StringWriter Output = new StringWriter();

        protected PlayerTest()
        {
            Engine.Reset();
            Scenes.Register();
            Application.platform = RuntimePlatform.Android;
            Console.SetOut(this.Output);
        }

        protected static void Open(string scene)
        {
            SceneManager.LoadScene(scene);
            Engine.Run(1f);
        }

        protected static GameObject Find(string name)
        {
            GameObject gameObject = GameObject.Find(name);
            Assert.True(gameObject, name + " is on screen");
            return gameObject;
        }

        protected static T Get<T>(string name)
        {
            return Find(name).GetComponent<T>();
        }

        protected static void Tap(string name)
        {
            Assert.True(Engine.Tap(Find(name)), name + " takes the tap");
            Engine.Frame();
        }

        /// <summary>
        /// Taps the lights that solve the level, then waits for the next level to come up.
        /// </summary>
        protected static void Solve(params string[] lights)
        {
            foreach (string light in lights)
            {
                Tap(light);
            }
            Engine.Run(2.5f);
        }
    }
}
