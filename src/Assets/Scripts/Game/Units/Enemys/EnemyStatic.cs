/*
 * Hurts the player on contact. Start copies the shape of the object's BoxCollider2D or
 * CircleCollider2D, and every Update overlaps that shape on the player layer, then sends a hit or
 * an instant kill to the unit it finds.
 */
using UnityEngine;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyStatic : Enemy 
	{
		/// <summary>enemy statick damage</summary>
		public int power = 1;
		/// <summary>enemy power or push force</summary>
		public float force = 1;
		/// <summary>should boots protect from the enemy power</summary>
		public bool ignoreBoots = true;
		/// <summary>hit type with boots effect the hit </summary>
		public HitType hitType;
		/// <summary>to instant kill withh this enemy</summary>
		public bool instantKill;


		public void Update()
		{
			Collider2D collision = null;		
			Vector2 enemyPosition = tme.position;

			if(isSphere)
			{
				collision = Physics2D.OverlapCircle(collisionAreaPosition + enemyPosition, collisionRadius, LayersManager.LAYER_MASK_PLAYER);
			}
			else
			{	
				// The box is rebuilt from offset and size only, ignoring scale and rotation: size
				// (2,1) with offset (0,1) at (5,0) spans (4,0.5) to (6,1.5).
				Vector2 halfSize = collisionAreaSize * 0.5f;
				enemyPosition = collisionAreaPosition + enemyPosition;
				collision = Physics2D.OverlapArea(enemyPosition - halfSize, enemyPosition + halfSize , LayersManager.LAYER_MASK_PLAYER); 
			}

			// Nothing limits repeats, so a player standing inside is hit on every frame; the push
			// vector is the unit direction from enemy to player, halved.
			if(collision != null && collision.tag == "Player")
			{
				if(instantKill)
				{
					collision.GetComponent<Calretro.Game.Unit.UnitBase>().OnInstantKill(
						new HitMessage((collision.transform.position - tme.position).normalized * 0.5f, transform.position, power, this.gameObject, force, hitType));	
				}
				else
				collision.GetComponent<Unit.UnitBase>().OnHit(
					new HitMessage((collision.transform.position - tme.position).normalized * 0.5f, transform.position, power, this.gameObject, force, hitType));
			}
		}

		/// <summary>
		/// Left empty, so hits on this enemy have no effect.
		/// </summary>
		public override void OnHit (HitMessage hitMsg)
		{
				
		}

		private Vector2 collisionAreaPosition;
		private Vector2 collisionAreaSize;
		private float collisionRadius;
		private bool isSphere;

		public override void Start ()
		{
			base.Start ();
			BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

			if(boxCollider != null)
			{
				collisionAreaPosition = boxCollider.offset;
				collisionAreaSize = boxCollider.size;
			}
			else 
			{
				// With neither collider, offset and size stay zero, so the overlap shrinks to the
				// enemy's own position.
				CircleCollider2D circleCollider = GetComponent<CircleCollider2D>();
				if(circleCollider != null)
				{
					isSphere = true;
					collisionAreaPosition = circleCollider.offset;
					collisionRadius = circleCollider.radius;
				}
			}
		}
	}
}
