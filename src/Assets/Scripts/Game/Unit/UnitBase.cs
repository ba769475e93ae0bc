/*
 * Base for physics-driven units on a Rigidbody2D. CheckGround casts a ray down from each foot,
 * records which box or edge collider and which elevator Box lie underneath, and snaps the unit
 * onto the surface. The velocity setter then uses that record to cap falling speed, carry the unit
 * with an elevator and bend movement along sloped ground. The class also converts between
 * rigidbody velocity and per-step transform offsets, handles activation and registration with the
 * pause manager, and shows pooled or instantiated death effects.
 */
using UnityEngine;
using Calretro.Game.Hit;
using Calretro.Game.State;
using System.Collections;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Singleton;
using System;

namespace Calretro.Game.Unit
{
    public abstract class UnitBase : MonoBehaviour, IUnitRoot
    {
        public static readonly float MAX_SPEED = 18.0f;

        /// <summary>
        /// The two factors are reciprocals (1 / 50.2 ≈ 0.01992032), so converting a velocity of 10
        /// to an offset gives about 0.1992, and converting back gives about 10.
        /// </summary>
        public static readonly float FORCE_PROPORTIONAL = 50.2f;
        protected static readonly float BODY_SPEED_PROPORTION = 0.01992032f;

        public enum SideDirect { left = -1, right = 1 }
        public SideDirect direction = SideDirect.left;

        /// <summary>
        /// Hit rotations per side: a half turn about Y for left and none for right.
        /// </summary>
        protected static readonly Quaternion HIT_DIRECTION_OYLEFT = Quaternion.AngleAxis(180, Vector3.up);
        protected static readonly Quaternion HIT_DIRECTION_OYRIGHT = Quaternion.identity;

        protected Transform tme;
        
        public virtual Vector3 Direction
        {
            get { return Vector3.right * (int)direction; }
            // Only the sign of x matters, and zero counts as right.
            set { direction = value.x < 0f ? SideDirect.left : SideDirect.right; }
        }

        public virtual bool pause { get; set; }
        public Rigidbody2D body { get; protected set; }
        protected virtual Vector2 velocity
        {
            get { return body.velocity; }
            set
            {
                // Caps falling speed at 18; upward speed is not limited.
                if (value.y < -MAX_SPEED)
                    value.y = -MAX_SPEED;

                // While grounded on an elevator, the elevator's horizontal motion is added, and
                // its vertical motion is added only while it moves down.
                if (_lift != null && IsGrounded)
                {
                    value.x += ConvertTransformOffsetToVelocity(_lift.elevatorVelocity.x);
                    if (_lift.elevatorVelocity.y < 0f)                    
                        value.y += ConvertTransformOffsetToVelocity(_lift.elevatorVelocity.y);
                }

                // The axis is the ground direction along the horizontal motion with x made
                // non-negative, so its y sign tells whether the surface slopes down or up ahead.
                // It only matters when the unit is not rising faster than 0.1 and the last ground
                // check recorded a box or edge collider.
                Vector2 axisCollisionRotate = GroundAdjustToRotateSurface(lastHitPoint, value);
                if (value.y <= 0.1f) {
                    if (groundBox != null || groundEdge != null)
                    {
                        // Downhill: x is scaled first and the magnitude then uses the scaled x, so
                        // axis (0.8, -0.6) with velocity (10, 0) gives x 8 and y -4.8.
                        if (axisCollisionRotate.y < 0f)
                        {
                            value.x *= axisCollisionRotate.x;
                            value.y = value.magnitude * axisCollisionRotate.y;
                        }
                        else
                        if (axisCollisionRotate.y > 0f)
                        {
                            // Uphill: velocity is kept as is, and the transform moves in local
                            // space by -0.1 × speed × axis.x and 1.2 × speed × axis.y, converted
                            // to offsets.
                            tme.Translate(new Vector2(ConvertVelocityToTransformOffset(value.magnitude * axisCollisionRotate.x * -0.1f), ConvertVelocityToTransformOffset(value.magnitude * axisCollisionRotate.y * 1.2f)));
                        }
                    }
                }


                body.velocity = value;
                
            }
        }
        protected bool enabledAllCollisions
        {
            set
            {
                // Affects every Collider2D on this GameObject, not those on its children.
                var colls = GetComponents<Collider2D>();
                for (int i = 0; i < colls.Length; i++)
                {
                    colls[i].enabled = value;
                }
            }
        }

        private Box _lift;
        /// <summary>
        /// Keeps the hit rigidbody only when it carries a Box flagged as an elevator; any other
        /// rigidbody, or null, clears the lift.
        /// </summary>
        private Rigidbody2D lift { set {
                if (_lift != null)
                {
                    _lift = null;
                }
                if (value != null)
                {
                    Box box = value.GetComponent<Box>();
                    if (box != null && box.isElevator)
                    {
                        _lift = box;
                    }
                }
            } }

        public virtual bool IsMoved { get { return false; } }
        public virtual bool IsGrounded { get; protected set; }
        public bool IsActive { get; protected set; }

        private Vector2 lastHitPoint = Vector2.zero;


        #region Interface Methods
        public virtual void OnHit(HitMessage hitMsg) { }
        public virtual void OnInstantKill(HitMessage hitMsg) { }
        /// <summary>
        /// Undoes DestroyMe by reactivating the object, its colliders and IsActive.
        /// </summary>
        public virtual void OnResurrection() { gameObject.SetActive(true); enabledAllCollisions = true; IsActive = true; }
        public virtual void OnTeleported() { }
        #endregion
        #region Enable, Disable, Destroy
        public virtual void Awake() { tme = transform; body = GetComponent<Rigidbody2D>(); }
        public virtual void Start() { IsActive = true; 
            // Registration is skipped when no pause manager instance exists.
            if (SingleTemp<UnitPauseManager>.instance != null)
            {
                SingleTemp<UnitPauseManager>.instance.OnNewUnit(this);
            }
        }
        public virtual void DestroyMe() { IsActive = false; enabledAllCollisions = false; gameObject.SetActive(false); }
        #endregion

        private void CheckThrowSide(Transform t, HitDie hit)
        {
            // Without a hit message the side children are left as they are. Otherwise a negative x
            // speed shows "_leftside", a zero or positive x speed shows "_rightside", and a
            // missing child is skipped.
            if (hit.msg == null)
                return;

            Transform sidel = t.FindChild("_leftside");
            Transform sider = t.FindChild("_rightside");
            if (hit.msg.Speed.x < 0f)
            {
                if (sidel) sidel.gameObject.SetActive(true);
                if (sider) sider.gameObject.SetActive(false);
            }
            else
            {
                if (sidel) sidel.gameObject.SetActive(false);
                if (sider) sider.gameObject.SetActive(true);
            }
        }

        protected virtual bool CheckGround(Vector2 position, Vector2 footLeftPosition, Vector2 footRightPosition, float rayDistance)
        {
            Vector2 velocity = body != null ? ConvertVelocityToTransformOffset(body.velocity) : Vector2.zero;      
            
            // Target height for each foot: its ray start minus rayDistance, which is where the
            // foot should rest.
            float oyLeft = footLeftPosition.y + position.y - rayDistance;
            float oyRight = footRightPosition.y + position.y - rayDistance;

            // The ray is made 25% longer plus the current fall per step, so fast falls still reach
            // the ground. With rayDistance 0.1 and velocity y -5, it reaches 0.125 + 0.0996.
            rayDistance = rayDistance * 1.25f + Mathf.Abs(velocity.y);

            // Cleared before casting so that only surfaces hit this time drive the slope handling
            // in the velocity setter.
            groundBox = null;
            groundEdge = null;

            Vector3 offsetHitLeft = Vector3.zero, offsetHitRight = Vector3.zero;
            RaycastHit2D hit1, hit2;
            bool areLeft = IsGround(footLeftPosition + position, Vector3.down, rayDistance, oyLeft, out hit1, ref offsetHitLeft);
            bool areRight = IsGround(footRightPosition + position, Vector3.down, rayDistance, oyRight, out hit2, ref offsetHitRight);


            if (areLeft || areRight)
            {
                // The foot whose surface lies farther from its target decides the snap, and a foot
                // that missed keeps an offset of zero. Example: a target of 1.4 and a hit at 1.38
                // give an offset of -0.02, which moves the unit down 0.02.
                if (Mathf.Abs(offsetHitLeft.y) > Mathf.Abs(offsetHitRight.y))
                {
                    if (areLeft && !GroundAdjustToSurface(offsetHitLeft, velocity, hit1.point))
                    {
                        // Moving upward counts as airborne even though the rays hit.
                        areLeft = areRight = false;
                    }
                }
                else 
                {
                    if (areRight && !GroundAdjustToSurface(offsetHitRight, velocity, hit2.point))
                    {
                        areLeft = areRight = false;
                    }
                }
            }

            return areLeft || areRight;
        }
        /// <summary>
        /// Same rays and the same side effects on groundBox, groundEdge and the lift, but without
        /// snapping or touching lastHitPoint.
        /// </summary>
        protected virtual bool CheckOnlyGround(Vector2 position, Vector2 footLeftPosition, Vector2 footRightPosition, float rayDistance)
        {
            Vector2 velocity = body != null ? ConvertVelocityToTransformOffset(body.velocity) : Vector2.zero;
            
            float oyLeft = footLeftPosition.y + position.y - rayDistance;
            float oyRight = footRightPosition.y + position.y - rayDistance;

            rayDistance = rayDistance * 1.25f + Mathf.Abs(velocity.y);

            groundBox = null;
            groundEdge = null;
            Vector3 offsetHitLeft = Vector3.zero, offsetHitRight = Vector3.zero;
            RaycastHit2D hit1, hit2;            
            bool areLeft = IsGround(footLeftPosition + position, Vector3.down, rayDistance, oyLeft, out hit1, ref offsetHitLeft);
            bool areRight = IsGround(footRightPosition + position, Vector3.down, rayDistance, oyRight, out hit2, ref offsetHitRight);
            
            return areLeft || areRight;
        }

        private BoxCollider2D groundBox;
        private EdgeCollider2D groundEdge;
        private bool GroundAdjustToSurface(Vector2 offsetTranslate, Vector2 offsetPosition, Vector2 hitPoint)
        {
            // Snaps only when not rising faster than 0.1. The stored hit point lets
            // GroundAdjustToRotateSurface find the edge segment under the unit.
            if (body.velocity.y <= 0.1f)
            {
                lastHitPoint = hitPoint;

                tme.Translate(offsetTranslate);
                return true;
            }

            lastHitPoint = Vector2.zero;
            return false;
        }
        private Vector2 GroundAdjustToRotateSurface(Vector2 currentHitPoint, Vector2 currentVelocity)
        {
            Vector2 reZero = Vector2.one;

            // For a box, the velocity is rotated by the box's rotation. For an edge, the segment
            // that contains the hit point within 0.05 gives the direction.
            if (groundBox != null)
            {
                reZero = groundBox.transform.rotation * (currentVelocity);
            }
            else
            if (groundEdge != null)
            {
                Vector2[] points = groundEdge.points;
                Vector2 trme = groundEdge.transform.position;
                for (int i1 = 0, i2 = points.Length - 1; i1 < i2; i1++)
                {
                    if (Utils.IsPointOnLine(currentHitPoint, trme + points[i1], trme + points[i1 + 1], 0.05f))
                    {
                        reZero = (points[i1] - points[i1 + 1]).normalized;
                        // The segment vector is flipped to point the way the unit moves
                        // horizontally, so once x is made non-negative, the y sign says whether
                        // the ground rises or falls ahead.
                        if (reZero.x < 0f)
                        {
                            reZero *= currentVelocity.x < 0f ? 1f : -1f;
                        }
                        else
                        {
                            reZero *= currentVelocity.x < 0f ? -1f : 1f;
                        }
                        reZero.Normalize();
                        break;
                    }
                }
            }

            // With no recorded collider the result is the normalized (1, 1), which the velocity
            // setter does not use.
            reZero.Normalize();
            reZero.x = Mathf.Abs(reZero.x);
            return reZero;
        }
        private bool IsGround(Vector2 position, Vector2 direction, float distance, float oyFoot, out RaycastHit2D hit, ref Vector3 offsetHitPosition)
        {
            bool b = false;
            // Ground, units and no-edge ground layers all count as a standing surface.
            hit = Physics2D.Raycast(position, direction, distance, LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
            if (hit.collider != null)
            {
                // Other collider types still count as ground but record neither a box nor an edge.
                var box = hit.collider as BoxCollider2D;
                if (box == null)
                {
                    var edge = hit.collider as EdgeCollider2D;
                    if (edge != null)
                    {
                        groundEdge = edge;
                    }
                }
                else
                {
                    groundBox = box;
                }

                b = true;
                // Positive when the surface lies above the foot's target height, negative when it
                // lies below.
                offsetHitPosition.y = hit.point.y - oyFoot;
                
                // Each hit reassigns the lift, so the right foot's ray overrides the left's.
                lift = hit.rigidbody;
            }

            return b;
        }
        public static Vector2 ConvertVelocityToTransformOffset(Vector2 velocity)
        {
            return velocity * BODY_SPEED_PROPORTION;
        }
        public static float ConvertVelocityToTransformOffset(float value)
        {
            return value * BODY_SPEED_PROPORTION;
        }

        public static Vector2 ConvertTransformToVelocity(Vector2 move)
        {
            return move * FORCE_PROPORTIONAL;
        }
        public static float ConvertTransformOffsetToVelocity(float value)
        {
            return value * FORCE_PROPORTIONAL;
        }

        protected IEnumerator ShowDie(HitDie hit)
        {
            // The effect goes back to the pool after hit.time; if Pull gives null, nothing is
            // shown or returned.
            GameObject currentDie = PoolManager.Instance.Pull(hit.exploObject, hit.position, hit.rotation);
            if (currentDie != null)
            {
                // check sites hit and throw
                CheckThrowSide(currentDie.transform, hit);
            }

            yield return new WaitForSeconds(hit.time);
            if (currentDie != null)
                PoolManager.Instance.Push(currentDie);
        }

        protected void ShowDieInstant(HitDie hit)
        {
            // Unpooled variant: the effect is instantiated and destroyed after hit.time.
            GameObject currentDie = Instantiate(hit.exploObject, hit.position, hit.rotation);
            if (currentDie != null)
            {
                // check sites hit and throw
                CheckThrowSide(currentDie.transform, hit);
                Destroy(currentDie, hit.time);
            }
        }

        /// <summary>
        /// Uses UnityEngine.Object's comparison, so a destroyed unit also converts to false.
        /// </summary>
        public static implicit operator bool(UnitBase ub) { return ub != null; }
    }
}
