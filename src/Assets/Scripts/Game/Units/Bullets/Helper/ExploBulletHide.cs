/*
 * An explosion effect that plays the particle systems of its direct children each time it is
 * enabled. After liveTime seconds it stops and clears them and returns itself to the pool.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

namespace Calretro.Game.Units.Bullets.Helper
{
	public class ExploBulletHide : MonoBehaviour {
		public float liveTime = 5f;
		private List<ParticleSystem> particle = new List<ParticleSystem>();

		public void OnEnable(){
			StartCoroutine(LiveTime());
		}

		public void Awake(){
			ParticleSystem p;
			// Iterating a Transform visits only direct children, so deeper particle systems are
			// not collected.
			foreach (Transform item in transform) {
				p = item.GetComponent<ParticleSystem>();
				if(p != null){
					particle.Add(p);
				} 
			}		
		}

		public IEnumerator LiveTime(){
			StartParticle();
			yield return new WaitForSeconds(liveTime);
			StopParticle();
			PoolManager.Instance.Push(gameObject);

		}

		private void StartParticle(){
			for (int i = 0, max = particle.Count; i < max; i++) {
				particle[i].Play();
			}		
		}

		private void StopParticle(){
			for (int i = 0, max = particle.Count; i < max; i++) {
				particle[i].Stop();
				// Clearing removes particles already emitted, so a reused effect starts empty.
				particle[i].Clear();
			}
		}
	}
}
