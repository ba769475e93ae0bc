/*
 * Runs the co-op player selection screen. A state machine sleeps until the menu opens. In StIdle
 * it assigns each new control that presses the action button to the current empty slot, following
 * the slots' nextSelect chain, and waits for jump release before accepting another. Slots draw
 * picture indices from a shared pool of 0..3 and return them on back. When a player backs out, the
 * remaining players shift toward the first slot. On level choice, every slot is told and a
 * ContainerMultiPlayer is built.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Inputs;
using UnityEngine;
using Calretro.Game.State;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpPlayers : MonoBehaviour
    {
        public List<CoOpPlayerSelected> players { get; private set; }
        /// <summary>
        /// Each read takes a random entry from the pool and removes it, so no two slots hold the
        /// same picture until selectedRelease adds the index back.
        /// </summary>
        public int selectRandom
        {
            get
            {
                int i = Utils.RandomRange(0, this._selectRandom.Count - 1);
                int val = this._selectRandom[i];
                this._selectRandom.RemoveAt(i);
                return val;
            }
        }
        public int selectedRelease
        {
            set { this._selectRandom.Add(value); }
        }

        /// <summary>
        /// True when at least one slot has reached isReady, not merely when a slot holds a control.
        /// </summary>
        public bool isSomeoneSelected
        {
            get
            {
                bool isSomeone = false;

                foreach (var p in this.players)
                    if (p.isReady)
                    {
                        isSomeone = true;
                        break;
                    }

                return isSomeone;
            }
        }

        private Menu menu;
        private States state;
        private CoOpPlayerSelected current;
        private MultiPlayerControl currentControl;
        private List<int> _selectRandom = new List<int>() { 0, 1, 2, 3 };

        public void OnLevelSelected(string levelName)
        {
            this.state.SetMarkerBool("level selected", true);
            this.state.SetStorage("level name", levelName);
        }

        public void Awake()
        {
            // Slots are sorted by object name, and players[0] is where StSleep and
            // PlayerBackPressed start the nextSelect chain.
            this.players = Utils.ToList<CoOpPlayerSelected>(this.transform).OrderBy(u => u.name).ToList();
            this.menu = this.transform.parent.parent.GetComponent<Menu>();
            this.state = new States(this.StSleep);
        }

        public void Update()
        {
            if (this.state)
                this.state.Update();
        }

        private void MakeMultiContainer()
        {
            GameObject container = new GameObject("container");
            string levelName = (string)this.state.GetStorageAndClean("level name");
            var cmp = container.AddComponent<ContainerMultiPlayer>();
            cmp.Add(this.players, levelName);
            cmp.SetMultiLevel(levelName);
        }

        /// <summary>
        /// Compacts along nextSelect, with each empty slot taking the first later filled slot. For
        /// slots A-D as empty, filled, empty, filled: B moves into A, then D moves into B, leaving
        /// C and D empty. current becomes the first empty slot in list order. If players[0] is
        /// still empty, nobody is left, so every slot resets, back is unlocked and the menu goes
        /// back.
        /// </summary>
        private void PlayerBackPressed()
        {
            CoOpPlayerSelected find = this.players[0];
            CoOpPlayerSelected other = null;
            do
            {
                if (find.isEmpty)
                {
                    other = find.nextSelect;
                    do
                    {
                        if (other != null)
                        {
                            if (!other.isEmpty)
                            {
                                find.MoveDatas(other);
                                break;
                            }
                            else
                                other = other.nextSelect;
                        }
                    } while (other != null);
                }
                find = find.nextSelect;
            } while (find != null);

            foreach (var pl in this.players)
                if (pl.isEmpty)
                {
                    this.current = pl;
                    break;
                }

            if (this.players[0].isEmpty)
            {
                this.state = new States(this.StSleep);
                
                foreach (var pl in this.players)
                    pl.CleanDatas();
                SingleTemp<MenuManager>.instance.lockBack = false;
                SingleTemp<MenuManager>.instance.Back();
            }
        }

        private IEnumerator<bool> StSleep()
        {
            this.current = this.players[0];

            do
            {
                yield return true;
            } while (!this.menu.IsOpen);

            this.state.SetState(this.StWaitForControls);
        }

        private IEnumerator<bool> StIdle()
        {
            SingleTemp<MenuManager>.instance.lockBack = true;
            this.currentControl = null;

            while (true)
            {
                if (!this.menu.IsOpen)
                {
                    this.state.SetState(this.StSleep);
                    break;
                }
                if (this.state.GetMarkerBoolAndClean("level selected"))
                {
                    this.state.SetState(StLevelSelected);
                    break;
                }
                // current is null once the chain is full. A control already held by a slot, as
                // judged by MultiPlayerControl.Compare, is ignored, so one pad cannot join twice.
                if (this.current != null)
                    if ((this.currentControl = SingleDontDestroy<Calretro.Game.Inputs.InputControl>.instance.actionPressed) != null)
                        if (!this.players.Exists(p => MultiPlayerControl.Compare(p.control, this.currentControl)))
                        {
                            this.current.OnSelected(this.currentControl, this.PlayerBackPressed);
                            this.current = this.current.nextSelect;
                            this.state.SetState(this.StWaitForControls);
                            break;
                        }
                yield return true;
            }
        }

        /// <summary>
        /// Runs at least one frame and keeps waiting while the control that just joined holds jump.
        /// If the menu closes meanwhile, the state switches to StSleep.
        /// </summary>
        private IEnumerator<bool> StWaitForControls()
        {
            do
            {
                if (!this.menu.IsOpen)
                {
                    this.state.SetState(this.StSleep);
                    yield return false;
                }
                yield return true;
            } while (this.currentControl != null ? this.currentControl.IsJump : false);
            this.state.SetState(this.StIdle);
        }

        /// <summary>
        /// The level choice is final: every slot is notified, the container object is created once,
        /// and the state then idles forever.
        /// </summary>
        private IEnumerator<bool> StLevelSelected()
        {
            foreach (var ps in this.players)
                ps.OnLevelSelected();
            MakeMultiContainer();
            while (true)
            {
                yield return true;
            }
        }
    }
}
