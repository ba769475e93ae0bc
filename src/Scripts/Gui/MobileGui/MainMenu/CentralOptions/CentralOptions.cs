/*
 * Main-menu buttons that open the campaign or options menu, load a scene through the MenuManager
 * singleton, or quit the application.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;
using Calretro.Game.Fx;


namespace Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions
{
    public class CentralOptions : MonoBehaviour
    {
        public void OnButtonStartCampain(Menu m)
        {
            SingleTemp<MenuManager>.instance.ShowMenu(m);
        }

        public void OnButtonStoreHouse(string levelName)
        {
            SingleTemp<MenuManager>.instance.LoadScene(levelName);
        }

        public void OnButtonOptions(Menu m)
        {
            SingleTemp<MenuManager>.instance.ShowMenu(m);
        }

        public void OnButtonExit()
        {
            Application.Quit();
        }
    }
}
