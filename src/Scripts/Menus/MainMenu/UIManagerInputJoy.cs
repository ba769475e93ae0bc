/*
 * Rebinds one gamepad action in the options menu through a two-state machine. StIdle waits until
 * the base class marks this entry active. StWaitForKey then waits for every button to be released
 * and takes the next A, B, X or Y press, or cancels on Escape or Back. Check writes the chosen
 * button into StringTxt, swapping with the jump, throwGun or shoot binding that already uses it.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.State;
using UnityEngine;

namespace Calretro.Game.Gui
{
    public class UIManagerInputJoy : UIInputBase
    {
        private States states;

        public void Start()
        {
            this.states = new States(this.StIdle);
        }

        public void Update()
        {
            this.states.Update();
        }

        /// <summary>
        /// SwapJoy is tried on jump, throwGun and shoot in that order, and the first non-null
        /// result becomes this entry's text. With no match, the new button is stored as is.
        /// </summary>
        private void Check(string newButton)
        {
            string swapped = this.Canvas.jump.SwapJoy(newButton, this.StringTxt);
            if (swapped != null)
            {
                this.StringTxt = swapped;
                return;
            }
            swapped = this.Canvas.throwGun.SwapJoy(newButton, this.StringTxt);
            if (swapped != null)
            {
                this.StringTxt = swapped;
                return;
            }
            swapped = this.Canvas.shoot.SwapJoy(newButton, this.StringTxt);
            if (swapped != null)
            {
                this.StringTxt = swapped;
                return;
            }
            this.StringTxt = newButton;
        }

        private IEnumerator<bool> StIdle()
        {

            while (true)
            {
                if (this.isKeyActive)
                {
                    this.states.SetState(this.StWaitForKey);
                    break;
                }
                yield return true;
            }
        }

        /// <summary>
        /// Waiting for held buttons to be released first keeps the press that opened this entry
        /// from being taken as the new binding. Buttons are tested in the order A, B, X, Y, so the
        /// first held one in that order wins.
        /// </summary>
        private IEnumerator<bool> StWaitForKey()
        {
            while (this.IsSomeButtonPressed) yield return true;

            while (true)
            {
                if (Input.GetButton("A"))
                {
                    this.Check("A");
                    this.UnCheck();
                    break;
                }
                else
                if (Input.GetButton("B"))
                {
                    this.Check("B");
                    this.UnCheck();
                    break;
                }
                else
                if (Input.GetButton("X"))
                {
                    this.Check("X");
                    this.UnCheck();
                    break;
                }
                else
                if (Input.GetButton("Y"))
                {
                    this.Check("Y");
                    this.UnCheck();
                    break;
                }
                else
                if (Input.GetKey(KeyCode.Escape) || Input.GetButton("Back"))
                {
                    this.OnlyUnCheck();
                    break;
                }
                yield return true;
            }
            this.states.SetState(this.StIdle);
        }
    }
}
