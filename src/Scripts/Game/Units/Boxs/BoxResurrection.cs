/*
 * A collectible that gives a resurrection to a Guy who has none active, and reports whether it was
 * taken.
 */
using UnityEngine;

namespace Calretro.Game.Units.Boxs
{
    public class BoxResurrection : Player.ICollect
    {
        public override bool OnActionTake(Collider2D hit)
        {
            var guy = hit.GetComponent<Player.Guy>();
            if (guy != null)
            {
                if (!guy.mgResurrect.isActive)
                {
                    guy.mgResurrect.OnTakeResurrect();
                    return true;
                }
            }
            // Reached for colliders without a Guy or for a Guy whose resurrection is already
            // active.
            return false;
        }
    }
}
