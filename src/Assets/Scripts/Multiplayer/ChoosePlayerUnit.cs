/*
 * Wraps a GameObject that stands for one player slot in the selection area, exposing its
 * visibility, its name and a numeric id read from that name; the constructor hides the object at
 * once.
 */
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
    /// <summary>
    /// Класс, соответствующий игроку в зоне выбора
    /// </summary>
    public class ChoosePlayerUnit
    {
        public bool showOnView
        {
            get
            {
                return unit.activeSelf;
            }
            set
            {
                unit.SetActive(value);
            }
        }

        public string name
        {
            get { return this.unit.name; }
        }

        public int id
        {
            // The GameObject name must be an integer string such as "3", because int.Parse throws
            // on anything else.
            get { return int.Parse(unit.name); }
        }
        private UnityEngine.GameObject unit;

        public int playerIndexData = -1;

        public ChoosePlayerUnit(UnityEngine.GameObject g)
        {
            this.unit = g;
            unit.SetActive(false);
        }

        public bool Compare(ChoosePlayerUnit u)
        {
            return this.unit.name == u.unit.name;
        }

        public override string ToString()
        {
            return string.Format("[ChoosePlayerUnit: showOnView={0}, parent: {1}]", this.unit.name, this.unit.transform.parent.parent.name);
        }
    }
}
