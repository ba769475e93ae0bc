/*
 * Extends the chainsaw walker with a jump over obstacles and tracking of an attack in progress.
 * The saw side is set only through OnShowSaw, since this class's ActiveSawSide setter discards
 * writes. OnHideSaw turns the saw off and ends the attack that SetAnimationAttack began. JumpEye,
 * found in Start, tells whether the path ahead is clear to jump, JumpOverObstacle gives the upward
 * push, and SetAnimationFall shows the jump clip and a forward drift while the body is still
 * rising.
 */
using UnityEngine;
using Calretro.Game.Units.Enemys;

namespace Calretro.Game.Units.Enemys.Thug
{
	public class EnemyThug : EnemyWalkChainsaw 
	{
        public static readonly float JUMP_X = 0.3f;
        public float jumpVerticalSpeed = 5f;

        public virtual bool isAttackContinues { get; private set; }
        public JumpEye jumpEye { get; private set; }

        public bool isCanJump
        {
            get { return jumpEye.isCanJump; }
        }

        /// <summary>
        /// Writes through this property are ignored; OnShowSaw writes the base property directly.
        /// </summary>
        protected override Vector2 ActiveSawSide
        {
            set
            {
            }
        }

        private EnemySoundFX soundFx;

        public void OnShowSaw ()
        {
            base.ActiveSawSide = Direction;

            // sound effects
            if (soundFx != null)
            {
                soundFx.PlayFx(EnemySoundFX.SoundType.attack);
            }
        }

		public void OnHideSaw ()
		{
			SawInactive ();
            isAttackContinues = false;
		}

        public override void Awake()
        {
            base.Awake();
            soundFx = GetComponent<EnemySoundFX>();
            isAttackContinues = false;
        }

        public override void Start ()
		{
            base.Start();

            // Needs a child jump_eye with a JumpEye, and isCanJump cannot be read before this
            // runs.
            jumpEye = transform.FindChild("jump_eye").GetComponent<JumpEye>();
        }

        public virtual void JumpOverObstacle ()
        {
            // if obstacle can jump
            if (IsGrounded)
            {                
                // Only vertical, (0, 5) by default; the forward motion comes from
                // SetAnimationFall.
                jumpVelocity = new Vector2(0, 1) * jumpVerticalSpeed;
            }
        }

        public override void SetAnimationAttack()
        {
            base.SetAnimationAttack();
            isAttackContinues = true;
        }

        public virtual void SetAnimationWaitLittle ()
        {
			if (anim)
			{
				anim.SetAnimationClip ("wait_little");
                lastState = EnemyAnimStates.waitLittle;
			}

            // Stops movement even when no anim is assigned.
            speedMove = 0f;
        }

        public virtual void SetAnimationJump ()
        {
			if (anim)
			{
				anim.SetAnimationClip ("jump");
                lastState = EnemyAnimStates.jump;
            }
        }

        public override void SetAnimationFall()
        {
            // Below 0.1 upward speed the thug counts as falling. A faster rise shows the jump
            // clip, turns toward a detected target horizontally, and sets speed to JUMP_X ×
            // jumpVerticalSpeed, which is 0.3 × 5 = 1.5 by default.
            if (body.velocity.y < 0.1f)
            {
                base.SetAnimationFall();
            }
            else
            {
                SetAnimationJump();

                if (guyOnDetectionArea != null)
                {
                    Direction = new Vector3(guyOnDetectionArea.position.x - tme.position.x < 0f ? -1f : 1f, 0f, 0f);
                }
                speedMove = JUMP_X * jumpVerticalSpeed;
            }
        }
	}
}
