/*
 * Reports whether the space around this point is free of colliders on the colliLayers mask, with
 * the point led by the guy's vertical velocity. ClimbHold.IsHold refuses a grab while it is not
 * free.
 */
using UnityEngine;
using Calretro.Game.Units.Player.Climb;

namespace Calretro.Game.Units.Player.Climb 
{
	/// <summary>
	/// Safe climb.
	/// Detect the colliders of obstacles to catch.
	/// </summary>
	public class SafeClimbJump : MonoBehaviour 
	{
		public string[] colliLayers;
		private int layers;

		private Transform tme;
		private Guy guy;

		public float colliRay = 1f;

		public bool isCanCatch
		{
			get 
			{
				Collider2D cj = Physics2D.OverlapCircle (tme.position + new Vector3(0,Unit.UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y)), colliRay, layers);
				return cj == null;
			}
		}

		public void OnDrawGizmos () 
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere (this.transform.position, colliRay);
		}

		public void Start ()
		{
			this.tme = this.transform;
			// The Guy must sit two levels up the hierarchy, and isCanCatch cannot be read before
			// Start.
			this.guy = tme.parent.parent.GetComponent<Guy> ();

			// create layer
			layers = LayersManager.GetLayerMask (colliLayers);
		}
	}
}
