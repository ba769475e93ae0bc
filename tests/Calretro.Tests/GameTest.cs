using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calretro.Tests
{
    /// <summary>Each test starts on a cleared engine with the start's scenes registered.</summary>
    public abstract class GameTest
    {
        protected GameTest()
        {
            Engine.Reset();
            Scenes.Register();
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Loads the boot scene and steps until the splash has moved on to the main menu.</summary>
        protected static void StartGame()
        {
            Calretro.Game.Fx.FxLoaderView.LoadScene("boot");
            Host.Run(1.5f);
        }
    }
}
