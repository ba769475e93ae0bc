/*
 * Gathers the per-player HUD panels and the winner panel. Only the singleton instance does this,
 * and the players are exposed by position for other code to read.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;
using Calretro.Game.Gui.MultiScene.Winner;
using System;
using System.Collections.Generic;

namespace Calretro.Game.Gui.MultiScene
{
    public class GUIMPManager : SingleTemp<GUIMPManager>
    {
        public GUIMPlayer this[int i]
        {
            // The index is the child's position among matching children, not its playerId.
            get { return mPlayers[i]; }
        }

        private GUIMPlayer[] mPlayers;
        private GUIMPWinner winner;

        public void OnShowWinner()
        {
            winner.OnShow(mPlayers);
        }

        public override void Awake()
        {
            base.Awake();

            // A duplicate that is not the singleton instance skips setup and leaves its fields
            // null.
            if (instance == this)
            {
                List<GUIMPlayer> tempPlayers = new List<GUIMPlayer>();
                // Direct children whose names start with "UIMP_P" are kept in hierarchy order.
                foreach (Transform t in transform)
                {
                    if (t.name.StartsWith("UIMP_P"))
                        tempPlayers.Add(t.GetComponent<GUIMPlayer>());
                }
                mPlayers = tempPlayers.ToArray();

                winner = transform.FindChild("UIMP_DM_End").GetComponent<GUIMPWinner>();
            }
        }
    }
}
