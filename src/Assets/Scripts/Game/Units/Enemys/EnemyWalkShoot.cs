/*
 * Drives a ground enemy through a state machine of idle, walk, fall, shoot, wait and hit-reaction
 * coroutines. Each state runs once per Update, checks its exits in a fixed priority order and
 * hands control on with state.SetState. Awake gathers the left and right muzzle points, Start
 * enters StIdle, and Update steps the machine unless paused. OnHit leaves an "on hit" marker and
 * the HitMessage in the state's storage for Idle or Walk to pick up later. Shooting is split
 * between EventShoot, which spawns the bullets and muzzle effect, and EventEndShootAnim, which
 * lets StShoot move on.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.State;
using Calretro.Game.Units.Enemys;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Hit;
using Calretro.Game.Units.Bullets;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyWalkShoot : EnemyWalkAndAbove
	{

		/// <summary>
		/// prefab bullet
		/// </summary>
		public GameObject bullet;

		/// <summary>
		/// time to display the effect of the shot
		/// </summary>
		[Tooltip ("time to display the effect of the shot")]
		public float shootViewTime = 0.5f;

		/// <summary>
		/// Set by EventEndShootAnim and cleared on each entry to StShoot. StShoot waits for it
		/// before moving to StWaitForShoot.
		/// </summary>
		private bool isEndShootAnim;
		private EnemySoundFX soundFx;

		/// <summary>
		/// Muzzle points for each facing, filled once in Awake. ShootView fires one bullet per
		/// point of the current facing.
		/// </summary>
		private LinkedList<Transform> shootLeft = new LinkedList<Transform>();
		private LinkedList<Transform> shootRight = new LinkedList<Transform>();

		protected State.States state;

	    public override void Awake()
	    {
	        base.Awake();

            soundFx = GetComponent<EnemySoundFX>();

            // Only direct children of shootPoints named exactly left or right are kept, in
            // hierarchy order. Without that child both lists stay empty and a shot spawns no
            // bullets.
            var points = tme.FindChild("shootPoints");

            if (points)
            {
                foreach (Transform at in points)
                {
                    if (at.name == "left")
                        shootLeft.AddLast(at);
                    else if (at.name == "right")
                        shootRight.AddLast(at);
                }
            }
	    }

        public override void Start ()
		{
			base.Start ();

			// Until this runs, state is null and Update's check skips stepping.
			state = new State.States(StIdle);
		}

		public virtual void Update ()
		{
			if (pause)
				return;

			if (state)
				state.Update();
		}

		public override void OnHit (HitMessage hitMsg)
		{
			base.OnHit (hitMsg);

			// Hits without a ParentSender are not recorded, because StSomebodyHitMe reads
			// hit.ParentSender to face the attacker.
			if (hitMsg != null && hitMsg.ParentSender != null)
			{
				state.SetMarkerBool ("on hit");
				state.SetStorage ("on hit", hitMsg);
			}
		}

		/// <summary>
		/// Drops any hit recorded before the shot began, so that hit cannot later send Idle or Walk
		/// into StSomebodyHitMe.
		/// </summary>
		protected void CleanStorageAndMarker ()
		{
			state.CleanUnitInStorage ("on hit");
			state.CleanUnitMarker ("on hit");
		}

		IEnumerator ShootView ()
		{
            // Facing left (Direction.x < 0) uses the left points; zero or positive x uses the
            // right ones.
            LinkedList<Transform> shootPoints = Direction.x < 0 ? shootLeft : shootRight;

            // create bullet
            GameObject newBullet = null;
            BulletBase iBullet = null;
            foreach (var shootPoint in shootPoints)
            {
                // Each bullet is rotated from Direction to Direction turned by the point's
                // rotation, so an angled point fires an angled shot. The point's own object is
                // then shown as the muzzle effect.
                newBullet = PoolManager.Instance.Pull(bullet, shootPoint.position, 
                    Quaternion.FromToRotation(Direction, shootPoint.rotation * Direction));

                iBullet = newBullet.GetComponent<BulletBase>();
                iBullet.Direction = Direction;

                iBullet.RotateToDirectionMove = shootPoint.rotation * Direction;

                shootPoint.gameObject.SetActive(true);
            }

            // waiting
            yield return new WaitForSeconds(shootViewTime);

            // After shootViewTime seconds, every point of this facing is hidden again.
            foreach (var shootPoint in shootPoints)
            {
                shootPoint.gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Runs ShootView on the PoolManager, so the muzzle effect is still hidden if this enemy is
		/// disabled meanwhile. Coroutines started on a disabled object stop. The attack sound plays
		/// only when an EnemySoundFX is attached.
		/// </summary>
		public void EventShoot()
		{
			// display effect shoot
			PoolManager.Instance.StartCoroutine(ShootView());

            // sound effects
            if (soundFx != null)
            {
                soundFx.PlayFx(EnemySoundFX.SoundType.attack);
            }
        }

		/// <summary>
		/// Lets StShoot finish. A call made outside StShoot stays set only until the next StShoot
		/// entry resets it.
		/// </summary>
		public void EventEndShootAnim()
		{
			isEndShootAnim = true;
		}

		/// <summary>
		/// A deadline in absolute Time.time, used by StIdle to start walking: now plus 2 plus
		/// Utils.RandomRange(2f, 10f). A draw of 3 at time 100 gives 105.
		/// </summary>
		public float RandomTimeToWalk
		{
			get { return 2 + Utils.RandomRange (2f, 10f) + Time.time; }
		}

		/// <summary>
		/// Same pattern with Utils.RandomRange(1f, 5f); StWalk uses it to go back to idle.
		/// </summary>
		public float RandomTimeToIdle
		{
			get { return 2 + Utils.RandomRange (1f, 5f) + Time.time; }
		}

		public float RandomTimeToTurn
		{
			get { return 2 + Utils.RandomRange (1f, 5) + Time.time; }
		}

		public float RandomWaitForShoot
		{
			// A deadline for the next shot: now plus 1 plus Utils.RandomRange(0f, 1f). A draw of
			// 0.4 puts it 1.4 seconds ahead.
			get { return Time.time + 1 + Utils.RandomRange (0f, 1f); }
		}

		/// <summary>
		/// Each SetAnimation method does nothing when no anim is assigned, and each is virtual so
		/// subclasses can replace the clip choice.
		/// </summary>
		public virtual void SetAnimationIdle ()
		{
			if (anim)
			{
				anim.SetAnimationClip ("idle");
			}
		}

		public virtual void SetAnimationWalk ()
		{
			if (anim)
			{
				anim.SetAnimationClip ("walk");
			}
		}

		public virtual void SetAnimationFall ()
		{
			if (anim)
			{
				anim.SetAnimationClip ("fall");
			}
		}

		public virtual void SetAnimationShoot ()
		{
			if (anim)
			{
				anim.SetAnimationClip ("shoot");
			}
		}


        public virtual void SetAnimationWaitForShot ()
        {
			if (anim)
			{
				anim.SetAnimationClip ("waitForShoot");
			}
		}

		public virtual void SetAnimationWaitForGuy ()
		{
			if (anim)
			{
				anim.SetAnimationClip ("waitForGuy");
			}
		}

		/// <summary>
		/// Each state first renames the first child of the txt child to the state's name, so that
		/// child must exist. It then loops once per frame. Idle stands still until, checked in this
		/// order, falling, running out of energy, the walk deadline, a detected target or a pending
		/// hit moves it on.
		/// </summary>
		protected virtual IEnumerator<bool> StIdle ()
		{
			tme.FindChild ("txt").GetChild (0).name = "idle";
			SetAnimationIdle ();

			float time = RandomTimeToWalk;

			while (true)
			{
				if (!IsGrounded)
				{
					state.SetState (StFall);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else if (Time.time > time)
				{
					state.SetState (StWalk);
					break;
				}
				else if (guyOnDetectionArea != null)
				{
					state.SetState (StShoot);
					break;
				}
				else if (state.GetMarkerBoolAndClean ("on hit"))
				{
					state.SetState (StSomebodyHitMe);
					break;
				}
				else
				{
					speedMove = 0;
					yield return true;
				}
			}
		}

		protected virtual IEnumerator<bool> StFall ()
		{
			tme.FindChild ("txt").GetChild (0).name = "fall";
			SetAnimationFall ();

			while (true)
			{
				if (IsGrounded)
				{
					state.SetState (StIdle);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else
				{
					yield return true;
				}
			}
		}

		/// <summary>
		/// Walk keeps one randomMoveSpeed sample for its whole run. While no exit fires, it turns
		/// toward any ground or unit in the obstacle zone before setting speed.
		/// </summary>
		protected virtual IEnumerator<bool> StWalk ()
		{
			tme.FindChild ("txt").GetChild (0).name = "walk";
			SetAnimationWalk ();

			float time = RandomTimeToIdle;
			float randomSpeed = randomMoveSpeed;

			GameObject groundObstacle = null;

			while (true)
			{
				if (!IsGrounded)
				{
					state.SetState (StFall);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else if (Time.time > time)
				{
					state.SetState (StIdle);
					break;
				}
				else if (guyOnDetectionArea != null)
				{
					state.SetState (StShoot);
					break;
				}
				else if (state.GetMarkerBoolAndClean ("on hit"))
				{
					state.SetState (StSomebodyHitMe);
					break;
				}
				else {

					// groundOrUnitsInObstacleZone is read once per frame, and the obstacle's
					// position is handed to TurnAroundToDirection.
					if (null != (groundObstacle = groundOrUnitsInObstacleZone))
					{
						TurnAroundToDirection (groundObstacle.transform.position);
					}

					speedMove = randomSpeed;
					yield return true;
				}
			}
		}


		/// <summary>
		/// DestroyMe is called once on entry. Afterwards the state never exits and only holds speed
		/// at zero.
		/// </summary>
		protected virtual IEnumerator<bool> StDestroy ()
		{
			DestroyMe();

			while (true) 
			{
				speedMove = 0f;
				yield return true;
			}
		}

		/// <summary>
		/// Shoot keeps facing the target and standing still until the shoot animation reports its
		/// end, then moves to StWaitForShoot. Losing the target first leads to StWaitLittleForGuy
		/// instead.
		/// </summary>
		protected virtual IEnumerator<bool> StShoot ()
		{
			tme.FindChild ("txt").GetChild (0).name = "shoot";

			SetAnimationShoot ();
			// Reset before the loop, so only an EventEndShootAnim during this shot ends it.
			isEndShootAnim = false;

			CleanStorageAndMarker ();

			while (true)
			{
				if (!IsGrounded)
				{
					state.SetState (StFall);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else if (guyOnDetectionArea == null)
				{
					state.SetState (StWaitLittleForGuy);
					break;
				}
				else if (isEndShootAnim)
				{
					state.SetState (StWaitForShoot);
					break;
				}
				else
				{
					DirectToGuy ();
					speedMove = 0f;
					yield return true;
				}
			}
		}

		protected virtual IEnumerator<bool> StWaitForShoot ()
		{
			tme.FindChild ("txt").GetChild (0).name = "wait for shot";

			SetAnimationWaitForShot ();

			// The pause between shots is one to two seconds, following RandomWaitForShoot's
			// formula.
			float time = RandomWaitForShoot;

			while (true)
			{
				if (!IsGrounded)
				{
					state.SetState (StFall);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else if (Time.time > time)
				{
					// agro
					if (guyOnDetectionArea != null) {

						state.SetState (StShoot);
					}
					else
					{
						state.SetState (StWaitLittleForGuy);
					}
					break;
				}
				else
				{
                    // Re-aims only when IsGuyInFront is false.
                    if (!IsGuyInFront)
                    {
                        DirectToGuy ();
                    }

                    speedMove = 0f;
					yield return true;
				}
			}
		}

		protected virtual IEnumerator<bool> StWaitLittleForGuy ()
		{
			tme.FindChild ("txt").GetChild (0).name = "wait little";

			SetAnimationWaitForGuy ();

			// After waitForTargetTime seconds, it shoots again if a target is detected, and
			// otherwise goes back to idle.
			float waitForGuy = waitForTargetTime + Time.time;

			while (true)
			{
				if (!IsGrounded)
				{
					state.SetState (StFall);
					break;
				}
				else if (!IsEnergy)
				{
					state.SetState (StDestroy);
					break;
				}
				else if (Time.time > waitForGuy) {

					// agro
					if (guyOnDetectionArea != null) {

						state.SetState (StShoot);
					}
					else
					{
						state.SetState (StIdle);
					}
					break;
				}
				else
				{
					speedMove = 0f;
					yield return true;
				}
			}
		}

		/// <summary>
		/// OnHit sets the marker together with the stored HitMessage, so the cast finds one here.
		/// The enemy turns toward the sender and waits one frame. It then picks Idle when
		/// Utils.RandomRange(0, 5) is below 2, and Walk otherwise.
		/// </summary>
		protected virtual IEnumerator<bool> StSomebodyHitMe ()
		{
			tme.FindChild ("txt").GetChild (0).name = "somebody hit me";

			HitMessage hit = (HitMessage)state.GetStorageAndClean ("on hit");

			Direction = hit.ParentSender.transform.position - tme.position;

			// wait
			yield return true;

			// random
			// select idle or walk
			if (Utils.RandomRange(0, 5) < 2)
			{
				state.SetState (StIdle);
			}
			else
			{
				state.SetState (StWalk);
			}
		}
	}
}
