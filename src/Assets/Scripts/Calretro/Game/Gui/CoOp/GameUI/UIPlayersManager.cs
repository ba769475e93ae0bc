using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Gui.CoOp.GameUI
{
    /// <summary>
    /// The HUD of a co-op level: the party's coins, and for each player (a child named by its number) whether it
    /// holds a loaded cloner ("cloner") and whether it lies dead waiting for a revive ("die").
    /// </summary>
    public class UIPlayersManager : GUIManager
    {
        public int cashCount { get; private set; }

        /// <summary>
        /// True while any registered player lies dead; destroyed players (null entries) are
        /// skipped.
        /// </summary>
        public override bool isSomeoneDies { get { return this.players.Exists(p => p != null && p.isDie); } }

        private readonly List<Guy> players = new List<Guy>();

        public override void GuySayHello(Guy guy)
        {
            this.players.Add(guy);
            this.ShowView(guy, "die", false);
        }

        public override void GuyDie(Guy guy)
        {
            this.ShowView(guy, "die", true);
        }

        /// <summary>
        /// A cloner has landed: the first dead player comes back there.
        /// </summary>
        public override void GuyFindToResurrect(Vector3 other)
        {
            // Only the first dead player in join order is revived per cloner; any others wait for
            // the next one.
            Guy dead = this.players.Find(p => p != null && p.isDie);
            if (dead == null)
                return;
            dead.transform.position = other;
            dead.OnResurrection();
            this.ShowView(dead, "die", false);
        }

        public override void SetClonerActive(Guy guy, bool val)
        {
            this.ShowView(guy, "cloner", val);
        }

        public override void SetCashCount(Guy guy, int val)
        {
            this.cashCount = val;
            base.SetCashCount(guy, val);
        }

        private void ShowView(Guy guy, string name, bool show)
        {
            // Views are found by the path "<id>/<name>"; a missing child is ignored.
            Transform view = this.transform.FindChild(guy.id + "/" + name);
            if (view != null)
                view.gameObject.SetActive(show);
        }
    }
}
