using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calretro.Tests
{
    /// <summary>Each test starts on a cleared engine with the start's scenes registered.</summary>
    public abstract class GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test. Tests
        /// share the engine's static state, which is why the assembly runs them one at a time.
        /// </summary>
        protected GameTest()
        {
            Engine.Reset();
            Scenes.Register();
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Builds the boot scene's managers, loads the start's level 1 and gives its player.</summary>
        protected static Calretro.Game.Units.Player.Guy StartLevel1()
        {
            Engine.Build(Scenes.Boot);
            Calretro.Game.Fx.FxLoaderView.LoadScene("level_1");
            // Two frames pass before the player is looked up, so the loaded level has been built.
            Engine.Step(2);
            return Find<Calretro.Game.Units.Player.Guy>();
        }

        /// <summary>Loads the boot scene and steps until the splash has moved on to the main menu.</summary>
        protected static void StartGame()
        {
            Calretro.Game.Fx.FxLoaderView.LoadScene("boot");
            // One and a half seconds covers the splash, ending on the main menu with Campaign
            // selected.
            Host.Run(1.5f);
        }
    }
}
