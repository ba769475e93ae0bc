/*
 * Drives level selection in a co-op menu as a two-state machine stepped each frame. In the
 * sleeping state no level is highlighted, and it waits until the parent Menu is open and a player
 * has selected. In the idle state the first level is highlighted until the menu closes. It also
 * combines the players' inputs into shared up, down and jump flags, and passes chosen level names
 * to CoOpPlayers.
 */
using System.Collections.Generic;
using Calretro.Game.State;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpLevels : MonoBehaviour
    {

        /// <summary>
        /// True when any player with a control holds up; players without a control are skipped.
        /// </summary>
        public bool isPressUp
        {
            get
            {
                foreach (CoOpPlayerSelected p in this.players.players)
                    if (p.control != null)
                        if (p.control.IsUp)
                            return true;
                return false;
            }
        }

        public bool isPressDown
        {
            get
            {
                foreach (CoOpPlayerSelected p in this.players.players)
                    if (p.control != null)
                        if (p.control.IsDown)
                            return true;
                return false;
            }
        }

        /// <summary>
        /// Unlike up and down, jump only counts players marked ready.
        /// </summary>
        public bool isPressJump
        {
            get
            {
                foreach (CoOpPlayerSelected p in this.players.players)
                    if (p.isReady)
                        if (p.control != null)
                            if (p.control.IsJump)
                                return true;
                return false;
            }
        }

        private List<CoOpLevelSelect> allSelects;
        private Menu menu;
        private CoOpPlayers players;
        private States state;

        public void OnLevelSelected(string levelName)
        {
            this.players.OnLevelSelected(levelName);
        }

        public void Start()
        {
            // Level entries are sorted by object name, so the alphabetically first entry gets the
            // initial highlight.
            this.allSelects = Utils.ToList<CoOpLevelSelect>(this.transform.FindChild("scrolled")).OrderBy(u => u.name).ToList();
            this.menu = this.transform.parent.parent.GetComponent<Menu>();
            this.players = this.transform.parent.FindChild("Players").GetComponent<CoOpPlayers>();
            this.state = new States(this.StSleep);
        }

        public void Update()
        {
            if (this.state)
                this.state.Update();
        }

        private IEnumerator<bool> StSleep()
        {
            foreach (var s in this.allSelects)
                s.isSelected = false;
            // Yields at least one frame before checking, then keeps waiting while the menu is
            // closed or no player has selected.
            do
            {
                yield return true;
            } while (!this.menu.IsOpen || !this.players.isSomeoneSelected);
            this.state.SetState(this.StIdle);
            this.allSelects[0].isSelected = true;
        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (!this.menu.IsOpen)
                {
                    // Returning to StSleep clears every highlight when that state next runs.
                    this.state.SetState(this.StSleep);
                    break;
                }
                yield return true;
            }
        }
    }
}
