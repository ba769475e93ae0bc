/*
 * Holds one player's HUD state: an id, a death count, and a kill count that reads and writes the
 * "kills" child counter.
 */
using UnityEngine;
using Calretro.Game.Inputs;

namespace Calretro.Game.Gui.MultiScene
{
    public class GUIMPlayer : MonoBehaviour
    {
        public int playerId { get; set; }

        public int deathCounter { get; set; }

        public int killsCounter
        {
            get { return kills.killCount; }
            set { kills.killCount = value; }
        }

        public bool isKillsMax { get { return kills.isKillsMax; } }


        private KillsCounter kills;

        public void Awake()
        {
            kills = transform.FindChild("kills").GetComponent<KillsCounter>();
            // Each player panel starts hidden once Awake runs.
            gameObject.SetActive(false);
        }
    }
}
