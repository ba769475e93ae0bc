/*
 * Handles one player slot on the co-op selection screen. A state machine moves from StIdle to
 * StSelected when OnSelected stores a control. The slot then draws a random picture index from the
 * parent CoOpPlayers and shows the matching numbered child image. It becomes ready once the
 * control releases jump. On back it frees its picture and calls the back callback. After
 * OnLevelSelected it stays in StLevelSelected. MoveDatas lets the parent shift a player into an
 * earlier empty slot.
 */
using Calretro.Game.Inputs;
using Calretro.Game.State;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using Calretro.Game.ContainerMulti;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpPlayerSelected : MonoBehaviour
    {


        public MultiPlayerControl control { get; private set; }
        public bool isEmpty { get { return this.control == null; } }
        public Container container { get { return new Container(this.control, this.instanceID, this.playerNumber); } }
        /// <summary>
        /// Returns the index of the first active numbered image, and throws
        /// NotFiniteNumberException when none is active, so it is valid only while a guy is shown.
        /// </summary>
        public int instanceID
        {
            get
            {
                for (int i = 0; i < this.imgs.Count; i++)
                    if (this.imgs[i].activeSelf)
                        return i;
                throw new NotFiniteNumberException(string.Format("{0} - No item is selected", this.GetType().Name));
            }
        }
        public bool isReady { get; private set; }

        public int playerNumber;
        public CoOpPlayerSelected nextSelect;

        private States state;
        private int indexSelected = -1;
        private List<GameObject> imgs;

        private Action playerBackPressed;

        private CoOpPlayers parent;

        public void OnSelected(MultiPlayerControl control, Action playerBackPressed)
        {
            this.state.SetMarkerBool("is selected", true);
            this.state.SetStorage("control", control);
            this.playerBackPressed = playerBackPressed;
        }

        public void OnLevelSelected()
        {
            this.state.SetMarkerBool("level selected", true);
        }

        public void Awake()
        {
            // Children whose names contain a digit are the selectable images, and their list order
            // sets the indices used by indexSelected and instanceID.
            this.imgs = Utils.ToList(this.transform).Where(t => Regex.IsMatch(t.name, @"[0-9]+")).ToList();
            this.state = new States(this.StIdle);
        }

        public void Start()
        {
            this.parent = this.transform.parent.GetComponent<CoOpPlayers>();
            this.isReady = false;
        }

        public void Update()
        {
            if (this.state)
                this.state.Update();
        }

        /// <summary>
        /// The state restarts in StSelected, so MakeReady runs again and isReady is rechecked for
        /// the moved control. copyFrom is then reset to StIdle with no images shown.
        /// </summary>
        public void MoveDatas(CoOpPlayerSelected copyFrom)
        {
            this.playerBackPressed = copyFrom.playerBackPressed;

            this.control = copyFrom.control;
            this.indexSelected = copyFrom.indexSelected;
            this.CopyImg(copyFrom);
            this.state = new States(this.StSelected);

            copyFrom.CleanDatas();
        }

        public void CleanDatas()
        {
            this.state = new States(this.StIdle);
            this.control = null;
            this.playerBackPressed = null;
            this.CleanImg();
        }

        private void CopyImg(CoOpPlayerSelected copyFrom)
        {
            for (int i = 0; i < copyFrom.imgs.Count; i++)
                this.imgs[i].SetActive(copyFrom.imgs[i].activeSelf);
        }

        private void CleanImg()
        {
            foreach (var w in this.imgs)
                w.SetActive(false);
        }

        /// <summary>
        /// Takes a random index, which the parent removes from its pool, and the control stored by
        /// OnSelected, clearing that storage.
        /// </summary>
        private void SelectGuy()
        {
            this.indexSelected = parent.selectRandom;
            this.imgs[this.indexSelected].SetActive(true);
            this.control = (MultiPlayerControl)this.state.GetStorageAndClean("control");
        }

        /// <summary>
        /// Polls every 0.25 s and runs at least once. isReady turns true only after jump is no
        /// longer held, and stays false if the control was cleared in the meantime.
        /// </summary>
        private IEnumerator MakeReady()
        {
            do
            {
                yield return new WaitForSeconds(0.25f);
            } while (this.control != null ? this.control.IsJump : false);
            this.isReady = this.control != null;
        }

        private IEnumerator<bool> StIdle()
        {
            this.isReady = false;

            while (true)
            {
                if (this.state.GetMarkerBoolAndClean("is selected"))
                {
                    this.SelectGuy();
                    this.state.SetState(this.StSelected);
                    break;
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StSelected()
        {
            this.StartCoroutine(MakeReady());

            bool isBackPress = false;

            while (true)
            {
                // Back returns the picture index to the parent's pool and switches to StIdle. The
                // code after the loop then hides the images, drops the control and calls
                // playerBackPressed.
                if (this.control.IsBack)
                {
                    isBackPress = true;
                    this.parent.selectedRelease = this.indexSelected;
                    this.state.SetState(this.StIdle);
                    break;
                }
                if (this.state.GetMarkerBoolAndClean("level selected"))
                {
                    this.state.SetState(this.StLevelSelected);
                    yield return false;
                }
                yield return true;
            }

            this.CleanImg();
            this.control = null;
            if (isBackPress && this.playerBackPressed != null)
                this.playerBackPressed();
        }

        private IEnumerator<bool> StLevelSelected()
        {
            while (true)
            {
                yield return true;
            }
        }
    }
}
