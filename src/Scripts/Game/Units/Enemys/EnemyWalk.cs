/*
 * Base class for walking enemies, rebuilt on every physics step. FixedUpdate checks the ground at
 * the two foot children. While grounded it zeroes vertical velocity and gravity; when airborne it
 * restores the gravity scale saved in Awake. It then box-casts ahead along Direction for
 * ground-like or unit layers. If something is hit, horizontal motion stops; otherwise the unit
 * moves at speedMove times Direction.x. A one-shot jumpVelocity can replace the result. Subclass
 * states only set speedMove and Direction, and Awake must run first because it caches the
 * transform, feet, gravity and animator.
 */
using UnityEngine;
using Calretro.Game.Anim;
using Calretro.Game.Unit;

namespace Calretro.Game.Units.Enemys
{
    public abstract class EnemyWalk : EnemyTargets
    {
        #region public properties
        /// <summary>
        /// Passed to CheckGround as the probe distance from each foot.
        /// </summary>
        [Tooltip("radius for ground ray")]
        public float footDistance = 0.5f;

        public float moveSpeed = 0.5f;
        public float waitForTargetTime = 2.0f;
        /// <summary>
        /// When true, randomMoveSpeed and the above-area speed get a random spread instead of the
        /// exact configured value.
        /// </summary>
        public bool isRandomlyMoveSpeed = true;
        #endregion

        #region protected variables
        /// <summary>
        /// Speed magnitude that FixedUpdate multiplies by Direction.x; states set it every tick,
        /// and the turn helpers zero it.
        /// </summary>
        protected float speedMove;
        protected Vector2 currentVelocity;
        protected AnimSprite anim;
        protected Transform _sprite;
        #endregion

        #region private variables
        /// <summary>
        /// Captured in Awake before FixedUpdate can zero gravityScale, so leaving the ground can
        /// restore the original value.
        /// </summary>
        private float saveGravityScale;
        private Transform footLeft;
        private Transform footRight;
        /// <summary>
        /// Result of the last obstacle box cast, refreshed every FixedUpdate; null means nothing
        /// was found ahead.
        /// </summary>
        private GameObject currentObstacleUnit;
        #endregion

        #region properties
        public override bool pause
        {
            get 
            {
                return base.pause;
            }
            set
            {
                // Sleeping the body stops physics from moving a paused unit, since FixedUpdate
                // returns early and no longer writes velocity.
                if(value) body.Sleep();
                else body.WakeUp();
                base.pause = value;
            }
        }

        public override Vector3 Direction
        {
            get
            {
                return base.Direction;
            }
            set 
            {
                // A value with the same horizontal sign as the current one is ignored, so the
                // sprite flips only on a real turn: from (-1,0), setting (-0.3,0) does nothing,
                // while (2,0) is stored and the sprite faces right.
                if(base.Direction.x < 0.0f && value.x < 0.0f || base.Direction.x > 0.0f && value.x > 0.0f) return;
                base.Direction = value;
                SpriteScale = value;
            }
        }

        public virtual GameObject groundOrUnitsInObstacleZone { get { return currentObstacleUnit; } }
        #endregion

        #region protected properties
        private Vector2 _jumpVelocity = Vector2.zero;

        protected virtual Vector3 SpriteScale
        {
            set
            {
                Sprite.localScale = (value.x < 0.0f) ? SPRITE_SCALE_LEFT : SPRITE_SCALE_RIGHT;
            }
        }
        protected virtual Transform Sprite
        {
            get
            {
                // Looks up the child named "sprite" on first use and caches it in _sprite.
                return _sprite ? _sprite : _sprite = transform.FindChild("sprite");
            }
        }

        GameObject obstacleZoneUnit
        {
            get
            {
                // The box starts half a zone width behind obstaclePosition and sweeps one zone
                // width forward. With size.x 1 and Direction.x 1, h is -0.5, so the sweep covers
                // from 0.5 behind to 0.5 ahead.
                float h = obstacleZone.size.x * (-0.5f * Direction.x);
                float x = Mathf.Abs(obstacleZone.size.x);
                Vector2 pos = obstaclePosition + new Vector2(h, 0.0f);
                // The first hit on any of the ground, unit or walk-driver layers becomes the
                // obstacle.
                RaycastHit2D hit = Physics2D.BoxCast(pos, obstacleZone.size * 0.5f, 0.0f, Direction, x, LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_WALK_DRIVER | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
                if(hit.collider) return hit.collider.gameObject;
                return null;
            }
        }

        protected virtual Vector2 jumpVelocity
        {
            get
            {
                // Reading the value clears it, so a jump that is set applies to a single
                // FixedUpdate only.
                var res = _jumpVelocity;
                _jumpVelocity = Vector2.zero;
                return res;
            }
            set
            {
                _jumpVelocity = value;
            }
        }

        public virtual bool isGroundOrUnitInObstacleZone
        {
            get 
            {
                return currentObstacleUnit != null;
            }
        }

        public virtual bool isDestroyableObstacleUnit
        {
            get
            {
                if(currentObstacleUnit != null)
                {
                    int layer = currentObstacleUnit.layer;
                    // True for any hit outside the three ground-like layers, for example a unit.
                    return 
                        layer != LayersManager.LAYER_INDEX_GROUND && 
                        layer != LayersManager.LAYER_INDEX_WALK_DRIVER && 
                        layer != LayersManager.LAYER_INDEX_GROUND_NO_EDGE;
                }
                return false;
            }
        }

        public virtual bool isGroundInObstacleUnit
        {
            get
            {
                if(currentObstacleUnit != null) return currentObstacleUnit.layer == LayersManager.LAYER_INDEX_GROUND || currentObstacleUnit.layer == LayersManager.LAYER_INDEX_GROUND_NO_EDGE;
                return false;
            }
        }

        public float randomMoveSpeed
        {
            get
            {
                // Spreads the speed by up to 10%: with moveSpeed 0.5 and a draw of 0.02, the
                // result is 0.52.
                return isRandomlyMoveSpeed ? Utils.RandomRange(-moveSpeed * 0.1f, moveSpeed * 0.1f) + moveSpeed : moveSpeed;
            }
        }

        public int randomWalkOrIdle
        {
            get
            {
                return Utils.RandomRange(0, 2);
            }
        }

        public float randomTimeForWalkOrIdle
        {
            get
            {
                // Scales a draw between 0.25 and 1.0 by four, so a draw of 0.5 gives 2.
                return 4 * (Utils.RandomRange(0.25f, 1.0f));
            }
        }
        #endregion

        #region public methods
        public virtual void OnValidate()
        {
            // The sprite faces opposite to its x scale; if it already agrees with Direction
            // nothing changes, otherwise the scale is set from the serialized direction.
            float x = Sprite.localScale.x * -1.0f;
            float directionX = Direction.x;
            if(x < 0.0f && directionX < 0.0f || x > 0.0f && directionX > 0.0f) return;
            SpriteScale = (direction == UnitBase.SideDirect.left) ? Vector3.left : Vector3.right;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Clears the grounded flag so a re-enabled unit does not keep the state it had before
            // it was disabled.
            IsGrounded = false;
        }
        #endregion

        #region game logic
        public override void Awake()
        {
            base.Awake();
            saveGravityScale = body.gravityScale;
            tme = transform;
            footLeft = tme.FindChild("footLeft");
            footRight = tme.FindChild("footRight");
            anim = GetComponent<AnimSprite>();
        }

        public virtual void FixedUpdate()
        {
            if(pause) return;

            Vector2 pos = tme.position;
            currentVelocity = velocity;

            // Both foot local positions are read on every step, so both foot children must exist.
            IsGrounded = CheckGround(pos, footLeft.localPosition, footRight.localPosition, footDistance);
             
            if(IsGrounded)
            {
                // While grounded, the body holds its height because neither gravity nor a leftover
                // downward velocity pulls it.
                currentVelocity.y = 0.0f;
                body.gravityScale = 0.0f;
            }
            else
            {
                body.gravityScale = saveGravityScale;
            }

            // An obstacle only stops horizontal motion here; turning away from it is left to state
            // code.
            currentObstacleUnit = obstacleZoneUnit;
            if(currentObstacleUnit == null)
            {
                currentVelocity.x = speedMove * Direction.x;
            }
            else
            {
                currentVelocity.x = 0.0f;
            }

            // The value is read once because the getter clears it. Only an upward jump above 0.01
            // overrides the computed velocity, and a non-positive jump is discarded.
            Vector2 jmpVel = jumpVelocity;
            if(jmpVel.y > 0.01f) velocity = jmpVel;
            else velocity = currentVelocity;
        }

        public virtual void TurnAround()
        {
            Direction = (Direction.x < 0.0f) ? Vector3.right : Vector3.left;
            // A state has to set speedMove again after the turn.
            speedMove = 0.0f;
        }

        public virtual void TurnAroundFromObstacle()
        {
            // Faces away from the obstacle: if it lies to the right (own x minus its x is below
            // zero), the unit faces left.
            if(currentObstacleUnit != null) Direction = (tme.position.x - currentObstacleUnit.transform.position.x < 0.0f) ? Vector3.left : Vector3.right;
        }

        public virtual void TurnAroundToDirection(Vector2 position)
        {
            speedMove = 0.0f;
            // Faces away from the point: standing at x 2 with the point at 5 gives -3, so the unit
            // faces left.
            Direction = (tme.position.x - position.x < 0.0f) ? Vector3.left : Vector3.right;
        }
        #endregion

    }
}
