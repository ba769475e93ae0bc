/*
 * Runs one player's slot on the multiplayer character-select screen as a frame-by-frame state
 * machine driven by that player's MultiPlayerControl. A slot starts without control, and SetActive
 * gives it one; from then on, horizontal input steps the character list and jump (or OnDone)
 * confirms the choice. Back on a joystick, or shoot on a keyboard, either unconfirms the choice
 * or, if nothing is confirmed, releases the control. Each confirm, unconfirm and release is
 * reported to the UIPlayersManager on the parent transform. Other slots' choices reach this one
 * through the callbacks, which forward them to the ChoosePlayersList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using Calretro.Game.ContainerMulti;
using Calretro;

namespace Calretro.Game.Gui.Multiplayer
{
    public class UIPlayerChoose : MonoBehaviour
    {
        private static readonly string CHILD_CHOOSE = "choose";
        private static readonly string CHILD_ARROW_R = "arrowR";
        private static readonly string CHILD_ARROW_L = "arrowL";
        private static readonly string CHILD_SELECTED = "selected";

        public int playerIndex;
        public AudioSource audioSource;
        public float selectedSize = 1.2f;
        public Color selectedColor = Color.red;
        public float selectedTime = 0.15f;

        private GameObject arrowLeft;
        private GameObject arrowRight;
        private UnityEngine.UI.Image arrowLeftColor;
        private UnityEngine.UI.Image arrowRightColor;
        private GameObject selected;
        private ChoosePlayersList chooseList;
        private State.States states;
        private bool makeDone;
        private bool isStillSelected;

        public bool isActive
        {
            get { return chooseList.active && this.multiControl != null; }
        }

        public bool isDone
        {
            // Compares the state machine against a delegate to StDone, so this reads true while
            // the slot sits in its confirmed state.
            get { return this.states == new State.States.StateMethod(this.StDone); }
        }

        public MultiPlayerControl multiControl
        {
            get;
            private set;
        }

        public Container container
        {
            // Packs the control, the id of the highlighted unit and this slot's playerIndex into a
            // Container.
            get { return new Container(this.multiControl, this.chooseList.selected.id, this.playerIndex); }
        }

        #region Callbacks

        public void OnAnotherPlayerChoose(ChoosePlayerUnit unit)
        {
            this.chooseList.OnChoose(unit);
        }

        public void OnPlayerUnChoose(ChoosePlayerUnit unit)
        {
            this.chooseList.OnUnChoose(unit);
        }

        public void OnDone()
        {
            // Only raises a flag; StIdle checks it on its next step and moves to StDone, which
            // clears it again.
            this.makeDone = true;
        }

        #endregion

        #region MonoBehaviour

        public void Awake() 
        {
            this.selected = this.transform.FindChild(CHILD_SELECTED).gameObject;
            this.arrowLeft = this.transform.FindChild(CHILD_ARROW_L).gameObject;
            this.arrowRight = this.transform.FindChild(CHILD_ARROW_R).gameObject;
            this.arrowLeftColor = arrowLeft.GetComponent<UnityEngine.UI.Image>();
            this.arrowRightColor = arrowRight.GetComponent<UnityEngine.UI.Image>();
            this.chooseList = new ChoosePlayersList(this.transform.FindChild(CHILD_CHOOSE));
            this.multiControl = null;
            // Starting in StIdle with no control sends the machine straight to StNoControl, which
            // hides the arrows and the selection panel.
            this.states = new State.States(this.StIdle);
        }

        public void Update() 
        {
            if (this.states)
            {
                this.states.Update();
            }            
        }

        #endregion

        #region Public

        /// <summary>
        /// Hands the slot a control and shows both arrows; StNoControl notices the non-null control
        /// on its next step and moves to StIdle.
        /// </summary>
        public void SetActive(MultiPlayerControl mpc)
        {
            this.multiControl = mpc;
            this.chooseList.active = true;
            this.arrowLeft.SetActive(true);
            this.arrowRight.SetActive(true);
        }

        #endregion 

        #region Privates

        private void ShowChoose()
        {
            this.arrowLeft.SetActive(false);
            this.arrowRight.SetActive(false);
            this.selected.SetActive(true);
            // The selection panel holds one child per character, named by the id's string, and
            // only the chosen one is switched on.
            this.selected.transform.FindChild(this.chooseList.selected.id.ToString()).gameObject.SetActive(true);
        }

        private void HideChoose()
        {
            // Runs before chooseList changes its selection, so it turns off the same child that
            // ShowChoose turned on.
            this.selected.transform.FindChild(this.chooseList.selected.id.ToString()).gameObject.SetActive(false);
            this.selected.SetActive(false);
            this.arrowLeft.SetActive(true);
            this.arrowRight.SetActive(true);
        }

        #endregion

        #region Iterators

        /// <summary>
        /// Flashes one arrow as feedback for a list step, playing the sound if an AudioSource is
        /// set. With the defaults, the arrow is scaled to 1.2 and tinted red for 0.15 s, then put
        /// back to scale 1 and its saved color. isStillSelected stays true for that span.
        /// </summary>
        private IEnumerator ShowGoAnother(Transform directionGo, UnityEngine.UI.Image colorDirection)
        {
            isStillSelected = true;
            if (this.audioSource != null)
            {
                this.audioSource.Play();            
            }

            Color backupColor = colorDirection.color;
            colorDirection.color = this.selectedColor;
            directionGo.localScale = Vector3.one * this.selectedSize;

            yield return new WaitForSeconds(this.selectedTime);

            directionGo.localScale = Vector3.one;
            colorDirection.color = backupColor;
            isStillSelected = false;
        }

        #endregion

        #region States

        private IEnumerator<bool> StNoControl()
        {
            this.selected.SetActive(false);
            this.arrowLeft.SetActive(false);
            this.arrowRight.SetActive(false);

            while (true)
            {
                if (this.multiControl != null)
                {
                    this.states.SetState(this.StIdle);
                    break;
                }

                // Leaves the state only when a control is assigned, either by SetActive or after
                // StDeactivate cleared it.
                yield return true;
            }

            // Pas que le joueur n'ai jamais appuyer sur jump.
            // Avec le putain de joystick !!!
            do
            {
                // The trailing loop yields for as long as jump is still held on the control.
                yield return true;
            }
            while (this.multiControl.IsJump);

        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (this.multiControl == null)
                {
                    this.states.SetState(this.StNoControl);
                    break;
                }

                // Checks direction first, then confirm, then release, so a push on the stick wins
                // over jump pressed in the same frame.
                Vector3 dir = this.multiControl.HorizontalDirection;
                if (dir.x < 0)
                {
                    this.states.SetState(this.StChooseLeft);
                    break;
                }
                else if (dir.x > 0)
                {
                    this.states.SetState(this.StChooseRight);
                    break;
                }
                else if (this.multiControl.IsJump || makeDone)
                {
                    // makeDone lets outside code confirm the choice without any input from the
                    // player.
                    this.states.SetState(this.StDone);
                    break;
                }
                else if ((this.multiControl.Type == PropertyControl.ControlType.joy && this.multiControl.IsBack) || 
                        (this.multiControl.Type == PropertyControl.ControlType.key && this.multiControl.IsShoot))
                {
                    // Releasing from idle needs back on a joystick but shoot on a keyboard, the
                    // same keys StDone uses to unconfirm.
                    this.states.SetState(this.StDeactivate);
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StChooseLeft()
        {
            StartCoroutine(this.ShowGoAnother(this.arrowLeft.transform, this.arrowLeftColor));
            // Moves the list exactly once on entry; the loop below then blocks until the stick is
            // centred and the flash has ended, so holding a direction gives one step, not one per
            // frame.
            this.chooseList.OnListMoveLeft();

            while (true)
            {
                Vector3 dir = this.multiControl.HorizontalDirection;
                if (dir.x == 0 && !isStillSelected)
                {
                    break;
                }

                yield return true;
            }

            // Dirty pour ne pas reforme direct un choose. 
            yield return true;
            this.states.SetState(this.StIdle);
        }

        private IEnumerator<bool> StChooseRight()
        {
            StartCoroutine(this.ShowGoAnother(this.arrowRight.transform, this.arrowRightColor));
            // Mirrors StChooseLeft: one step right per push, and the stick must return to centre
            // and the flash must end before the next step.
            this.chooseList.OnListMoveRight();

            while (true)
            {
                Vector3 dir = this.multiControl.HorizontalDirection;
                if (dir.x == 0 && !isStillSelected)
                {
                    break;
                }

                yield return true;
            }

            // Dirty pour ne pas reforme direct un choose. 
            yield return true;
            this.states.SetState(this.StIdle);
        }

        private IEnumerator<bool> StBack()
        {
            while (true)
            {
                // Yields before checking, then waits until the back/shoot key is released;
                // otherwise StIdle would see it still held and release the control as well.
                yield return true;
                if (this.multiControl.Type == PropertyControl.ControlType.joy && this.multiControl.IsBack)
                {
                    continue;
                }
                else if (this.multiControl.Type == PropertyControl.ControlType.key && this.multiControl.IsShoot)
                {
                    continue;
                }
                break;
            }

            transform.parent.GetComponent<UIPlayersManager>().OnPlayerUnSelected(this.chooseList.selected);
            // -1 marks the unit as no longer taken by any player, undoing the playerIndex set in
            // StDone.
            chooseList.selected.playerIndexData = -1;

            this.HideChoose();
            this.states.SetState(this.StIdle);
        }

        private IEnumerator<bool> StDone()
        {
            makeDone = false;
            // Shows the confirmed character, tags the unit with this slot's playerIndex, then
            // tells the manager so the other slots can be told of the choice.
            this.ShowChoose();
            chooseList.selected.playerIndexData = this.playerIndex;
            transform.parent.GetComponent<UIPlayersManager>().OnPlayerSelected(this.chooseList.selected);
            while (true)
            {
                if ((this.multiControl.Type == PropertyControl.ControlType.joy && this.multiControl.IsBack) || 
                         (this.multiControl.Type == PropertyControl.ControlType.key && this.multiControl.IsShoot))
                {
                    this.states.SetState(this.StBack);
                    break;
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StDeactivate()
        {
            // Clears the control before returning to StIdle, which then moves on to StNoControl
            // and hides this slot until SetActive is called again.
            this.multiControl = null;
            this.chooseList.active = false;
            transform.parent.GetComponent<UIPlayersManager>().OnPlayerDeactivate(this);
            yield return true;
            this.states.SetState(this.StIdle);
        }

        #endregion
    }
}
