/*
 * Binds a canvas's seven named input widgets to a PropertyControl so control bindings can be shown
 * and edited. The constructor finds the widgets by child name and gives each one this canvas as a
 * back-reference. Read fills the widgets from a PropertyControl and keeps it, and RewriteValues
 * copies the widget text back into that same object. SaveToProperty rewrites and then saves
 * through the InputControl singleton. Read must first run with a non-null control, since the other
 * two return at once until the field is set.
 */
using Calretro.Game.Inputs;
using UnityEngine;

namespace Calretro.Game.Gui
{
    public class InputCanvas
    {
        public GameObject canvas;
        public UIInputBase up, down, left, right;
        public UIInputBase shoot, jump, throwGun;

        /// <summary>
        /// Control kept by the last successful Read; while it is null, RewriteValues and
        /// SaveToProperty do nothing.
        /// </summary>
        public PropertyControl pControl;

        private static readonly string INPUT_UP = "Input_UP";
        private static readonly string INPUT_DOWN = "Input_DOWN";
        private static readonly string INPUT_LEFT = "Input_LEFT";
        private static readonly string INPUT_RIGHT = "Input_RIGHT";
        private static readonly string INPUT_SHOOT = "Input_SHOOT";
        private static readonly string INPUT_JUMP = "Input_JUMP";
        private static readonly string INPUT_THROW = "Input_THROW";

        public InputCanvas(Transform c)
        {
            canvas = c.gameObject;

            // A missing direction child makes FindChild return null and GetComponent throw, so the
            // exception is caught and that direction stays null; a canvas may leave out any of the
            // four direction widgets.
            try
            {
                up = c.FindChild(INPUT_UP).GetComponent<UIInputBase>();
            }
            catch (System.NullReferenceException)
            {
                up = null;
            }

            try
            {
                down = c.FindChild(INPUT_DOWN).GetComponent<UIInputBase>();
            }
            catch (System.NullReferenceException)
            {
                down = null;
            }

            try
            {
                left = c.FindChild(INPUT_LEFT).GetComponent<UIInputBase>();
            }
            catch (System.NullReferenceException)
            {
                left = null;
            }

            try
            {
                right = c.FindChild(INPUT_RIGHT).GetComponent<UIInputBase>();
            }
            catch (System.NullReferenceException)
            {
                right = null;
            }

            // The three action widgets are not wrapped like the directions, so a canvas lacking
            // any of them makes the constructor throw.
            shoot = c.FindChild(INPUT_SHOOT).GetComponent<UIInputBase>();
            jump = c.FindChild(INPUT_JUMP).GetComponent<UIInputBase>();
            throwGun = c.FindChild(INPUT_THROW).GetComponent<UIInputBase>();
            
            if (up != null) up.Canvas = this;
            if (down != null) down.Canvas = this;
            if (left != null) left.Canvas = this;
            if (right != null) right.Canvas = this;

            if (shoot != null) shoot.Canvas = this;
            if (jump != null) jump.Canvas = this;
            if (throwGun != null) throwGun.Canvas = this;
        }

        public void Read(PropertyControl pControl)
        {
            if (pControl == null) return;

            // Joypad mode shows only the three action bindings, through StringTxt, and leaves the
            // direction widgets as they were; keyboard mode writes all seven through Txt.
            if (pControl.Type == PropertyControl.ControlType.joy)
            {
                shoot.StringTxt = pControl.JoyFire;
                jump.StringTxt = pControl.JoyJump;
                throwGun.StringTxt = pControl.JoyThrow;
            }
            else
            {
                up.Txt = pControl.KeyUp;
                down.Txt = pControl.KeyDown;
                left.Txt = pControl.KeyLeft;
                right.Txt = pControl.KeyRight;
                
                shoot.Txt = pControl.KeyFire;
                jump.Txt = pControl.KeyJump;
                throwGun.Txt = pControl.KeyThrow;
            }

            // Stored only after the widgets are filled, so a Read that throws part way keeps the
            // previous control.
            this.pControl = pControl;
        }

        public void RewriteValues()
        {
            if (pControl == null) return;

            if (pControl.Type == PropertyControl.ControlType.joy)
            {
                pControl.JoyFire = shoot.StringTxt;
                pControl.JoyJump = jump.StringTxt;
                pControl.JoyThrow = throwGun.StringTxt;

                // After the string fields are updated, each value is also passed to SetKeyJoy
                // under its key type, so both the fields and the per-key setting get the edited
                // value.
                pControl.SetKeyJoy(PropertyKey.KeyType.fire, pControl.JoyFire);
                pControl.SetKeyJoy(PropertyKey.KeyType.jump, pControl.JoyJump);
                pControl.SetKeyJoy(PropertyKey.KeyType.gunThrow, pControl.JoyThrow);
            }
            else
            {
                pControl.KeyUp = up.Txt;
                pControl.KeyDown = down.Txt;
                pControl.KeyLeft = left.Txt;
                pControl.KeyRight = right.Txt;

                pControl.KeyFire =  shoot.Txt;
                pControl.KeyJump = jump.Txt;
                pControl.KeyThrow = throwGun.Txt;

                // Same two-step update as the joypad branch, covering all seven keyboard bindings
                // including the four directions.
                pControl.SetKeyKeyboard(PropertyKey.KeyType.up, pControl.KeyUp);
                pControl.SetKeyKeyboard(PropertyKey.KeyType.down, pControl.KeyDown);
                pControl.SetKeyKeyboard(PropertyKey.KeyType.left, pControl.KeyLeft);
                pControl.SetKeyKeyboard(PropertyKey.KeyType.right, pControl.KeyRight);

                pControl.SetKeyKeyboard(PropertyKey.KeyType.fire, pControl.KeyFire);
                pControl.SetKeyKeyboard(PropertyKey.KeyType.jump, pControl.KeyJump);
                pControl.SetKeyKeyboard(PropertyKey.KeyType.gunThrow, pControl.KeyThrow);
            }
        }

        public void SaveToProperty()
        {
            if (pControl == null) return;

            // Widget values are copied into the control before saving, so the save includes edits
            // made on the canvas.
            RewriteValues();

            Calretro.Game.Singleton.SingleDontDestroy<InputControl>.instance.SaveProperty();
        }
    }
}
