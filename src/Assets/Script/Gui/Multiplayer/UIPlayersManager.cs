/*
 * Runs the multiplayer join screen, in which each input device claims one player slot. Slots are
 * the child objects named P plus one or two digits, sorted by name as strings, so P10 sorts before
 * P2. A coroutine state machine moves through four states: StWait waits for jump to be released,
 * StIdle watches for a pressed control or a back press, StAdd gives a new control a slot, and
 * StWaitForClose waits for the panel to close. Whenever at least two slots are active and every
 * active slot is done, a countdown runs. When it finishes, a ContainerMultiPlayer holding the
 * slots is created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Gui.Multiplayer;
using Calretro;

namespace Calretro.Game.Gui.Multiplayer
{
    public class UIPlayersManager : MonoBehaviour 
    {
        public UnityEngine.Animator panelMenu;

        private MultiPlayerControl currentMultiControl;
        /// <summary>
        /// Slot components in sorted name order. Callbacks, countdown checks and the container all
        /// use this same order.
        /// </summary>
        private LinkedList<UIPlayerChoose> players = new LinkedList<UIPlayerChoose>();
        private State.States states;
        private Countdown countdown;
        private bool _isBackOut;

        /// <summary>
        /// Read-once flag: reading it returns the stored value and clears it, so one back-out is
        /// handled only once by StIdle.
        /// </summary>
        private bool isBackOut 
        {
            get { 
                bool res = this._isBackOut; 
                this._isBackOut = false; return res; 
            }
            set { this._isBackOut = value; }
        }

        #region Callbacks

        /// <summary>
        /// Tells every slot, including the one that chose, that this unit has been taken.
        /// </summary>
        public void OnPlayerSelected (ChoosePlayerUnit unit)
        {
            foreach (UIPlayerChoose up in players)
            {
                up.OnAnotherPlayerChoose (unit);
            }
        }

        /// <summary>
        /// Frees the unit in every slot, then checks the countdown again, because the set of done
        /// slots may have shrunk.
        /// </summary>
        public void OnPlayerUnSelected(ChoosePlayerUnit unit)
        {
            foreach (UIPlayerChoose up in players)
            {
                up.OnPlayerUnChoose(unit);
            }
            this.CheckCountdown();
        }

        public void OnPlayerDeactivate(UIPlayerChoose player)
        {
            this.CheckCountdown(); 
        }

        #endregion 

        #region MonoBehaviour

        public void Start()
        {
            this.states = new State.States(this.StWait);
            // The countdown is looked up by a path under the parent object, not under this one.
            this.countdown = this.transform.parent.FindChild("a2_back_down/counter").GetComponent<Countdown>();
            FindPlayers();        
        }

        public void Update()
        {
            this.states.Update();
        }

        #endregion 

        #region Privates

        private void FindPlayers()
        {
            foreach (GameObject u in Utils.ToList(this.transform).Where(u => Regex.IsMatch(u.name, "^P[0-9]{1,2}$")).OrderBy(u => u.name).ToList())
            {
                players.AddLast(u.GetComponent<UIPlayerChoose>());
            }
        }

        private void Back()
        {
            // Backing out is allowed only when no slot is active. Otherwise a back press does
            // nothing here.
            bool finish = true;
            foreach (UIPlayerChoose p in players)
            {
                if (p.isActive)
                {
                    finish = false;
                    break;
                }
            }

            if (finish)
            {
                isBackOut = true;
                // Gives back control of the back action to MenuManager, which StAdd locked.
                Game.Singleton.SingleTemp<MenuManager>.instance.lockBack = false;
            }
        }

        private void CheckCountdown()
        {
            // Counts the done slots among the active ones, but any active slot that is not done
            // drops the count to 0. For example, with two active slots both done, num is 2 and the
            // countdown starts; with three active slots where one is not done, num is 0 and the
            // countdown stops.
            int num = 0;
            foreach (UIPlayerChoose p in players)
            {
                if (p.isActive)
                {
                    if (p.isDone)
                        num += 1;
                    else
                    {
                        num = 0;
                        break;
                    }
                }
            }

            if (num > 1)
            {
                if (!this.countdown.isActive)
                    this.countdown.StartCountdown (MakeMultiContainer);
                        
            }
            else 
            {
                if (this.countdown.isActive)
                    this.countdown.StopCountdown ();
            }
        }

        private void MakeMultiContainer ()
        {
            GameObject go = new GameObject ("container");
            // Hands the whole slot list to a new object named "container", inactive slots
            // included.
            go.AddComponent<ContainerMultiPlayer>().Add (players);
        }

        #endregion

        #region States

        private IEnumerator<bool> StWait()
        {
            PropertyControl joy = SingleDontDestroy<InputControl>.instance.joypad;
            List<PropertyControl> keys = SingleDontDestroy<InputControl>.instance.keyboardAll;
            // Yields one frame before each check, and leaves only when jump is up on the joypad
            // (if there is one) and on every keyboard control. A held jump therefore keeps this
            // state waiting.
            while (true)
            {
                yield return true;
                if( joy == null || !joy.IsJump) {
                    if( !InputControl.IsKeyJump(keys)) {
                        break;
                    }
                }
            }

            this.states.SetState (this.StIdle);

            yield break;
        }

        private IEnumerator<bool> StIdle()
        {
            this.currentMultiControl = null;
            while (true)
            {
                this.currentMultiControl = SingleDontDestroy<InputControl>.instance.actionPressed;
                if (this.currentMultiControl != null)
                {
                    this.states.SetState(StAdd);
                    break;
                }
                else if (isBackOut)
                {
                    this.states.SetState(this.StWaitForClose);
                    break;
                }
                else if (Input.GetButtonUp("B") || Input.GetKeyUp(KeyCode.Escape))
                {
                    this.Back();
                }

                yield return true;
            }

            yield break;
        }

        private IEnumerator<bool> StAdd()
        {
            // Locks the menu's back action as soon as any control presses, even if no slot ends up
            // being assigned.
            Game.Singleton.SingleTemp<MenuManager>.instance.lockBack = true;
            if (this.currentMultiControl != null)
            {
                UIPlayerChoose pChoose = null;
                foreach (UIPlayerChoose pc in players)
                {
                    // If a slot already holds this control, the search is dropped so that no
                    // second slot is taken. Otherwise the first inactive slot in order is kept.
                    if (MultiPlayerControl.Compare(pc.multiControl, this.currentMultiControl))
                    {
                        pChoose = null;
                        break;
                    }
                    else
                    {
                        if (pChoose == null && !pc.isActive)
                        {
                            pChoose = pc;                          
                        }

                    }
                }

                if (pChoose != null)
                {
                    pChoose.SetActive(this.currentMultiControl);
                }
            }
            // A newly activated slot is not yet done, so this check stops a countdown that is
            // already running.
            this.CheckCountdown();
            yield return true;
            this.states.SetState(StIdle);

            yield break;
        }

        private IEnumerator<bool> StWaitForClose ()
        {
            PropertyControl joy = SingleDontDestroy<InputControl>.instance.joypad;
            List<PropertyControl> keys = SingleDontDestroy<InputControl>.instance.keyboardAll;
            while (!this.panelMenu.GetCurrentAnimatorStateInfo(0).IsName("Closed")) 
            {
                // Because && binds tighter than ||, this reads as (joypad present and jumping) or
                // any keyboard jump. Such a press cancels the close and returns to StIdle.
                if (joy != null && joy.IsJump || InputControl.IsKeyJump(keys)) {
                    this.states.SetState (this.StIdle);
                    yield break;
                }
                yield return true;
            }
            // Once animator layer 0 reaches "Closed", the machine returns to StWait, ready for the
            // next time the panel opens.
            this.states.SetState (this.StWait);
        }
   
        #endregion
    }
}
