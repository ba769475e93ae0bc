/*
 * Models one side's ledge grab for the Guy: a hold circle taken from one of two CircleCollider2D
 * components on the climb object, plus the SafeClimbJump beside it. IsHold looks for a box top
 * corner near the circle and records it as ClimbPoint, and GetHoldPosition then shifts the guy
 * onto that point. Throw and Jump release the grab and block new grabs for LOCK_HOLD_TIME through
 * LockHold. Jump also leaves a one-shot flag that IsJump reports once.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Player.Climb 
{
	class ClimbHold 
	{
		public static readonly float LOCK_HOLD_TIME = 0.125f;
		public static readonly float EDGE_LARGER_RADIUS = 1.5f;
		public static readonly Color RED = new Color(1f, 0f, 0f, 0.5f);

		public bool IsClimb { get; private set;}
		public Vector2 ClimbPoint {get; private set;}
		/// <summary>
		/// Reading consumes the flag: the first read after Jump returns true and clears IsClimb,
		/// and later reads return false.
		/// </summary>
		public bool IsJump { get { 
				if (!_isJump)
					return false;
				_isJump = false;
				IsClimb = false;
				return true;
		
			} private set {

				_isJump = value;
			}
		}

		private Vector2 position;
		private float radius;
		private bool lockHold;
		private SafeClimbJump safeClimb;
		private Guy guy;
		private bool _isJump;

		private ClimbHold (Vector2 p, float r, SafeClimbJump tm, Guy g)
		{
			position = p;
			radius = r;
			IsClimb = false;
			safeClimb = tm;
			guy = g;
		}

		public static ClimbHold BuildLeft (Transform climb, Guy g) 
		{
			// Left uses the circle with the smaller offset x, and right uses the other. The climb
			// object needs at least two CircleCollider2D components and children left and right
			// with SafeClimbJump.
			CircleCollider2D[] coli = Reorder (climb);
			return new ClimbHold (climb.localPosition + (Vector3)coli [0].offset, coli [0].radius, climb.FindChild ("left").GetComponent<SafeClimbJump> (), g);
		}

		public static ClimbHold BuildRight (Transform climb, Guy g) 
		{
			CircleCollider2D[] coli = Reorder (climb);
			return new ClimbHold (climb.localPosition + (Vector3)coli [1].offset, coli [1].radius, climb.FindChild ("right").GetComponent<SafeClimbJump> (), g);
		}

		static CircleCollider2D[] Reorder (Transform climb)
		{
			// reorder
			CircleCollider2D[] coli = climb.GetComponents<CircleCollider2D> ();
			// Only the first two circles are compared; when their x is equal, the second one comes
			// first.
			CircleCollider2D[] result = new CircleCollider2D[2];

			// x left
			// x right
			if (coli [0].offset.x < coli [1].offset.x) {
			
				result[0] = coli[0];
				result[1] = coli[1];
			} else {

				result[0] = coli[1];
				result[1] = coli[0];
			}

			return result;
		}

		public bool IsHold (Vector2 position)
		{
			// No grab happens while locked after a release, while something blocks the
			// SafeClimbJump, or while the guy stands on ground.
			if (lockHold || !safeClimb.isCanCatch || guy.IsGrounded)
				return false;

			// The test point is led by the vertical velocity converted to a position offset, and
			// the radius is widened 1.5 times, so 0.2 becomes 0.3.
			Vector2 p = this.position + position + new Vector2(0, Unit.UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y));
			float r = radius * EDGE_LARGER_RADIUS;

			Collider2D ground;
			if (null != (ground = Physics2D.OverlapCircle (p, r, LayersManager.LAYER_MASK_GROUND)))
			{
				// check box		
				BoxCollider2D box = ground as BoxCollider2D;
				// Only a box collider counts, and only the first ground collider found is tested.
				// Its top corners are the box centre raised by half its scaled height and moved
				// sideways by half its scaled width. A box at (0, 0) of size (2, 1) and scale 1
				// gives (-1, 0.5) and (1, 0.5). The left corner is tried first.
				if (null != box)
				{
					Vector3 scale = ground.transform.localScale;
					
					// offset top
					Vector2 offsetTop = new Vector2(0, (box.size.y * .5f) * scale.y);
					
					// offset for left and right sides
					Vector2 offsetLeft = new Vector2(-(box.size.x * .5f) * scale.x, 0);
					Vector2 offsetRight = new Vector2((box.size.x * .5f) * scale.x, 0);			
					
					Vector2 start = ground.transform.position;
					start += box.offset + offsetTop;
					
					if (Vector2.Distance(start + offsetLeft, p) <= r)
					{
						ClimbPoint = start + offsetLeft;
						IsClimb = true;
						_isJump = false;
						return true;
					}
					else if (Vector2.Distance(start + offsetRight, p) <= r)
					{
						ClimbPoint = start + offsetRight;
						IsClimb = true;
						_isJump = false;
						return true;
					}
				}
			}

			return false;
		}

		public void DrawGizmo (Vector2 position)
		{
			Gizmos.color = ClimbHold.RED;
			Gizmos.DrawSphere (position + this.position, radius);
		}

		/// <summary>
		/// Shifts position by the gap between ClimbPoint and this hold's point. Position (5, 0),
		/// hold offset (0.5, 1) and ClimbPoint (6, 1.2) give (5.5, 0.2).
		/// </summary>
		public Vector3 GetHoldPosition(Vector2 position)
		{
			Vector2 thisPoint = this.position + position;

			return position + (ClimbPoint - thisPoint);
		}

		/// <summary>
		/// Both releases take a MonoBehaviour to run LockHold, since this class is not one.
		/// </summary>
		public void Throw (MonoBehaviour m)
		{
			IsClimb = false;
			m.StartCoroutine (LockHold ());
		}

		public void Jump (MonoBehaviour m)
		{
			IsJump = true;
			m.StartCoroutine (LockHold ());
		}

		IEnumerator LockHold ()
		{
			lockHold = true;
			yield return new WaitForSeconds (LOCK_HOLD_TIME);
			lockHold = false;
		}
	}
}
