/*
 * Shows a kill count as a row of icons that are switched on or off.
 */
using Calretro.Game.Singleton;
using Calretro.Game.Inputs;
using Calretro.Game.Units.Player;
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Fx;

namespace Calretro.Game.Gui.MultiScene
{
    public class KillsCounter : MonoBehaviour
    {
        private GameObject[] count;

        private int _killCount;

        /// <summary>
        /// The value is capped at the icon count, the first N icons are shown, and the rest are
        /// hidden. With 5 icons, setting 7 stores 5 and shows all of them, while setting 2 shows
        /// icons 0 and 1. A negative value hides every icon but is stored as given.
        /// </summary>
        public int killCount
        {
            get { return _killCount; }
            set
            {
                _killCount = value;

                if (_killCount > count.Length)
                    _killCount = count.Length;

                int i = 0;
                for (i = 0; i < _killCount; i++)
                {
                    count[i].SetActive(true);
                }

                for (; i < count.Length; i++)
                {
                    count[i].SetActive(false);
                }
            }
        }

        public bool isKillsMax
        {
            // Compares against the kill target held by the UnlockKnifeAndGrenade singleton.
            get { return killCount >= SingleTemp<UnlockKnifeAndGrenade>.instance.killToWin; }
        }

        private void Awake()
        {
            List<GameObject> tempList = new List<GameObject>();
            {
                Transform t;
                for (int i = 0, max = transform.childCount; i < max; i++)
                {
                    // Looks up children named "1" through childCount and skips missing names, so
                    // icon order follows the name numbers rather than hierarchy order.
                    t = transform.FindChild((i + 1).ToString());
                    if (t != null)
                    {
                        tempList.Add(t.gameObject);
                        t.gameObject.SetActive(false);
                    }
                }
            }

            count = tempList.ToArray();

            // Also clears the multiplayer input lock when this counter starts.
            MultiPlayerControl.isLock = false;
        }
    }
}
