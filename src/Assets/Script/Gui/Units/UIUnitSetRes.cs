/*
 * Turns horizontal input into single resolution steps on labelResolution, but only while
 * CanChangeResolution has been called and StopChane has not. StIdle waits for a non-zero direction
 * while the label is not showing a press. It passes the direction through the state storage key
 * "input" to StChange. StChange steps once and then waits until the input returns to zero, so
 * holding a direction moves one step, not one per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro;

namespace Calretro.Game.Gui.Units
{
    public class UIUnitSetRes : MonoBehaviour
    {
        public UIUnitLabelRes labelResolution;

        private bool isSelected;

        private PropertyControl jControl;
        private PropertyControl kControl;

        /// <summary>
        /// Adds the joypad x to the first keyboard's x, treating a missing device as 0. For
        /// example, -1 from the keyboard with no joypad gives -1 (left), and opposite inputs of +1
        /// and -1 cancel to 0, which means no move.
        /// </summary>
        private float inputDirection 
        {
            get {
                float dj = this.jControl != null ? this.jControl.HorizontalDirection.x : 0;
                float dk = this.kControl != null ? this.kControl.HorizontalDirection.x : 0;
                return dj + dk;
            }
        }

        private Calretro.Game.State.States state;

        #region Callbacks

        public void Start()
        {
            this.state = new Calretro.Game.State.States(this.StIdle);
        }

        public void Update()
        {
            this.state.Update();
        }

        public void CanChangeResolution()
        {
            this.isSelected = true;
        }

        public void StopChane()
        {
            this.isSelected = false;
        }

        #endregion

        #region States

        private IEnumerator<bool> StIdle()
        {
            InputControl ic = SingleDontDestroy<InputControl>.instance;

            // Device controls are fetched again each time the state is entered. They stay as
            // before if InputControl is missing.
            if (ic != null)
            {
                this.jControl = ic.joypad;
                this.kControl = ic.keyboardFirst;            
            }

            while (true)
            {
                float direction;
                // Because of short-circuiting, direction is read only after the first two checks
                // pass, and a zero direction keeps the state waiting.
                if (this.isSelected && !this.labelResolution.isPress && (direction = this.inputDirection) != 0)
                {
                    this.state.SetStorage("input", direction);
                    this.state.SetState(this.StChange);
                    break;
                }
                yield return true;
            }

            yield break;
        }

        private IEnumerator<bool> StChange()
        {
            // Reads the stored value and clears it, so a later entry into StChange cannot reuse an
            // old direction.
            float direction = (float)this.state.GetStorageAndClean("input");
            if (direction < 0)
            {
                this.labelResolution.ChangeLeft();
            }
            else if (direction > 0)
            {
                this.labelResolution.ChangeRight();
            }

            while (this.inputDirection != 0)
            {
                yield return true;
            }

            this.state.SetState(this.StIdle);

            yield break;
        }

        #endregion
    }
}
