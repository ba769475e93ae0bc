/*
 * Owns the single-player HUD. When its object becomes the singleton instance, Awake builds cash,
 * fuel, shoes and grenade widgets under its transform, and the Set methods pass values to
 * whichever widgets were built. Every method takes a Guy but ignores it. The greeting, death,
 * resurrection and cloner hooks are empty virtual methods.
 */
using UnityEngine;

using Calretro.Game.Singleton;


namespace Calretro.Game.Gui
{
    public class GUIManager : SingleTemp<GUIManager>
    {

        public virtual bool isSomeoneDies { get { return false; } }

        protected UICash uiCash;
        private Calretro.Game.Gui.GameGUI.Fuel.UIFuel uiFuel;
        private UIShoes uiShoes;
        private Calretro.Game.Gui.GameGUI.Grenades.UIGrenade uiGrenade;

        public override void Awake()
        {
            base.Awake();
            // base.Awake settles which object is the singleton, and only that object builds
            // widgets, so a duplicate never creates a second HUD.
            if (SingleTemp<GUIManager>.instance == this)
            {
                this.uiCash = UICash.Build(this.transform);
                this.uiFuel = Calretro.Game.Gui.GameGUI.Fuel.UIFuel.Build(this.transform, null);
                this.uiShoes = UIShoes.Build(this.transform, null);
                this.uiGrenade = Calretro.Game.Gui.GameGUI.Grenades.UIGrenade.Build(this.transform, null);
            }
        }
        
        /// <summary>
        /// On this class these hooks do nothing, and isSomeoneDies is always false.
        /// </summary>
        public virtual void GuySayHello(Calretro.Game.Units.Player.Guy guy)
        {
        }

        public virtual void GuyDie(Calretro.Game.Units.Player.Guy guy)
        {
        }

        public virtual void GuyFindToResurrect(Vector3 other)
        {
        }

        public virtual void SetClonerActive(Calretro.Game.Units.Player.Guy guy, bool val) { }

        /// <summary>
        /// Each setter checks its widget for null because the widgets stay null on an object that
        /// is not the instance.
        /// </summary>
        public virtual void SetCashCount(Calretro.Game.Units.Player.Guy guy, int val)
        {
            if (this.uiCash != null)
                this.uiCash.Text = val.ToString();
        }

        public virtual void SetFuelCount(Calretro.Game.Units.Player.Guy guy, int val)
        {
            if (this.uiFuel != null)
                this.uiFuel.SetFuelCount(val);
        }

        public virtual void SetShoesShow(Calretro.Game.Units.Player.Guy guy, bool show)
        {
            if (this.uiShoes != null)
                this.uiShoes.show = show;
        }

        public virtual void SetShoesJumpCount(Calretro.Game.Units.Player.Guy guy, int val)
        {
            if (this.uiShoes != null)
                this.uiShoes.jumpCount = val;
        }

        public virtual void SetShoes(Calretro.Game.Units.Player.Guy guy, bool show, int jumpCount)
        {
            this.SetShoesShow(guy, show);
            this.SetShoesJumpCount(guy, jumpCount);
        }

        public virtual void SetGrenadeCount(Calretro.Game.Units.Player.Guy guy, int val)
        {
            if (this.uiGrenade != null)
                this.uiGrenade.SetCount(val);
        }
    }
}
