/*
 * Loads a level by name through MenuManager, which ignores the request while another load is
 * running.
 */
#region Using Statements
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;
#endregion

namespace Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected
{
    public class Zone : MonoBehaviour
    {
        public void OnButtonLevel(string levelName)
        {
            SingleTemp<MenuManager>.instance.LoadScene(levelName);
        }
    }
}
