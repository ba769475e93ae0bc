/*
 * An enemy that walks while carrying two chainsaw child objects, one for each facing side, and
 * switches between idle, walk, slow walk, fall and attack animations. Each SetAnimation method
 * plays a clip, records it in lastState when an animator exists, and may change speedMove. The
 * walk methods read lastState to decide whether to reset the speed. Start hides both saws until
 * OnActiveSaw shows the one for the current Direction, and later sprite flips carry a visible saw
 * to the new side.
 */
using UnityEngine;
using Calretro.Game.Behavior;

namespace Calretro.Game.Units.Enemys
{
    public class EnemyWalkChainsaw : EnemyWalkAndAbove
    {
        #region protected properties
        protected EnemyAnimStates lastState;
        protected override Vector3 SpriteScale
        {
            set
            {
                base.SpriteScale = value;
                // Only re-sides the saw when one is already shown, so flipping the sprite never
                // reveals a hidden saw; a negative scale x, such as -1, selects the left saw.
                if(SawLeft.activeSelf || SawRight.activeSelf) ActiveSawSide = value;
            }
        }
        protected GameObject SawLeft
        {
            get
            {
                // Finds the child on first access and caches it; Unity's object truth test repeats
                // the lookup if the cached object was destroyed.
                return _sawLeft ? _sawLeft : _sawLeft = transform.FindChild("sawLeft").gameObject;
            }
        }
        protected GameObject SawRight
        {
            get
            {
                return _sawRight ? _sawRight : _sawRight = transform.FindChild("sawRight").gameObject;
            }
        }
        protected virtual Vector2 ActiveSawSide
        {
            set
            {
                // Zero x counts as left, so every assignment leaves exactly one saw active.
                if(value.x <= 0)
                {
                    SawLeft.SetActive(true);
                    SawRight.SetActive(false);
                }
                else
                {
                    SawLeft.SetActive(false);
                    SawRight.SetActive(true);
                }
            }
        }
        #endregion

        #region private properties
        GameObject _sawLeft, _sawRight;
        #endregion

        #region debug 
        public override void OnDrawGizmos()
        {
            base.OnDrawGizmos();

            Gizmos.color = Color.cyan;
            // The above areas are stored relative to the enemy, so they are offset by its
            // position.
            Gizmos.DrawWireCube(transform.position + (Vector3)aboveArea.center, aboveArea.size);
            Gizmos.DrawWireCube(transform.position + (Vector3)aboveAreaSecond.center, aboveAreaSecond.size);
        }
        #endregion

        #region public methods
        public virtual void OnActiveSaw()
        {
            ActiveSawSide = Direction;
        }
        #endregion

        #region overrides
        public override void Start()
        {
            base.Start();
            SawInactive();
        }
        #endregion

        #region public methods
        public void SawInactive()
        {
            SawLeft.SetActive(false);
            SawRight.SetActive(false);
        }

        public virtual void SetAnimationIdle()
        {
            if(anim)
            {
                anim.SetAnimationClip("idle");
                lastState = EnemyAnimStates.idle;
            }
            // Movement stops even when there is no animator.
            speedMove = 0;
        }

        public virtual void SetAnimationWalk()
        {
            // Keeps the current speed while already running, so repeated calls do not reset it.
            if(lastState != EnemyAnimStates.run)
            {
                speedMove = randomMoveSpeed;
            }

            if(anim)
            {
                anim.SetAnimationClip("walk");
                lastState = EnemyAnimStates.run;
            }
        }

        public virtual void SetAnimationWalkInAbove()
        {
            // Also resets when the speed is under 0.1 in magnitude, so an enemy that was stopped
            // still starts moving.
            if(lastState != EnemyAnimStates.walk || Mathf.Abs(speedMove) < 0.1f)
            {
                speedMove = randomMoveSpeedAbove;
            }

            if(anim)
            {
                anim.SetAnimationClip("walk_slow");
                lastState = EnemyAnimStates.walk;
            }
        }

        public virtual void SetAnimationFall()
        {
            if(anim)
            {
                anim.SetAnimationClip("fall");
                lastState = EnemyAnimStates.fall;
            }
        }

        public virtual void SetAnimationAttack()
        {
            if(anim)
            {
                anim.SetAnimationClip("attack");
                lastState = EnemyAnimStates.attack;
            }
            speedMove = 0;
        }
        #endregion
    }
}
