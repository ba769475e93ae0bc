/*
 * A runner enemy driven by a States machine whose steps are the IEnumerator<bool> state methods.
 * Update advances the machine. The states differ only in what they set: speedMove and Direction,
 * which EnemyWalk.FixedUpdate turns into motion. It idles until a player enters detection, then
 * picks a direction and runs, turning away from obstacles. Reaching a player switches the hit to
 * an explosion and destroys the unit, as does losing energy. isRunning lets it resume running
 * after a fall, and OnEnable restarts it in the idle state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.State;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Enemys
{
    // idiot that running and destroy
    public class EnemyWalkIdiot : EnemyWalk
    {

        #region public variable
        /// <summary>
        /// When set, meeting a player in the obstacle zone does not explode the unit; it keeps
        /// running.
        /// </summary>
        public bool dontHitGuy;
        /// <summary>
        /// When set, the unit ignores detected players and stays idle.
        /// </summary>
        public bool isDontMove;
        /// <summary>
        /// When set, the unit runs away from the detected player; otherwise it runs toward them.
        /// </summary>
        public bool isRunnOpposite;
        #endregion

        #region private variable
        /// <summary>
        /// Latched true on the first run and cleared only in OnEnable; StFall reads it to choose
        /// between running and idling.
        /// </summary>
        bool isRunning;
        States state;
        #endregion

        #region protected properties
        protected override Quaternion HitDirection
        {
            get
            {
                if(!changeZtoY) return base.HitDirection;
                // Facing left or straight along zero maps to HIT_DIRECTION_OYRIGHT, and facing
                // right maps to HIT_DIRECTION_OYLEFT.
                return (Direction.x <= 0) ? HIT_DIRECTION_OYRIGHT : HIT_DIRECTION_OYLEFT;
            }
        }
        #endregion

        #region game logic
        public override void Start()
        {
            base.Start();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            isRunning = false;
            // A fresh machine on every enable means a reused unit always starts idle.
            state = new States(StIdle);
        }

        public void Update()
        {
            if(pause) return;
            if(state) state.Update();
        }
        #endregion

        #region public methods
        public void HitGuy()
        {
            // Replaces the hit message with an explosion, so DestroyMe skips the directional
            // speed.
            hitMsg = new HitMessage().SetHit(HitType.Explosion);
        }

        public override void DestroyMe()
        {
            // Only a standard hit is given a speed along the current Direction.
            if(hitMsg.Hit == HitType.Standard) hitMsg.SetSpeed(Direction);
            base.DestroyMe();
        }
        #endregion

        #region private methods
        protected void SetAnimationIdle()
        {
            if(anim)
            {
                anim.SetAnimationClip("idle");
            }
        }

        protected void SetAnimationFall()
        {
            if(anim)
            {
                anim.SetAnimationClip("fall");
            }
        }

        protected void SetAnimationWalk()
        {
            if(anim)
            {
                anim.SetAnimationClip("walk");
            }
        }
        #endregion

        #region states
        protected virtual IEnumerator<bool> StIdle()
        {
            // The first child of the "txt" child is renamed to the state name; every state does
            // this on entry.
            tme.FindChild("txt").GetChild(0).name = "idle";

            SetAnimationIdle();

            while(true)
            {
                // Checks in priority order: falling first, then energy, then detection.
                if(!IsGrounded)
                {
                    state.SetState(StFall);
                    break;
                }
                else if(!IsEnergy)
                {
                    state.SetState(StDestroy);
                    break;
                }
                else if(!isDontMove && guyOnDetectionArea)
                {
                    Vector2 pos = guyOnDetectionArea.position;
                    if(isRunnOpposite)
                    {
                        // Player to the right makes own x minus theirs negative, so the unit faces
                        // left, away from them.
                        Direction = (tme.position.x - pos.x < 0) ? Vector3.left : Vector3.right;
                    }
                    else
                    {
                        Direction = (pos.x - tme.position.x < 0) ? Vector3.left : Vector3.right;
                    }                        
                    state.SetState(StRun);
                    isRunning = true;
                    break;
                }
                // The idle unit is held still on every tick.
                speedMove = 0;
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StFall()
        {
            tme.FindChild("txt").GetChild(0).name = "fall";

            SetAnimationFall();

            while(true)
            {
                if(IsGrounded)
                {
                    // After landing, the unit resumes running if it ever started, else it idles.
                    if(isRunning) state.SetState(StRun);
                    else state.SetState(StIdle);
                    break;
                }
                else if(!IsEnergy)
                {
                    state.SetState(StDestroy);
                    break;
                }
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StRun()
        {
            tme.FindChild("txt").GetChild(0).name = "walk";

            SetAnimationWalk();

            // The speed is drawn once per entry into this state and held for the whole run.
            float randomSpeed = randomMoveSpeed;
            GameObject groundObstacle = null;

            while(true)
            {
                if(!IsGrounded)
                {
                    state.SetState(StFall);
                    break;
                }
                else if(!IsEnergy)
                {
                    state.SetState(StDestroy);
                    break;
                }
                else if(!dontHitGuy && isGuyInObstacleZone) 
                {
                    HitGuy();
                    state.SetState(StDestroy);
                    break;
                }
                else if( (groundObstacle = groundOrUnitsInObstacleZone) != null)
                {
                    // TurnAroundToDirection zeroes speedMove, but the next line restores it before
                    // the tick ends.
                    TurnAroundToDirection(groundObstacle.transform.position);
                }

                speedMove = randomSpeed;
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StDestroy()
        {
            // Destroys the unit once, then keeps it still for as long as the machine keeps
            // ticking.
            DestroyMe();

            while(true)
            {
                speedMove = 0;
                yield return true;
            }
        }
        #endregion
    }
}
