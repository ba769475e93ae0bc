using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected
{
    /// <summary>
    /// Shows one zone at a time as a carousel, with left and right arrows. Each arrow is shown only
    /// when a zone exists in its direction.
    /// </summary>
    public class StateSelected : MonoBehaviour
    {
        public Zone[] zones;
        public Button buttonLeft, buttonRight;

        private int _currentZone;

        private int currentZone
        {
            get { return _currentZone; }
            // Hides the current zone, clamps the new index, and shows that zone. With 3 zones at
            // index 2, pressing right clamps back to 2, so the zone stays and the right arrow is
            // hidden.
            set
            {
                zones[_currentZone].gameObject.SetActive(false);
                _currentZone = Mathf.Clamp(value, 0, zones.Length - 1);
                zones[_currentZone].gameObject.SetActive(true);
                CheckActiveButtons();
            }
        }

        public IEnumerator Start()
        {
            // The first arrow update is delayed by 0.25 s; until then the arrows keep their scene
            // settings.
            yield return new WaitForSeconds(0.25f);
            CheckActiveButtons();
        }

        public void OnButtonBack()
        {
            // Leaving goes back through the MenuManager menu history.
            SingleTemp<MenuManager>.instance.Back();
        }

        public void OnButtonZoneLeft()
        {
            currentZone--;
        }

        public void OnButtonZoneRight()
        {
            currentZone++;
        }

        private void CheckActiveButtons()
        {
            buttonLeft.gameObject.SetActive(currentZone > 0);
            buttonRight.gameObject.SetActive(currentZone < zones.Length - 1);
        }
    }
}
