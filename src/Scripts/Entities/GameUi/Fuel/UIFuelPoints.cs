/*
 * Drives a row of ten fuel pips. Build collects children f1 to f10 under a '_fuel' child, and
 * setting FuelCount shows the first N pips and hides the rest.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
    class UIFuelPoints
    {
        private static readonly string FUEL_POINTS = "_fuel";

        public int FuelCount
        {
            get { return this._fuelCount; }
            set
            {
                this._fuelCount = value;

                // One index runs through both loops: FuelCount 3 activates points 0-2 and
                // deactivates 3-9, and the value is expected to lie in 0..10.
                int i = 0;

                for (; i < this._fuelCount; i++)
                {
                    this.points[i].SetActive(true);
                }
                for (; i < this.points.Length; i++)
                {
                    this.points[i].SetActive(false);
                }
            }
        }

        public static UIFuelPoints Build(Transform root)
        {
            Transform ui = root.FindChild(FUEL_POINTS);

            if (!ui)
                return null;

            // Build returns null when '_fuel' is missing or has fewer than ten children.
            if (ui.childCount < 10)
                return null;

            GameObject[] res = new GameObject[10];

            for (int i = 1, c = res.Length; i <= c; i++)
                res[i - 1] = ui.FindChild("f" + i).gameObject;

            return new UIFuelPoints() { points = res };
        }

        private GameObject[] points;
        private int _fuelCount = 0;
    }
}
