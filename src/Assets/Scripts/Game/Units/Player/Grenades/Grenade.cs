/*
 * Tracks the player's grenade supply and throws grenades in step with the throw animation. A state
 * machine begun in Start runs StStart, StLoadThrows and StWait into StIdle. StIdle waits for throw
 * input while grenades remain, the feature is active, no gun is busy and the guy is not climbing.
 * StThrow spends one grenade on a set animation frame, StWait holds until the input is released,
 * and a death seen in StIdle resets the supply and waits for the guy to revive. Every count change
 * goes through currentThrowCount, which also updates the GUI.
 */
using System.Collections.Generic;
using Calretro.Game.Gui;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.Units.Bullets;
using UnityEngine;

namespace Calretro.Game.Units.Player.Grenades 
{
	/// <summary>
	/// Управляет кол-вом гранат
	/// </summary>
	public class Grenade : MonoBehaviour 
	{
		/// <summary>
		/// Prefab bullet
		/// </summary>
		public GameObject bullet;

		/// <summary>
		/// Speed bullet
		/// </summary>
		public float throwSpeed = 2f;

		/// <summary>
		/// Set vertical speed
		/// </summary>
		public float throwSpeedY = 0.5f;

		/// <summary>
		/// Hands with bomb
		/// </summary>
		public int cageThrow = 2;

		/// <summary>
		/// Heap throws
		/// </summary>
		public int throwCount = 3;

		States state;
		Transform pointLeft, pointRight;
		Guy guy;

		/// <summary>
		/// Является ли бросок?
		/// </summary>
		/// <value><c>true</c> is Throw; otherwise, <c>false</c>.</value>
		public bool isThrow { get { return state == new States.StateMethod(StThrow); } }

        /// <summary>
        /// is activated
        /// </summary>
        public bool isActive { get; set; }

		int _currentThrowCount;
		/// <summary>
		/// Writing also sends the value to the GUIManager, so Awake's zeroing clears the display
		/// too.
		/// </summary>
		public int currentThrowCount { get { return _currentThrowCount; } 
			
			private set {

				_currentThrowCount = value;
                uiGrenadeCount = value;
			}
		}

        /// <summary>
        /// Write-only, and does nothing when no GUIManager exists.
        /// </summary>
        private int uiGrenadeCount
        {
            set
            {
                if (GUIManager.instance != null)
                {
                    GUIManager.instance.SetGrenadeCount(guy, value);
                }
            }
        }

		public void OnTakeGreanades ()
		{
			OnTakeGrenades (throwCount);
		}

        /// <summary>
        /// add to inventory
        /// </summary>
        /// <param name="val"></param>
        public void OnTakeGrenades (int val)
        {
            // Replaces the count rather than adding to it, and turns the feature on.
            // OnTakeGreanades refills the count to throwCount.
            isActive = true;
			currentThrowCount = val;
        }

		public void Awake ()
		{
			pointLeft = transform.FindChild ("left");
			pointRight = transform.FindChild ("right");

            isActive = false;
            currentThrowCount = 0;
		}

		public void Start () 
		{
			guy = transform.parent.GetComponent<Guy> ();
			state = new States(StStart);
		}

		public void Update () 
		{
			if (state)
				state.Update ();
		}

		void ThrowGrenade ()
		{
			bool leftDir = guy.Direction.x < 0;
			Vector2 at = leftDir ? pointLeft.position : pointRight.position;
			GameObject go = PoolManager.Instance.Pull(bullet, at, Quaternion.identity);

			if (go != null) 
			{
				Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
				BulletBase b = go.GetComponent<BulletBase>();

				rb.WakeUp();

                // Velocity points toward the facing side plus a lift; facing right with the
                // defaults gives (2, 0.5). The spin is -1000 times Direction.x.
                rb.velocity = (leftDir ? Vector3.left : Vector3.right) * throwSpeed + Vector3.up * throwSpeedY;

				rb.angularVelocity = guy.Direction.x * -1000;

				b.WhoShoot = guy.gameObject;
			}
		}

        /// <summary>
        /// With the grenade upgrade unlocked, the supply refills to throwCount. Otherwise grenades
        /// are switched off and emptied until picked up again.
        /// </summary>
        void ResetWhenGuyDie ()
        {
            // wait upgrade
            if (UnlockKnifeAndGrenade.instance != null && UnlockKnifeAndGrenade.instance.isGrenade)
            {
                currentThrowCount = throwCount;
            }
            else
            {
                isActive = false;
                currentThrowCount = 0;
            }
        }

        /// <summary>
        /// Takes isActive from the upgrade when one exists, waits a frame, then enters
        /// StLoadThrows.
        /// </summary>
        IEnumerator<bool> StStart ()
        {
            
            if (UnlockKnifeAndGrenade.instance != null)
            {
                isActive = UnlockKnifeAndGrenade.instance.isGrenade;
            }

			yield return true;
			state.SetState (StLoadThrows);
		}

		IEnumerator<bool> StIdle ()
		{
			Guns.TwoManager gunsManager = guy.mgGuns;
			while (true)
			{
				// When the guns manager is already throwing, this goes to StWait instead of
				// throwing.
				if (currentThrowCount > 0 && isActive && gunsManager.anyActiveCount < 1 && guy.IsControlThrow && !guy.IsClimb)
				{
					// if throw inprogress
					if (gunsManager.isThrowingNow)
					{
						state.SetState(StWait);
					}
					else
					{
						state.SetState(StThrow);
					}
					break;
				}
                else if (guy.isDie)
                {
                    // reset all functions
                    ResetWhenGuyDie();
                    state.SetState(StLoadThrows);
                    break;
                }
				else
				{
					yield return true;
				}
			}
		}

		IEnumerator<bool> StThrow ()
		{
			// oneHit limits the throw to one grenade even while the animation stays on frame
			// cageThrow over several updates. The state leaves only once the guy_granade clip
			// ends.
			bool oneHit = false;
			while (true)
			{
				if (guy.mgAnims.CurrentClipName == "guy_granade" && guy.mgAnims.isEndAnimation)
				{
					state.SetState(StWait);
					break;
				}
				else
				{
					int currentAnimationCage = guy.mgAnims.CurrentClipIndex;
					if (!oneHit && guy.mgAnims.CurrentClipName == "guy_granade" && currentAnimationCage == cageThrow)
					{
						oneHit = true;
						currentThrowCount--;
						ThrowGrenade();
					}
					yield return true;
				}
			}
		}

		IEnumerator<bool> StWait ()
		{
			// Blocks while the guy is dead or the throw input is still held, so a held input
			// throws only once.
			while (guy.isDie || guy.IsControlThrow)
			{
				yield return true;
			}

			state.SetState(StIdle);
		}

        /// <summary>
        /// Always yields at least one frame, then keeps yielding until the guy is alive, and then
        /// hands over to StWait.
        /// </summary>
        IEnumerator<bool> StLoadThrows ()
        {
            // wait ready unit
            do
            {
                yield return true;
            } while (guy.isDie);

                state.SetState(StWait);
        }
	}
}
