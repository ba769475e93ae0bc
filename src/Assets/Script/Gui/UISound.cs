/*
 * Keeps a slider and the stored effects volume in step: Start loads volumeFX from the shared
 * Preferency instance into the slider, and OnChangeVolume stores the slider's value back.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;
using Calretro;

namespace Calretro.Game.Gui
{
    public class UISound : MonoBehaviour 
    {
        private Slider slider;

        #region callback

        public void OnChangeVolume()
        {
            SingleDontDestroy<Preferency>.instance.volumeFX = this.slider.value;
        }

        #endregion

        #region MonoBehaviour

        public void Start ()
        {
            this.slider = GetComponent<Slider>();
            this.slider.value = SingleDontDestroy<Preferency>.instance.volumeFX;

        }

        #endregion
    }
}
