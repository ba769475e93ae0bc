/*
 * Common base for bullets: it caches its transform in Awake for subclasses and exposes direction,
 * shooter and friendly-fire flags that subclasses can override.
 */
using UnityEngine;

namespace Calretro.Game.Units.Bullets
{
	public class BulletBase : MonoBehaviour {
		protected Transform tme;

		public virtual Vector3 Direction {
			set{}
			// By default the bullet flies along its local left axis; the setter ignores assigned
			// values.
			get{return transform.rotation * Vector3.left; }
		}

		public virtual Vector3 RotateToDirectionMove{
			set{}
		}

		public GameObject WhoShoot{ set; get; }
		public bool isPlayersFriendly {set; get; } // for calc of friendly fire


		public virtual void Awake(){
			tme = transform;
		}		
	}
}
