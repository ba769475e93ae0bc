/*
 * A collectible coin checks, every frame, for a player-layer collider within radius. On contact it
 * stops its own Update and runs a coroutine on the pool manager that spawns the collect effect,
 * credits coins to the map manager and hides the coin. A from..to range gives a random amount, and
 * a child of the effect named after that amount is shown for two seconds before the effect is
 * pooled. OnResurrection reactivates the coin for reuse.
 */
using System;
using System.Collections;

using UnityEngine;

using Calretro.Game.Units.Player;
using Calretro.Game.Unit;

namespace Calretro.Game.Units.CollectGift
{
	public class CoinGift : MonoBehaviour, IUnitRoot {

		[Serializable]
		public struct CoinValue {
			public int from;
			public int to;
		}

		public GameObject showWhenCollect;
		public CoinValue value;
		public float radius = 1f;

		public bool IsActive { protected set; get; }

		private bool isGuyRange{
			get{
				return Physics2D.OverlapCircle(transform.position, radius, LayersManager.LAYER_MASK_PLAYER) != null;
			}
		}

		public void OnDrawGizmosSelected(){
			Gizmos.color = Color.grey;
			Gizmos.DrawWireSphere(transform.position, radius);
		}

		public void Start()
		{
			IsActive = true;
		}

		public void Update(){
			if(isGuyRange){
				// The coroutine runs on the pool manager because it deactivates this object, which
				// would stop a coroutine owned by the coin.
				PoolManager.Instance.StartCoroutine(ShowCollect());
				enabled = false;
			}
		}

		public virtual void OnResurrection() {
			gameObject.SetActive(true);
			enabled = true;
			IsActive = true;
		}

		private IEnumerator ShowCollect(){
			GameObject show = null;
			GameObject additional = null;

			if(showWhenCollect != null){
				show = PoolManager.Instance.Pull(showWhenCollect, transform.position, Quaternion.identity);
			}
			// Equal bounds credit that fixed amount and show no amount child.
			if(value.from - value.to == 0){
				SaveDatas.Map.MapManager.instance.OnCollectCoins(value.from);
			}else{
				int randomValue = Utils.RandomRange(value.from, value.to);
				// An amount of 7 looks for a child named "7" on the effect.
				Transform shownValue = show != null ? show.transform.FindChild(randomValue.ToString()) : null;
				if(shownValue != null){
					additional = shownValue.gameObject;
					additional.SetActive(true);
				}
				SaveDatas.Map.MapManager.instance.OnCollectCoins(randomValue);
			}
			IsActive = false;
			gameObject.SetActive(false);
			yield return new WaitForSeconds(2);
			if(additional){
				additional.SetActive(false);
			}
			if(show){
				PoolManager.Instance.Push(show);
			}
		
		}

	}
}
