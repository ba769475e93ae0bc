/*
 * Keeps a list of registered units so one call can set or clear the pause flag on every one of
 * them.
 */
using Calretro.Game.Singleton;
using System.Collections.Generic;

namespace Calretro.Game.Unit
{
    public class UnitPauseManager : SingleTemp<UnitPauseManager>
    {
        private LinkedList<UnitBase> allUnits = new LinkedList<UnitBase>();

        public void OnNewUnit(UnitBase unit)
        {
            // Null units are skipped, so OnPause never reaches a null entry.
            if (unit != null)
            {
                allUnits.AddLast(unit);
            }
        }

        public void OnPause(bool val)
        {
            foreach(var unit in allUnits)
            {
                unit.pause = val;
            }
        }
    }
}
