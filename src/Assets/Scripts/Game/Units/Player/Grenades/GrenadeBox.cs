/*
 * A pickup that passes grenades to a Guy touching it. OnActionTake returns the result of
 * Guy.OnTakeGrenades, or false when the collider has no Guy.
 */
using UnityEngine;

namespace Calretro.Game.Units.Player.Grenades 
{
	public class GrenadeBox : ICollect 
	{
		/// <summary>
		/// Использование подбора бокса
		/// </summary>
		public override bool OnActionTake (Collider2D hit)
		{
			Guy hero = hit.GetComponent<Guy> ();
			if (hero != null) {

				return hero.OnTakeGrenades();
			}

			return false;
		}
	}
}
