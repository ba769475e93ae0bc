/*
 * Keeps a slider and the stored music volume in step: Start copies the saved preference into the
 * slider, and OnChangeVolume writes the slider's value back to the shared Preferency instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Gui
{
    public class UIMusic : MonoBehaviour 
    {
        private Slider slider;

        #region Callbacks

        public void OnChangeVolume()
        {
            SingleDontDestroy<Preferency>.instance.volumeMusic = this.slider.value;
        }

        #endregion

        #region MonoBehaviour

        public void Start ()
        {
            this.slider = GetComponent<Slider>();
            this.slider.value = SingleDontDestroy<Preferency>.instance.volumeMusic;
        }

        #endregion
    }
}
