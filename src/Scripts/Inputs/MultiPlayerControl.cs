/*
 * Wraps one player's copy of a PropertyControl so that every input query can be switched off at
 * once. The constructor stores the player index, clears the shared lock and copies the bindings.
 * It adds the one-based index to each joystick axis and button name, so several pads read separate
 * inputs. Each overridden input property returns zero or false while the static isLock is set, and
 * otherwise defers to PropertyControl. Compare tells two controls apart by index and Type only.
 */
using System;
using UnityEngine;

namespace Calretro.Game.Inputs
{
    /// <summary>
    /// multi player control class, wrap extend any controls, to disable all inputs
    /// </summary>
    public class MultiPlayerControl : PropertyControl
    {
        /// <summary>
        /// isLock
        /// </summary>
        public static bool isLock
        {
            // This is static, so one value locks or unlocks every MultiPlayerControl together.
            get;
            set;
        }

        /// <summary>
        /// The index of this control
        /// </summary>
        public int controlIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Control constructor
        /// </summary>
        /// <param name="pc">ProperyControl who giving the keys and joy buttons</param>
        /// <param name="index">Index of this control</param>
        public MultiPlayerControl(PropertyControl pc, int index)
        {
            // This must be set before Copy, which reads controlIndex to build the joystick
            // suffixes.
            this.controlIndex = index;
            // Constructing any control also releases the lock for all existing ones.
            isLock = false;

            Copy(pc);
        }



        /// <summary>
        /// Copy the control
        /// </summary>
        /// <param name="pc">Control to copy</param>
        private void Copy(PropertyControl pc)
        {
            // Keyboard bindings are copied unchanged; only the joystick names get a player suffix.
            this.keys = pc.keys;
            this.KeyLeft = pc.KeyLeft;
            this.KeyRight = pc.KeyRight;
            this.KeyUp = pc.KeyUp;
            this.KeyDown = pc.KeyDown;
            this.KeyFire = pc.KeyFire;
            this.KeyJump = pc.KeyJump;
            this.KeyThrow = pc.KeyThrow;
            // With controlIndex 0, a JoyFire of "Fire" becomes "Fire_1"; with index 1 it becomes
            // "Fire_2".
            this.JoyFire = pc.JoyFire + "_" + (controlIndex + 1).ToString();
            this.JoyJump = pc.JoyJump + "_" + (controlIndex + 1).ToString();
            this.JoyThrow = pc.JoyThrow + "_" + (controlIndex + 1).ToString();
            this.JoyHorizontal = pc.JoyHorizontal + "_" + (controlIndex + 1).ToString();
            this.JoyVertical = pc.JoyVertical + "_" + (controlIndex + 1).ToString();
            this.JoyBack = pc.JoyBack + "_" + (controlIndex + 1).ToString();
            this.Type = pc.Type;
        }

        /// <summary>
        /// Compare control
        /// </summary>
        /// <param name="a">First multi control</param>
        /// <param name="b">Second multi control</param>
        /// <returns>bool</returns>
        public static bool Compare(MultiPlayerControl a, MultiPlayerControl b)
        {
            // A null on either side counts as different, even when both are null.
            if (a == null || b == null)
                return false;

            // Key bindings and joystick names are not compared, so two controls with the same
            // index and Type compare equal even if they were built from different
            // PropertyControls.
            return a.controlIndex == b.controlIndex && a.Type == b.Type;
        }



        #region Overrides PropertyControl (add isLock)

        /// <summary>
        /// While locked, the direction is Vector3.zero; the bool overrides below return false in
        /// the same way.
        /// </summary>
        public override UnityEngine.Vector3 HorizontalDirection
        {
            get
            {
                if (isLock)
                    return Vector3.zero;

                return base.HorizontalDirection;
            }
        }

        public override bool IsMove
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsMove;
            }
        }

        public override bool IsDown
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsDown;
            }
        }

        public override bool IsUp
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsUp;
            }
        }

        public override bool IsJump
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsJump;
            }
        }

        public override bool IsThrow
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsThrow;
            }
        }

        public override bool IsShoot
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsShoot;
            }
        }

        public override bool IsBack
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsBack;
            }
        }


        /// <summary>
        /// Press-down queries follow the same lock, so no single-frame press gets through while
        /// isLock is set.
        /// </summary>
        public override bool IsJumpPressDown
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsJumpPressDown;
            }
        }

        public override bool IsThrowPressDown
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsThrowPressDown;
            }
        }

        public override bool IsShootPressDown
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsShootPressDown;
            }
        }

        public override bool IsBackPressDown
        {
            get
            {
                if (isLock)
                    return false;

                return base.IsBackPressDown;
            }
        }

        #endregion
    }
}
