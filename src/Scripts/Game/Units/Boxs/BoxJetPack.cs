/*
 * A jet-pack gift box: when a Player-tagged collider opens it, the box gives itself to that
 * player's jet manager and, if OnTrigger supplied a positive count, sets the player's fuel.
 */
using UnityEngine;

namespace Calretro.Game.Units.Boxs
{
    public class BoxJetPack : BoxGift
    {
        public GameObject throwJet;
        public GameObject smoke;

        public int fuelCount = 5;
        
        public string spriteName = "i_jetpack";

        public void Awake()
        {
            // The child named spriteName is used as the open/close object.
            SetOpenCloseObjects(base.transform.FindChild(spriteName).gameObject, (Collider2D other) => {
                if (other != null && other.tag == "Player")
                {
                    var guy = other.GetComponent<Player.Guy>();
                    guy.mgJet.GetJet = this;
                    if (newFuelCount > 0)
                    {
                        guy.mgJet.fuelCount = newFuelCount;
                    }
                }
            });
        }

        /// <summary>
        /// Stays -1 until OnTrigger runs; while it is -1 or any count of zero or less, the player's
        /// fuel is left unchanged.
        /// </summary>
        private int newFuelCount = -1;
        public void OnTrigger(Collider2D coli, int count)
        {
            base.OnTriggerEnter2D(coli);
            newFuelCount = count;
        }
    }
}
