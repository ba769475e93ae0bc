/*
 * Turns the shooting enemy into a thrower. StateShoot plays the throw clip and waits while isShoot
 * is set, and EventShoot launches the bullet by setting a Rigidbody2D velocity. That velocity is
 * either a ballistic arc to the Player-tagged object or a fixed speed along the arm.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Unit;
using Calretro.Game.Anim;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyShootThrow : EnemyShoot
	{
		/// <summary>throw with a static speed instead of aiming at the guy</summary>
		public bool staticThrow;
		/// <summary>static speed for static throw mode</summary>
		[Tooltip("alway throw with the same speed")]
		public float staticThrowSpeed = 2;
		
		private AnimSprite anims;

		public override void OnDrawGizmos ()
		{
			base.OnDrawGizmos ();
			
			Transform armTransform = transform.FindChild("arm");
			Transform shootpoint = armTransform.FindChild("point");
			Gizmos.color = Color.green;
			Gizmos.DrawCube(shootpoint.position, Vector3.one * 0.1f);
		}

		/// <summary>
		/// Performs the throw and the attack sound. StateShoot never calls Shoot itself, so until
		/// this runs isShoot stays true and the enemy stays in StateShoot.
		/// </summary>
		public void EventShoot()
		{
			Shoot(shootPoint.position, ShootPointDirection);

			if(soundFx != null) soundFx.PlayFx(EnemySoundFX.SoundType.attack);
		}

		public override void Awake ()
		{
			anims = GetComponent<AnimSprite>();	
			base.Awake();
		}
		
		/// <summary>Throws a bullet toward the guy, or with the static speed</summary>
		protected override void Shoot(Vector3 position, Vector3 direction)
		{
			GameObject guyObj = GameObject.FindWithTag("Player");
			GameObject instance = PoolManager.Instance.Pull(bullet, position , Quaternion.identity);
			Rigidbody2D bulletBody = instance.GetComponent<Rigidbody2D>();
			bulletBody.WakeUp();

			if(!staticThrow)
			{
				if(guyObj != null)
				{
					Vector2 origin = position;
					Vector2 target = guyObj.transform.position;
					bulletBody.velocity = Utils.BallisticVel(origin, target, Utils.BallisticAngle(origin, target), bulletBody.gravityScale);
				}
				else
				{
					// With no Player-tagged object, the pooled bullet goes straight back and
					// isShoot is cleared so StateShoot can finish.
					PoolManager.Instance.Push(instance);
					isShoot = false;
					return;
				}
			}

			else
			{
				bulletBody.velocity = ShootPointDirection.normalized * staticThrowSpeed;
			}
			// Spin follows the facing: a Direction.x of 1 gives -1000 degrees per second.
			bulletBody.angularVelocity = Direction.x * -1000;
			StartCoroutine(ShowmeObject());
		}

		protected override IEnumerator ShowmeObject()
		{
			showmeShoot.SetActive(true);
			armSprite.enabled = false;
			yield return new WaitForSeconds(shootViewTime);
			showmeShoot.SetActive(false);
			armSprite.enabled = true;
			// Clearing the flag here ends the wait loop in StateShoot once the flash is over.
			isShoot = false;
		}

		private bool isShoot;

		protected override System.Collections.Generic.IEnumerator<bool> StateShoot()
		{
			TurnToGuy();
			anims.SetAnimationClip("throw", 0);
			currentShotTime = ResetShootTime;
			isShoot = true;
			do
			{
				yield return true;
			}
			while (isShoot);

			anims.SetAnimationClip("idle", 0);
			if(guyOnDetectionArea)
				state.SetState(StateSeeGuy);	
			else state.SetState(StateIdle);	

		}
	}
}
