/*
 * A pickup that gives a helmet. It is consumed only when the touching collider has a Guy whose
 * OnTakeHelmet returns true.
 */
using UnityEngine;

using Calretro.Game.Anim;

namespace Calretro.Game.Units.Player.Helmet {
    public class BoxHelmet : ICollect {

        public override bool OnActionTake(Collider2D hit) {
            Guy guy = hit.GetComponent<Guy>();

            if(guy != null)
                return guy.OnTakeHelmet();
            return false;
        }

    }
}
