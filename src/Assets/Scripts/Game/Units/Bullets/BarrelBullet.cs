/*
 * A pooled barrel projectile checks, each frame, a circle 1.5 times its CircleCollider2D radius
 * for colliders on the configured layers, and explodes on the first hit or when its timer runs
 * out. Exploding sends OnHit to the struck object and starts the ground explosion effect on the
 * pool manager. It then returns the bullet to the pool, or destroys it if the pool throws
 * ArgumentException. Trigger colliders carrying a Box component do not set it off.
 */
using System;
using System.Collections;

using UnityEngine;

using Calretro.Game.Units.Enemys;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Bullets
{
	public class BarrelBullet : BulletBase {

		public GameObject explosionGround;
		public string[] layers;
		public int power = 1;
		public float hitEnergy = 2f;
		public float timeToStay = 5f;
		public HitType hitType = HitType.Explosion;

		private int layerCollision;
		private float currentTime;
		private CircleCollider2D circleColli;

		/// <summary>
		/// Pooled objects are enabled again on reuse, so the countdown and layer mask are reset
		/// here rather than in Awake.
		/// </summary>
		public void OnEnable(){
			currentTime = timeToStay;
			layerCollision = LayersManager.GetLayerMask(layers);
		}

		public void OnDrawGizmos(){
			CircleCollider2D circleCollider = GetComponent<Collider2D>() as CircleCollider2D;
			if(circleCollider != null){
				// The same 1.5 factor as in Update, so the gizmo shows the real detection area.
				float _radius = circleCollider.radius * 1.5f;
				Vector2 _point = circleCollider.offset + (Vector2)transform.position;

				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere(_point, _radius);
			}
		}

		public override void Awake ()
		{
			base.Awake ();
			circleColli =  GetComponent<CircleCollider2D>();
		}

		public void Update(){
			Collider2D collider = null;
			Vector2 hitPoint = Vector2.zero;
			if(circleColli != null){
				float _radius = circleColli.radius * 1.5f;
				// Uses the transform cached by BulletBase.Awake, so Update relies on Awake having
				// run.
				hitPoint = circleColli.offset + (Vector2) tme.position;
				collider = Physics2D.OverlapCircle(hitPoint, _radius, layerCollision);
			}
			currentTime -= Time.deltaTime;
			if(currentTime < 0f) {
				// On timeout no collider is passed, so only the visual explosion plays and nothing
				// receives OnHit.
				Bumm(null, hitPoint);
			}else if(collider != null){
				if(collider.isTrigger &&  collider.transform.GetComponent<Box>() != null){
					// Box triggers are skipped, so the barrel keeps waiting; other triggers and
					// solid colliders still explode it.
					return; // when trigger (box) and create event
				}			
				Bumm(collider.gameObject, hitPoint);			
			}			
		}

		private void Bumm(GameObject that, Vector2 hitPoint){
			if(that != null){
				that.SendMessage(
					"OnHit", 
					new HitMessage(hitPoint - (Vector2)that.transform.position, hitPoint, power, gameObject, hitEnergy, hitType, WhoShoot),
					SendMessageOptions.DontRequireReceiver);
			}		
			// StartCoroutine runs ShowExplo up to its first yield right away, so the explosion is
			// pulled at the barrel's position before the barrel is pushed below.
			PoolManager.Instance.StartCoroutine(ShowExplo());

			// kill bullet
			try{
			PoolManager.Instance.Push(gameObject);
			}catch(ArgumentException){
				Destroy(gameObject);
			}
		}

		private IEnumerator ShowExplo(){
			GameObject exploGround = PoolManager.Instance.Pull (explosionGround, tme.position, Quaternion.identity);

			// The explosion object is returned to the pool after 3.5 seconds.
			yield return new WaitForSeconds(3.5f);
			if (exploGround != null) {
				PoolManager.Instance.Push (exploGround);
			}
		}
	}
}
