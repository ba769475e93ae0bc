/*
 * Forwards the back action to the MenuManager instance held by SingleTemp.
 */
using UnityEngine;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui.MobileGUI.MainMenu.Options
{
    public class Options : MonoBehaviour
    {
        public void OnButtonBack()
        {
            SingleTemp<MenuManager>.instance.Back();
        }
    }
}
