/*
 * Wraps the named fuel child of a UI hierarchy. Build finds that child and its points display, and
 * returns null if either is missing. SetFuelCount pushes a count into the points object and sets
 * the Animator's isFuel flag.
 */
using Calretro.Game.Gui.GameGUI;
using UnityEngine;

namespace Calretro.Game.Gui.GameGUI.Fuel
{
    class UIFuel
    {
        private static readonly string NAME = "UI_Fuel";

        public static UIFuel Build(Transform root, string name = null)
        {
            Transform child = root.FindChild((name == null) ? UIFuel.NAME : name);
            if (child == null)
                return null;

            var uiPoints = UIFuelPoints.Build(child);
            if (uiPoints == null)
                return null;

            var res = new UIFuel();

            res.ui = child.gameObject;
            res.uiAnims = res.ui.GetComponent<Animator>();
            res.fuelPoints = uiPoints;

            return res;
        }

        private GameObject ui;
        private Animator uiAnims;
        private UIFuelPoints fuelPoints;

        public void SetFuelCount(int val)
        {
            this.fuelPoints.FuelCount = val;

            // Tests the count read back from the points object, not val, so isFuel is true only
            // when the stored count is above zero.
            if (this.fuelPoints.FuelCount > 0)
                this.uiAnims.SetBool("isFuel", true);
            else
                this.uiAnims.SetBool("isFuel", false);

        }
    }
}
