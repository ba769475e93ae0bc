/*
 * Arms a pooled mine that waits for a player within rayObserv, then blinks its sprite and
 * explodes. Update polls a circle overlap only while isIdle is set; the first hit clears it and
 * starts Blink, which ends in DestroyMe. DestroyMe spawns the explosion and disables the mine, and
 * OnEnable re-arms it when the pool reuses it.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Units.Enemys
{
	public class Mine : Enemy 
	{
		/// <summary>
		/// prefab in poolmanager of explosion
		/// </summary>
		[Tooltip ("prefab in poolmanager of explosion")]
		public GameObject destroyPrefab;

		/// <summary>
		/// it is ray of view
		/// </summary>
		[Tooltip ("it is ray of view")]
		public float rayObserv = 2.5f;

		/// <summary>
		/// time before the explosion
		/// </summary>
		[Tooltip ("time before the explosion")]
		public float timeBlink = 0.15f;

		/// <summary>
		/// numbers of blinks before explosion
		/// </summary>
		[Tooltip("numbers of blinks before explosion")]
		public int blinkCount = 40;

		/// <summary>
		/// time live of explosion
		/// </summary>
		[Tooltip ("time live of explosion")]
		public float liveDestroyPref = 5f;

		private GameObject sprite;
		private bool isIdle;

		public void OnDrawGizmosSelected ()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere (transform.position, rayObserv);
		}

		public override void Start ()
		{
			base.Start ();

			// Start needs a child named sprite.
			sprite = tme.FindChild ("sprite").gameObject;
		}

		public override void OnEnable ()
		{
			base.OnEnable ();

			isIdle = true;
		}

		public void Update ()
		{
			if (isIdle)
			{
				if (null != Physics2D.OverlapCircle(tme.position, rayObserv, LayersManager.LAYER_MASK_PLAYER))
				{
					isIdle = false;
					StartCoroutine (Blink());
				}
			}
		}

		public override void DestroyMe ()
		{
			// The explosion coroutine runs on the PoolManager, because disabling this object on
			// the next line stops any coroutine started on it.
			PoolManager.Instance.StartCoroutine (LiveDestroyPref ());
			gameObject.SetActive (false);
		}

		protected IEnumerator Blink ()
		{
			// alarm with blinking
			sprite.SetActive (true);
			// The delay before the blast is blinkCount times timeBlink: 40 × 0.15 = 6 seconds by
			// default. The sprite starts shown and the first toggle hides it.
			for (int i = 0; i < blinkCount; i++)
			{
				sprite.SetActive (!sprite.activeSelf);
				yield return new WaitForSeconds (timeBlink);
			}

			// boom
			sprite.SetActive (false);
			DestroyMe ();
		}

		IEnumerator LiveDestroyPref ()
		{
			GameObject g = PoolManager.Instance.Pull (destroyPrefab, tme.position, Quaternion.identity);
			yield return new WaitForSeconds (liveDestroyPref);
			// The explosion object goes back to the pool after liveDestroyPref seconds.
			PoolManager.Instance.Push (g);
		}
	}
}
