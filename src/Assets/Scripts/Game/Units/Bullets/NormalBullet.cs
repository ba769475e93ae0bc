/*
 * A pooled bullet that flies in a straight line. OnEnable picks a random speed and lifetime and
 * can pull a trailing FollowBullet. Before each FixedUpdate step it looks for a hit, first by a
 * point overlap at its position, then by a circle cast along its direction. TypeImpact lets ground
 * and Box triggers take OnHit without stopping the bullet, and teleports the bullet at
 * screen-offset triggers. Any other collider becomes a BulletHit: CollisionTypeTest spawns an
 * explosion, sends OnHit and pools the bullet. When its lifetime runs out, explosionElse is
 * spawned instead.
 */
using UnityEngine;

using Calretro.Game.Units.Bullets;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Hit;
using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Ground;

namespace Calretro.Game.Units.Bullets
{
	/// <summary>
	/// Normal bullets class.
	/// </summary>
	public class NormalBullet : BulletBase {
		/// <summary>
		/// Length of the circle cast; hits beyond the per-step distance check in CheckCollision are
		/// ignored anyway.
		/// </summary>
		public static readonly float CAST_DISTANCE   = 10000f;
		/// <summary>
		/// Name of the child transform holding the sprite that gets flipped and rotated.
		/// </summary>
		public static readonly string BULLET_SPRITE  = "bullets_0";


		[Tooltip("it is prefab show when collision will be a ground")]
		public GameObject explosionGround;

		[Tooltip("it is a prefab show when collision will be a unit")]
		public GameObject explosionUnit;

		[Tooltip("it is a prefab show when collision will be a something else like ground or unit")]
		public GameObject explosionElse;

		[Tooltip("speed move is one unit for second")]
		public float speed = 5f; 
		public float speedMin = 1f; 
		[Tooltip("live time in seconds")]
		public float liveTime = 2f; 
		public float liveTimeMin = 1f; 
		[Tooltip("numbers of take energy units")]
		public int power = 1;
		[Tooltip("radius of the collision detection with the environment")]
		public float hitRay = 0.35f;
		[Tooltip("impact energy to be transferred in to unit with rigidbody")]
		public float hitEnergy = 2f;
		[Tooltip("two types of impact - kinetic or explosive")]
		public HitType hitType;
		[Tooltip("object who followed of the bullet")]
		public ObjectFollow followMe;
		[Tooltip("layers which will be interference")]
		public string[] layers;

		/// <summary>
		/// Configured layers plus the screen-offset layer, built in OnEnable and narrowed by
		/// friendliness in CheckCollision.
		/// </summary>
		private int layerCollision;
		private float currentLiveTime;
		private float currentSpeed;
		private Vector3 _direction;
		private Transform _spriteScale;

		public override Vector3 Direction{
			get{ return _direction; }
			set{
				// Stored normalised, so speed alone sets how far the bullet moves per step.
				_direction = value.normalized;
				SpriteScale = value;
			}
		}

		public override Vector3 RotateToDirectionMove {
			set {
				Direction = value;
				// Runs after Direction set the sprite's scale, because SpriteRotation reads that
				// flipped scale to choose its reference axis.
				SpriteRotation = Direction;
			}
		}

		public virtual Vector3 FollowPosition{
			get{
				// The offset is added when moving left and subtracted otherwise; an offset of
				// (0.5, 0, 0) on a bullet moving right puts the trail 0.5 units behind it.
				if(followMe != null){
					Vector3 res = tme.position;
					if(_direction.x < 0f){
						res += followMe.position;
					}else{
						res -= followMe.position;
					}
					return res;
				}else{
					return Vector3.zero;
				}
			}
		}

		private Vector3 SpriteScale{
			set{
				if(_spriteScale == null){
					_spriteScale = transform.FindChild(BULLET_SPRITE);
				}
				// Sprite x scale is -1 when moving right and 1 otherwise, including straight up or
				// down.
				_spriteScale.localScale = new Vector3(value.x > 0 ? -1 : 1, 1, 1);
			}
		}

		private Vector3 SpriteRotation{
			set{
				if(_spriteScale == null){
					_spriteScale = transform.FindChild(BULLET_SPRITE);
				}
				// Rotates from the way the flipped sprite faces (left when x scale is negative) to
				// the requested direction.
				_spriteScale.localRotation = Quaternion.FromToRotation( _spriteScale.localScale.x < 0 
				                                                          ? Vector3.left
				                                                          : Vector3.right, value);
			}
		}

		// methods

		public void OnEnable(){
			currentLiveTime = Utils.RandomRange(liveTimeMin, liveTime);
			currentSpeed = Utils.RandomRange(speedMin, speed);
			// The screen-offset layer is always included, so teleport triggers are found whatever
			// layers are configured.
			layerCollision = LayersManager.GetLayerMask(layers) | LayersManager.LAYER_MASK_SCREEN_OFFSET_BULLET;
			if(followMe != null && followMe.obiect != null){
				GameObject inner = PoolManager.Instance.Pull(
				followMe.obiect, 
				tme.position, 
				Quaternion.identity);
				if(inner != null){
					// Go attaches the trail to this bullet and places it at the bullet's position.
					inner.GetComponent<FollowBullet>().Go(this);
				}
			}
		}

		public void OnDrawGizmos(){
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(transform.position, hitRay);
			// Draws the same point FollowPosition computes.
			if(followMe != null){
				Gizmos.color = Color.blue;
				Vector3 res = transform.position;
				if(_direction.x < 0f){
					res += followMe.position;
				}else{
					res -= followMe.position;
				}
				Gizmos.DrawCube(res, Vector3.one * .1f);
			}
		}

		public void FixedUpdate(){
			// Per-step movement; speed 5 with a 0.02 second step gives 0.1 units.
			Vector3 deltaSpeed = Direction * (currentSpeed * Time.deltaTime);
			// Expiry is checked before collisions, so on the last step the bullet neither moves
			// nor hits.
			if(currentLiveTime < 0f){
				if(explosionElse != null){
					PoolManager.Instance.Pull(explosionElse, transform.position, Quaternion.identity);
				}
				PoolManager.Instance.Push(gameObject);
				return;
			}
			if(CollisionTypeTest(
				CheckCollision(deltaSpeed),
				deltaSpeed)){return;}
			currentLiveTime -= Time.deltaTime;
			tme.position += deltaSpeed;
		}

		/// <summary>
		/// test the type of collision.
		/// </summary>
		/// <returns><c>true</c>, if collision type was tested, <c>false</c> otherwise.</returns>
		/// <param name="hit">Hit.</param>
		protected bool CollisionTypeTest(BulletHit hit, Vector2 velocitySpeed)
		{
			if(hit != null){
				// Ground-layer colliders get explosionGround; anything else gets explosionUnit,
				// which also covers ground when explosionGround is unset.
				if(explosionGround != null && hit.collider.gameObject.layer == LayersManager.LAYER_INDEX_GROUND){
					PoolManager.Instance.Pull(explosionGround, hit.position, Quaternion.identity);								
				}else if(explosionUnit != null) {
					PoolManager.Instance.Pull(explosionUnit, hit.position, Quaternion.identity);								
				}

				// The receiver gets the per-step movement vector as the hit direction.
				hit.collider.SendMessage(
					"OnHit", 
					new HitMessage(velocitySpeed, hit.position, power, gameObject, hitEnergy, hitType, WhoShoot),
					SendMessageOptions.DontRequireReceiver);
				
				PoolManager.Instance.Push(gameObject);
				
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the collision.
		/// </summary>
		/// <returns>The collison.</returns>
		/// <param name="dSpeed">D speed.</param>
		protected virtual BulletHit CheckCollision(Vector2 dSpeed){
			// The cast starts hitRay behind the bullet along its direction.
			Vector2 overlapPosition = tme.position - Direction * hitRay;
			// Friendly bullets only test player-friendly layers and other bullets only the rest,
			// both limited to layerCollision.
			int mask = layerCollision & (isPlayersFriendly ? LayersManager.LAYER_MASK_PLAYER_FRIENDLY : LayersManager.LAYER_MASK_NO_PLAYER_FRIENDLY);
			
			// OVERLAP
			Collider2D[] overlapHits = Physics2D.OverlapPointAll(tme.position, mask);
			for (int i = 0, max = overlapHits.Length; i < max; i++) {
				if(overlapHits != null){
					if(WhoShoot == null || overlapHits[i].gameObject != WhoShoot)
					{
						// The first overlapping collider that isn't the shooter decides the
						// result; if TypeImpact returns null, the ray check is skipped for this
						// step.
						return TypeImpact(overlapHits[i], overlapHits[i].transform, tme.position);
					}				
				}
			}
			
			// RAYHIT
			RaycastHit2D[] rayHits = Physics2D.CircleCastAll(overlapPosition, hitRay, Direction, CAST_DISTANCE, mask);
			for (int i = 0, max = rayHits.Length; i < max; i++) {
				// Only hits within 1.5 times (step length plus twice hitRay) count; a 0.1 step
				// with hitRay 0.35 allows 1.2 units from the cast origin.
				if( rayHits[i].collider != null &&
				   Vector2.Distance(overlapPosition, rayHits[i].point) <= (dSpeed.magnitude + hitRay * 2f) * 1.5f)
				{
					if(WhoShoot != null && rayHits[i].collider.gameObject == WhoShoot)
					{
						continue;
					}
					// The first accepted cast hit ends the search, even when TypeImpact returns
					// null for it.
					return TypeImpact(rayHits[i].collider, rayHits[i].transform, rayHits[i].point);
				}
			}
			
			return null;			
		}

		protected BulletHit TypeImpact(Collider2D collider, Transform transform, Vector2 hitPoint){

			if(collider.isTrigger){
				if( transform.gameObject.layer == LayersManager.LAYER_INDEX_GROUND
				  || transform.GetComponent<Box>() != null){
					// Ground and Box triggers take OnHit, without the shooter argument, and the
					// bullet flies on through them.
					transform.SendMessage(
						"OnHit", 
						new HitMessage(Direction * (currentSpeed * Time.deltaTime), hitPoint, power, gameObject, hitEnergy, hitType),
						SendMessageOptions.DontRequireReceiver);
					return null; 
				}
			}
			if(collider.isTrigger && collider.gameObject.layer == LayersManager.LAYER_INDEX_SCREEN_OFFSET_BULLET){
				// The screen-offset trigger's parent ScreenOffset teleports this bullet, which
				// keeps flying.
				transform.parent.GetComponent<ScreenOffset>().OnTeleport(tme);
				return null; 
			}

			return new BulletHit(collider, hitPoint);
		}		
	}
}
