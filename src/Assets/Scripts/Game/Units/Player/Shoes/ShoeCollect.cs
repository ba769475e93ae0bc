/*
 * Pickup that hands boots to the touching guy and reports whether he took them.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Shoes {
	public class ShoeCollect : ICollect {
		public override bool OnActionTake(Collider2D hit) {
			return hit.GetComponent<Guy>().OnTakeShoes();
		}
	}
}
