/*
 * Controls a gun pickup lying in the world as a small state machine that restarts on every enable.
 * It first ignores players for collectWeaponTime. Then, each frame, it checks a circle of
 * colliSize for a player and hands itself to that player's gun manager, while signalling its
 * BoxWeapon once a second. When ContainerMultiPlayer and Respawn instances exist and Respawn is
 * not co-op, it vanishes after disappearTime, spawning an optional effect that is pushed back to
 * the pool three seconds later.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

using Calretro.Game.Units.Player;
using Calretro.Game.Units.Boxs;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Respawn;

namespace Calretro.Game.Units.Player.Guns
{
	public class ThrowedGun : MonoBehaviour
	{
		public GunsList throwedGun = GunsList.heavy;
		
		public Vector2 colliPosition;
		public float colliSize = 0.5f;
		
		[Tooltip("time when it can be recollected agan")]
		public float collectWeaponTime = 0.9f;
		public float disappearTime = 10f;
		public GameObject disappearObject;

		static readonly float TIME_WAIT_FOR_DESTROY = 3f;

		
		
		States states;
		
		public BoxWeapon boxGun
		{
			get;
			set;
		}
		
		
		public void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, colliSize);
		}
		
		

		public void OnEnable ()
		{
			// Recreated here so a pickup reused from the pool starts again in StIdle.
			states = new States (StIdle);
		}
		
		bool isGuyTake
		{
			get{
				
				// Reading this property has effects: on a hit it gives this pickup to the player
				// and notifies FirstAddGun.
				Collider2D collid = Physics2D.OverlapCircle (transform.position, colliSize, LayersManager.LAYER_MASK_PLAYER);
				
				if(collid != null && collid.tag == "Player"){
					collid.GetComponent<Guy>().mgGuns.TakeNewGun = this;

					FirstAddGun fg = GetComponent<FirstAddGun>();

					if(fg)
						fg.OnTake(this);

					return true;
				}
				
				return false; 
			}
		}

		public void Update ()
		{
			if (states) {
				states.Update ();
			}
		}
		
		IEnumerator<bool> StIdle ()
		{
			// For example, with collectWeaponTime 0.9, a gun thrown at Time.time 5 cannot be
			// collected before 5.9.
			float currentHoldDetectionTime = Time.time + collectWeaponTime;
			
			while (true) {
				if(Time.time > currentHoldDetectionTime)
				{
					states.SetState (StWaitForGuy);
					break;
				}
				
				yield return true;
			}
		}

		IEnumerator<bool> StWaitForGuy ()
		{
			float currentDisappearTime = Time.time + disappearTime;
			float time = Time.time + 1;

			
			while (true) 
			{
				if(isGuyTake)
				{
					states.SetState (StTake);
					break;
				}
				
					if(SingleDontDestroy<ContainerMultiPlayer>.instance != null && SingleTemp <Respawn.Respawn>.instance != null && !SingleTemp<Respawn.Respawn>.instance.isCoOp)
				{
					if(Time.time > currentDisappearTime)
					{
						states.SetState (StDisappear);
						break;
					}
				}

				if (boxGun != null && Time.time > time) {
					time = Time.time + 1f;
					boxGun.OnStillBeOpen();
				}

				yield return true;
			}

			// Runs right after the loop exits, after isGuyTake has already handed the box
			// reference over.
			boxGun = null;
		}

		IEnumerator<bool> StTake ()
		{
			while (true) {
				yield return true;
			}
		}
		
		IEnumerator<bool> StDisappear ()
		{
			GameObject disappear = null;

			if (disappearObject != null) {
				disappear = PoolManager.Instance.Pull(disappearObject, transform.position, transform.rotation);
			}


			FirstAddGun fg = GetComponent<FirstAddGun>();

			// A FirstAddGun component takes over removal; otherwise the pickup goes back to the
			// pool.
			if(fg != null)
			{
				fg.OnTake(this);
			}else{
				PoolManager.Instance.Push(gameObject);
			}

			float time = Time.time + TIME_WAIT_FOR_DESTROY;
			
			do{
				yield return true;
			}while(Time.time < time);

			if(disappear != null)
				PoolManager.Instance.Push(disappear);

			// Stays in this loop until another state is set.
			while(true)
				{
				yield return true;
			}
		}
	}
}
