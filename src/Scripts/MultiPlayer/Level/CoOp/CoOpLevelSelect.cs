using UnityEngine;

namespace Calretro.Game.Gui.CoOp
{
    /// <summary>
    /// One level of the co-op level list. While it is the chosen one its "selected" view shows; the ready players'
    /// up and down pass the choice to the entry above or below, their jump starts its level.
    /// </summary>
    public class CoOpLevelSelect : MonoBehaviour
    {
        public string levelName;
        public CoOpLevelSelect upSelect;
        public CoOpLevelSelect downSelect;

        public bool isSelected
        {
            set
            {
                this._isSelected = value;
                this.wasPressed = true;
                if (this.view != null)
                    this.view.SetActive(value);
            }
        }

        private bool _isSelected;
        private bool wasPressed;
        private GameObject view;
        private CoOpLevels levels;

        public void Awake()
        {
            Transform selected = this.transform.FindChild("selected");
            if (selected != null)
                this.view = selected.gameObject;
            this.levels = this.GetComponentInParent<CoOpLevels>();
        }

        public void Update()
        {
            if (!this._isSelected)
                return;

            bool up = this.levels.isPressUp, down = this.levels.isPressDown, jump = this.levels.isPressJump;
            if (!this.wasPressed)
            {
                if (up && this.upSelect != null)
                    this.MoveTo(this.upSelect);
                else if (down && this.downSelect != null)
                    this.MoveTo(this.downSelect);
                else if (jump)
                    this.levels.OnLevelSelected(this.levelName);
            }
            this.wasPressed = up || down || jump;
        }

        private void MoveTo(CoOpLevelSelect other)
        {
            this.isSelected = false;
            other.isSelected = true;
        }
    }
}
