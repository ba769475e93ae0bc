/*
 * Checks scene loading through FxLoaderView and the two singleton kinds: SingleDontDestroy
 * instances such as Preferency outlive loads, while SingleTemp ones such as MenuManager are
 * replaced with their scene. Tests load scenes by name, advance with Engine.Step or Host.Run, and
 * compare currentLevelName and found objects before and after.
 */
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class SceneTests : GameTest
    {
        [Fact]
        public void SplashLoadsTheMenuKeepingThePersistentManagers()
        {
            FxLoaderView.LoadScene("boot");
            Engine.Step();
            Assert.Equal("boot", FxLoaderView.currentLevelName);
            var splash = Find<FxChoiceSceneLoad>();
            var preferency = SingleDontDestroy<Preferency>.instance;

            // Runs 1.5 seconds so the splash's move on to menu_main has taken place.
            Host.Run(1.5f);

            Assert.Equal("menu_main", FxLoaderView.currentLevelName);
            // Unity's == reports destroyed objects as null, so the splash went away with the boot
            // scene while Preferency stayed as the only one found.
            Assert.True(splash == null);
            Assert.True(preferency != null);
            Assert.Same(preferency, Find<Preferency>());
            Assert.NotNull(Find<MenuManager>());
        }

        [Fact]
        public void F5ReloadsTheCurrentScene()
        {
            FxLoaderView.LoadScene("level_1");
            Engine.Step();
            var before = Find<ReloadLevel>();

            // F5 must reload the same scene: the old ReloadLevel is destroyed and a new one is
            // found.
            Host.Press(KeyCode.F5);
            Engine.Step();

            Assert.Equal("level_1", FxLoaderView.currentLevelName);
            Assert.True(before == null);
            Assert.NotNull(Find<ReloadLevel>());
        }

        [Fact]
        public void ASingletonSurvivesALoadAndItsDuplicateIsDestroyed()
        {
            StartGame();
            var preferency = SingleDontDestroy<Preferency>.instance;
            var menu = SingleTemp<MenuManager>.instance;

            // Passing through boot again would meet a second Preferency; after both loads only the
            // first may remain and MenuManager is a new instance.
            FxLoaderView.LoadScene("boot");
            Engine.Step(2);
            FxLoaderView.LoadScene("menu_main");
            Engine.Step(2);

            Assert.Same(preferency, SingleDontDestroy<Preferency>.instance);
            Assert.Single(Object.FindObjectsOfType<Preferency>());
            Assert.True(menu == null);
            Assert.Same(Find<MenuManager>(), SingleTemp<MenuManager>.instance);
        }

        [Fact]
        public void AnUnknownSceneLeavesTheCurrentOne()
        {
            FxLoaderView.LoadScene("level_1");
            Engine.Step();

            // An unknown scene name must leave the current scene, its name and its objects in
            // place.
            FxLoaderView.LoadScene("no_such_level");
            Engine.Step();

            Assert.Equal("level_1", FxLoaderView.currentLevelName);
            Assert.NotNull(Find<ReloadLevel>());
        }
    }
}
