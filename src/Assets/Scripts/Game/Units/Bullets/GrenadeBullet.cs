/*
 * A pooled grenade checks, each frame, a circle of radius hitRay at its position against the
 * configured layers and explodes on the first collider found, unless that collider is a ground
 * trigger. Exploding sends OnHit to the struck object and shows a ground explosion for four
 * seconds through a coroutine run on the pool manager. The grenade itself goes back to the pool at
 * once.
 */
using System.Collections;

using UnityEngine;

using Calretro.Game.Hit;

namespace Calretro.Game.Units.Bullets{
	
	public class GrenadeBullet : BulletBase{

		public GameObject explosionGround;
		public string[] layers;
		public int power = 1;
		public float hitRay = 0.35f;
		public float hitEnergy = 2f;
		private int layerCollision;

		public void OnDrawGizmos(){
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, hitRay);
		}

		public void OnEnable(){
			// Recomputed on every enable, because pooled grenades are reused.
			layerCollision = LayersManager.GetLayerMask(layers);
		}

		public void Update(){
			Collider2D collider = Physics2D.OverlapCircle(tme.position, hitRay, layerCollision);
			if(collider != null){
				// Ground triggers are ignored, so the grenade keeps flying through them.
				if(collider.isTrigger && collider.gameObject.layer == LayersManager.LAYER_INDEX_GROUND){
					return;
				}
				// The coroutine sends OnHit and pulls the explosion before its first yield, so
				// both happen before the grenade is pushed on the next line.
				PoolManager.Instance.StartCoroutine(ShowExplo(collider.gameObject, tme.position));
				PoolManager.Instance.Push(gameObject);			
			}			
		}

		private IEnumerator ShowExplo(GameObject that, Vector2 hitPoint){
			that.SendMessage(
				"OnHit", 
				new HitMessage(hitPoint - (Vector2)that.transform.position, hitPoint, power, gameObject, hitEnergy, HitType.Explosion, WhoShoot),
				SendMessageOptions.DontRequireReceiver);
			GameObject exploGround = PoolManager.Instance.Pull (explosionGround, tme.position, Quaternion.identity);

			yield return new WaitForSeconds(4f);
			if (exploGround != null) {
				PoolManager.Instance.Push (exploGround);
			}
		}
	}
}
