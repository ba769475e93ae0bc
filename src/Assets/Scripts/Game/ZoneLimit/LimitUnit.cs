/*
 * Limits camera movement to a shape drawn by child transforms named "1", "2", and so on. With
 * three or more points, Awake builds edge colliders plus a small physics body that receives the
 * camera's movement, so the edges can stop it. With exactly two points, the camera is projected
 * onto the segment between them. With fewer, Clamp passes movement through unchanged.
 * ZoneLimitation reads the lock position to place the camera, and the unit's bounding box can also
 * supply a displacement zone.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Unit;

namespace Calretro.Game.ZoneLimit {

	
	public class LimitUnit : MonoBehaviour
	{
		public Vector2 displacementCamera;
		
		public List<Vector2> points {
			get {
				List<Vector2> ps = new List<Vector2>();
				Transform p = null;
				// Children are looked up by name from 1 to childCount, and missing names are
				// skipped.
				for ( int i = 1; i <= transform.childCount; i++ ) {
					p = transform.FindChild( i.ToString() );
					if ( p != null ) {
						ps.Add( p.position );
					}
				}
				return ps;
			}
		}
		
		public List<Vector2> pointsLocal {
			get {
				List<Vector2> ps = new List<Vector2>();
				Transform p = null;
				for ( int i = 1; i <= transform.childCount; i++ ) {
					p = transform.FindChild( i.ToString() );
					if ( p != null ) {
						ps.Add( p.localPosition );
					}
				}
				// Repeats the first point to close the outline. Two named points therefore give a
				// count of 3, and three or more give at least 4, which is what Awake branches on.
				ps.Add( transform.FindChild( "1" ).localPosition );
				return ps;
			}
		}
		
		
		
		public Vector2 positionCameraLockZone {
			get {
				if ( camLockZone != null ) {
					return camLockZone.position;
				} else {
					return camLockZoneTm.position;
				}
			}
			set {
				camLockZoneTm.position = value; 
			}
		}
		
		public Vector2 clampObiectFirstPosition = new Vector2( 1, -1 );
		
		public Vector2 centerUnit {
			get {
				List<Vector2> ps = points;
				Vector2 min = ps[0];
				Vector2 max = ps[0];
				foreach ( Vector2 v in ps ) {
					max = Vector2.Max( max, v );
					min = Vector2.Min( min, v );
				}
				// Returns the centre of the points' bounding box. For example, corners
				// (0,0),(10,0),(10,6),(0,6) give (5,3) here and size (10,6) below.
				return Vector2.Lerp( min, max, .5f );
			}
		}
		
		public Vector2 sizeUnit {
			get {
				List<Vector2> ps = points;
				Vector2 min = ps[0];
				Vector2 max = ps[0];
				foreach ( Vector2 v in ps ) {
					max = Vector2.Max( max, v );
					min = Vector2.Min( min, v );
				}
				return max - min;
			}
		}
		
		public DisplacementZone displacementZone {
			get {
				// A zone is built only when the displacement exceeds 0.01 on either axis.
				// Otherwise the result is null, which ZoneLimitation.GetDisplacements skips.
				if ( Mathf.Abs( displacementCamera.x ) > 0.01f || Mathf.Abs( displacementCamera.y ) > 0.01f ) {
					return new DisplacementZone (
						centerUnit,
						sizeUnit,
						displacementCamera
					);
				}
				
				return null;
			}
		}
		
		public void OnDrawGizmos() {
			
			Vector2 fp = transform.FindChild( "1" ).position;
			Gizmos.color = Color.green;
			
			Transform p;
			Vector2 vp;
			for ( int i = 2; i <= transform.childCount; i++ ) {
				p = transform.FindChild( i.ToString() );
				if ( p != null ) {
					vp = p.position;
					// Draws a 0.2-long tick perpendicular to each edge at its midpoint, marking
					// the edge's side.
					Gizmos.DrawRay( Vector2.Lerp( fp, vp, .5f ), Quaternion.AngleAxis( 90, Vector3.back ) * ( (vp - fp).normalized * .2f ) );
					Gizmos.DrawLine( fp, vp );
					fp = vp;
				}
			}
			
			if ( transform.childCount > 2 ) {
				vp = transform.FindChild( "1" ).position;
				Gizmos.DrawRay( Vector2.Lerp( fp, vp, .5f ), Quaternion.AngleAxis( 90, Vector3.back ) * ( (vp - fp).normalized * .2f ) );
				Gizmos.DrawLine( fp, vp );
			}
		}
		public bool cameraBoxView;


		public void OnResetUnitLock() {
			if ( camLockZoneTm != null ) {
				// Starts the lock at the first point plus clampObiectFirstPosition, in local
				// space. In zone mode, ClampOnLine returns at once because no line points exist.
				camLockZoneTm.localPosition = transform.FindChild("1").localPosition + (Vector3)clampObiectFirstPosition;
				ClampOnLine( camLockZoneTm.position );
			}
		}
		
		
		private Rigidbody2D camLockZone;
		private Transform	camLockZoneTm;
		private Vector2		lastMoveOffset;
		private Vector2[]	lineZonePoints;

		public void Awake() {
			
			List<Vector2> ps = pointsLocal;
			
			if ( ps.Count > 3 ) {
				CreateBoxColliders( ps.ToArray() );
				
				GameObject centerCollider = new GameObject( "camera [zone limit] move" );
				centerCollider.transform.parent = transform;
				
				centerCollider.layer = LayersManager.LAYER_INDEX_CAM_ZONE;
				// Puts the edge colliders on this object and the moving circle on the child onto
				// the same camera-zone layer.
				gameObject.layer = LayersManager.LAYER_INDEX_CAM_ZONE;
				
				camLockZone = centerCollider.AddComponent<Rigidbody2D>();
				camLockZone.gravityScale = 0;
				// The body has no gravity and is moved only through the velocity that Clamp sets.
				camLockZone.interpolation = RigidbodyInterpolation2D.Extrapolate;
				camLockZone.collisionDetectionMode = CollisionDetectionMode2D.None;
				CircleCollider2D c2d = centerCollider.AddComponent<CircleCollider2D>();
				c2d.radius = .25f;
				
				camLockZoneTm = centerCollider.transform;
				
				OnResetUnitLock();
				
				lastMoveOffset = camLockZoneTm.position;
			}
			else if ( ps.Count == 3 ) {
				GameObject centerColliderLine = new GameObject( "camera [line limit] move" );
				centerColliderLine.transform.parent = transform;
				
				centerColliderLine.layer = LayersManager.LAYER_INDEX_CAM_ZONE;
				
				lineZonePoints = points.ToArray();
				
				camLockZoneTm = centerColliderLine.transform;
				
				OnResetUnitLock();
				
				lastMoveOffset = camLockZoneTm.position;
			}
			
		}
		
		
		/// <summary>
		/// In zone mode, the move becomes the body's velocity, and the result is how far the body
		/// actually moved since the previous call. Collisions with the edge boxes therefore shorten
		/// the camera's motion. In line mode, the target is clamped onto the segment: with points
		/// (0,0),(10,0), position (4,0) and move (8,3), the clamped point is (10,0), so (6,0) is
		/// returned.
		/// </summary>
		public Vector2 Clamp( Vector2 move ) {
			
			if ( camLockZone != null ) {
				camLockZone.velocity = UnitBase.ConvertTransformToVelocity( move );
				Vector2 pos = camLockZone.position;
				Vector2 res = pos - lastMoveOffset;
				lastMoveOffset = pos;
				return res;
			}
			else if ( camLockZoneTm != null ) {
				Vector2 pos = camLockZoneTm.position;
				Vector2 clampLine = ClampOnLine( pos + move );
				lastMoveOffset = pos;
				return clampLine - pos;
			}
			
			return move;
			
		}
		
		private Vector2 ClampOnLine( Vector2 nextPosition ) {
			if ( this.lineZonePoints == null ) {
				return Vector2.zero;
			}
			
			// Projects onto the infinite line, then clamps into the segment's bounding box, which
			// keeps the point between the two ends.
			Vector2 pos = Utils.ProjectPointOnLine( lineZonePoints[0], ( lineZonePoints[1] - lineZonePoints[0] ).normalized, nextPosition );
			Vector2 min = Vector2.Min( lineZonePoints[0], lineZonePoints[1] );
			Vector2 max = Vector2.Max( lineZonePoints[0], lineZonePoints[1] );

			pos.x = Mathf.Clamp( pos.x, min.x, max.x );
			pos.y = Mathf.Clamp( pos.y, min.y, max.y );
			
			camLockZoneTm.position = pos;
			
			return pos;
		}
		
		private void CreateBoxColliders( Vector2[] ps ) {
			
			int nextI = 1;
			
			for ( int i = 0; i < ps.Length - 1; i++ ) {
				
				BoxCollider2D bc2d = gameObject.AddComponent<BoxCollider2D>();
				bc2d.offset = Vector2.Lerp( ps[i], ps[nextI], .5f );
				Vector2 size = ps[nextI] - ps[i];
				
				size.x = Mathf.Abs( size.x );
				size.y = Mathf.Abs( size.y );
				
				// Gives flat edges a thickness of 0.5, so (0,0)→(10,0) becomes 10×0.5 and a
				// vertical edge becomes 0.5 wide. Because of the else, only x is widened when both
				// sides are small.
				if ( size.x < .5f ) {
					size.x = .5f;
				}
				else if ( size.y < .5f ) {
					size.y = .5f;
				}
				
				bc2d.size = size;
				
				// nextI always equals i+1 here, so the boxes cover consecutive pairs, including
				// the closing edge back to the first point.
				nextI = ( nextI + 1 ) % ps.Length;
			}
			
		}
		
	}
	
}
