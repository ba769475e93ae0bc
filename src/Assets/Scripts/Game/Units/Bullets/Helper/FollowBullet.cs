/*
 * A trail object that moves to a NormalBullet's FollowPosition every frame. Once the bullet's
 * GameObject turns inactive, it stops emitting, waits the bullet's followMe.endTime so existing
 * particles can fade, then returns itself to the pool. Go must run before the first Update,
 * because Update reads the bullet references it sets.
 */
using System.Collections;

using UnityEngine;

namespace Calretro.Game.Units.Bullets.Helper
{
	public class FollowBullet : MonoBehaviour {
		private NormalBullet bullet;
		private GameObject gBullet;
		private float endTime;
		private bool waitForDie;
		private Transform tme;

		public void Start(){
			tme = transform;
		}

		public void Update(){
			if(waitForDie){
				return;
			}
			if(!gBullet.activeSelf){
				StartCoroutine(Die());
				// Set so Die is started only once; later frames return early and the trail stays
				// where it was.
				waitForDie = true;
			}

			tme.position = bullet.FollowPosition;
		}

		public void Go(NormalBullet bullet){
			this.bullet = bullet;
			gBullet = bullet.gameObject;
			// Copied at Go time, so the delay used by Die does not depend on the bullet
			// afterwards.
			endTime = bullet.followMe.endTime;
			waitForDie = false;
			if(GetComponent<ParticleSystem>()){
			// Clearing and re-enabling emission resets a reused trail left with emission off by
			// Die.
			GetComponent<ParticleSystem>().Clear();
			GetComponent<ParticleSystem>().enableEmission = true;
			}
			transform.position = bullet.transform.position;
		}

		private IEnumerator Die(){
			if(GetComponent<ParticleSystem>()){
			GetComponent<ParticleSystem>().enableEmission = false;
			}
			yield return new WaitForSeconds(endTime);
			PoolManager.Instance.Push(gameObject);
		}
	}
}
