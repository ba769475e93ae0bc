using UnityEngine;
using UnityEngine.EventSystems;

namespace Calretro.Game.Gui
{
    /// <summary>
    /// One step of the menu history: the menu opened and the button to select when it shows again.
    /// </summary>
    public class BackPoint
    {
        private readonly Menu menu;
        private GameObject selectedButton;

        public BackPoint(Menu menu)
        {
            this.menu = menu;
            Show();
        }

        public void Show()
        {
            menu.IsOpen = true;

            if (selectedButton != null && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(selectedButton, null);
        }

        public void Hide()
        {
            menu.IsOpen = false;
        }

        public void SelectButton(GameObject button)
        {
            selectedButton = button;
            Show();
        }
    }
}
