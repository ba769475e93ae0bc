/*
 * Clicks through the main menu from where StartGame leaves it, checking the open menus, the
 * selected button, the loaded scene and the quit request. MenuManager is reached through its
 * SingleTemp singleton so that Back can be called directly.
 */
using System.Linq;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Comma-joined names of the open menus, e.g. "Central".
        /// </summary>
        private static string OpenMenus()
        {
            return string.Join(",", Object.FindObjectsOfType<Menu>().Where(m => m.IsOpen).Select(m => m.name));
        }

        [Fact]
        public void MenuOpensASubMenuGoesBackAndLoadsTheLevel()
        {
            StartGame();
            Assert.Equal("Central", OpenMenus());

            Host.Click("Campaign");
            Assert.Equal("StateSelected", OpenMenus());
            Host.Click("Back");
            Assert.Equal("Central", OpenMenus());
            Host.Click("Campaign");
            // Level 1 can only be reached once Campaign has opened StateSelected.
            Host.Click("Level 1");
            Host.Run(1f);

            Assert.Equal("level_1", FxLoaderView.currentLevelName);
        }

        [Fact]
        public void BackFollowsTheHistoryAndReselectsTheButton()
        {
            StartGame();
            GameObject campaign = GameObject.Find("Campaign");
            // Campaign is selected on entry, and it is selected again on returning from Options,
            // even though Back was selected just before.
            Assert.Same(campaign, EventSystem.current.currentSelectedGameObject);

            Host.Click("Options");
            EventSystem.current.SetSelectedGameObject(GameObject.Find("Back"));
            Host.Click("Back");
            Assert.Equal("Central", OpenMenus());
            Assert.Same(campaign, EventSystem.current.currentSelectedGameObject);

            // Back with only Central open leaves Central open.
            SingleMenu().Back();
            Host.Run(0.2f);
            Assert.Equal("Central", OpenMenus());
        }

        [Fact]
        public void TheLevelLoadsOnlyOnceTheFadeHasEnded()
        {
            StartGame();
            Host.Click("Campaign");
            Button level = GameObject.Find("Level 1").GetComponent<Button>();

            // The click is sent straight to the pointer click handler. After Engine.Run the scene
            // is still menu_main, and level_1 loads only in the Host.Run that follows.
            ExecuteEvents.Execute(level.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Engine.Run(2f);
            Assert.Equal("menu_main", FxLoaderView.currentLevelName);

            Host.Run(1f);
            Assert.Equal("level_1", FxLoaderView.currentLevelName);
        }

        [Fact]
        public void ExitQuits()
        {
            StartGame();
            Host.Click("Exit");
            Assert.True(Engine.quitRequested);
        }

        private static MenuManager SingleMenu()
        {
            return Calretro.Game.Singleton.SingleTemp<MenuManager>.instance;
        }
    }
}
