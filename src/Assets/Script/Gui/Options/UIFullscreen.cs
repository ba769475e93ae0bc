/*
 * Switches between fullscreen and windowed mode and labels the button ON or OFF. The label is read
 * from Screen.fullScreen one second after Start or after each toggle, and is written to the Text
 * on the button's first child.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Calretro;

namespace Calretro.Game.Gui.Options
{
    public class UIFullscreen : MonoBehaviour
    {
        private Button buttonFullScreen;

        public void Start()
        {
            this.buttonFullScreen = this.GetComponent<Button>();
            this.StartCoroutine(this.ChangeButtonTxt());
        }

        public void ChangeFullScreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
            this.StartCoroutine(this.ChangeButtonTxt());
        }

        private IEnumerator ChangeButtonTxt()
        {
            // The label is refreshed only after this one-second delay, both at start-up and after
            // each toggle.
            yield return new WaitForSeconds(1);
            if (this.buttonFullScreen != null)
            {
                this.buttonFullScreen.transform.GetChild(0).GetComponent<Text>().text = Screen.fullScreen ? "ON" : "OFF";
            
            }
        }
    }
}
