/*
 * Drops a crate with a small frame-driven state machine when usedGravity is set; otherwise the box
 * only gets its random look and its elevator tracking. OnEnable picks one child sprite and, for
 * gravity boxes, starts StFall, which eases the fall speed up and probes below with five downward
 * rays in CheckGround. Landing on ground parks the box for good. Landing on the player or an enemy
 * destroys the box through HitDestroy. Landing on anything else makes the box watch that object,
 * then shake and fall again once it moves or goes away. FixedUpdate records the body's movement
 * per physics step so that plain rigidbodies touching an elevator box are carried along.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;
using Calretro.Game.State;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Units.Enemys
{
    /// <summary>
    /// Klasa Box oznacza pudelko/skrzynie na mapie.
    /// 
    /// Uwagi:
    /// 1. Skrzynie, która ma właściwość wpływu grawitacji.
    /// 
    /// </summary>
    public class Box : Enemy
    {
        /// <summary>
        /// Peak fall speed in units per second; StFall scales it by a sine ramp so the box starts
        /// from rest.
        /// </summary>
        public static readonly float SPEED_MAX = 17;
        /// <summary>
        /// Fraction of the collider width spanned by the five probe rays, keeping the outer rays
        /// inside the box edges; with width 1 the rays span 0.8 units, 0.2 apart.
        /// </summary>
        public static readonly float SHRINK_SIZE_X = 0.8f; // rozmiar x, ma wpływ na rozmiar Rayscast
        /// <summary>
        /// Minimum seconds between shake steps in StReportFall; each step also waits at least one
        /// frame.
        /// </summary>
        public static readonly float SHAKE_ONE_VIBRATION = 0.02f;
        /// <summary>
        /// Number of random shake steps before the box starts falling again.
        /// </summary>
        public static readonly int SHAKE_COUNT_REPEAT = 5;
        /// <summary>
        /// Shake rotation limit in degrees, either way around z.
        /// </summary>
        public static readonly float SHAKE_ROTATION_ANGLE = 5f;
        /// <summary>
        /// Shake offset limit in local units on each axis.
        /// </summary>
        public static readonly float SHAKE_POSITION_CHANGE = 0.1f;

        /// <summary>
        /// Spawned through ShowDie in DestroyMe and kept for destroyPrefabTime seconds.
        /// </summary>
        [Tooltip("prefab for destroing box")]
        public GameObject destroyPrefab;
        [Tooltip("we show destroy prefab which seconds")]
        public float destroyPrefabTime = 0;
        [Tooltip("is direction for destroing prefab - direciton of bullet hit")]
        public bool exploHitDirection = false;
        public bool usedGravity = false;

        /// <summary>
        /// It is true, then elevator take speed when crash this box.
        /// </summary>
        public bool isElevator = false;
        public NotAffect notAffect;

        /// <summary>
        /// Last message passed to OnHit, read by DestroyMe for the explosion direction; it is null
        /// when the box killed itself through HitDestroy.
        /// </summary>
        HitMessage hitMsg;
        /// <summary>
        /// Falling state machine, created in OnEnable only when usedGravity is set; boxes without
        /// gravity leave it null, so Update skips it.
        /// </summary>
        States state;
        /// <summary>
        /// Object the box landed on and where it was at landing, checked each frame by StIdle; null
        /// while the box is not resting on such an object.
        /// </summary>
        Stand stand;
        /// <summary>
        /// Child that StReportFall jiggles, so the shake moves the picture but not the collider.
        /// </summary>
        Transform shakeBody;

        /// <summary>
        /// Reusable result buffer for RaycastNonAlloc; each ray reports at most five hits and drops
        /// any beyond that.
        /// </summary>
        RaycastHit2D[] hits = new RaycastHit2D[5];
        /// <summary>
        /// Body position at the previous physics step, the baseline for elevatorVelocity.
        /// </summary>
        Vector2 backupPosition = Vector2.zero;

        /// <summary>
        /// Body displacement over the last physics step, not per second; it stays zero unless
        /// isElevator is set.
        /// </summary>
        public Vector2 elevatorVelocity { get; private set; }

        class Stand
        {
            public Stand(GameObject t, Vector2 p)
            {
                Target = t;
                Position = p;
            }

            public GameObject Target { get; private set; }
            public Vector2 Position { get; private set; }
        }

        [Serializable]
        public struct NotAffect
        {
            public bool shoes;
            public bool helmet;
        }

        /// <summary>
        /// Stores the message before the base call, because the base may reach DestroyMe before
        /// returning, and DestroyMe reads hitMsg.
        /// </summary>
        public override void OnHit(HitMessage hitMsg)
        {
            // Przekazujemy zmienne, które będą użyte gdy zginiemy.
            this.hitMsg = hitMsg;
            base.OnHit(hitMsg);

        }

        /// <summary>
        /// Draws the five probe ray origins of CheckGround in the editor for gravity boxes; each
        /// ray is drawn one unit long, not with the cast length used at runtime.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (usedGravity)
            {
                // Poniższy kod umożliwa tylko szukanie RayCast'a na głownych prostych
                Vector2 size = ((BoxCollider2D)GetComponent<Collider2D>()).size;
                Vector2 offset = GetComponent<Collider2D>().offset;
                float length = size.x * SHRINK_SIZE_X;
                Vector2 p = transform.position;
                // Leftmost probe origin: the bottom edge of the collider, shifted left by half the
                // shrunk width.
                Vector2 pos = p + offset + new Vector2(-length * 0.5f, -size.y * 0.5f);
                Vector2 dist = new Vector2(length / 4.0f, 0);

                Gizmos.color = Color.red;
                for (int i = 0; i < 5; i++)
                {
                    Gizmos.DrawRay(pos, Vector3.down);
                    pos += dist;
                }
            }
        }

        // ----------------------------------------------------------------
        #region inner functionality

        // Zwraca obiekt trafiony pod skrzynią (ziemia, gracz lub przeciwnik), inaczej null
        protected GameObject CheckGround(Vector2 speed)
        {
            // Casts five rays down from the bottom edge, each 0.1 plus this frame's fall distance
            // long, so the probe covers the step the box is about to take. A hit on any layer
            // other than player or enemy snaps the box onto that surface and returns at once.
            // Player or enemy hits are only remembered, so a surface found by a later ray wins
            // over them. Returns null when there is no BoxCollider2D or nothing is hit.
            BoxCollider2D box = (GetComponent<Collider2D>() as BoxCollider2D);
            if (box == null)
            {
                return null;
            }
            Vector2 size = box.size;
            Vector2 offset =  box.offset;
            float length = size.x * SHRINK_SIZE_X;
            Vector2 p = transform.position;
            // Four gaps across the shrunk width; e.g. width 1 gives length 0.8 and gap 0.2, so the
            // rays sit at -0.4, -0.2, 0, 0.2 and 0.4 from the collider centre.
            Vector2 dist = new Vector2(length / 4.0f, 0);
            Vector2 pos = p + offset + new Vector2(-length * 0.5f, -size.y * 0.5f);
            int num;
            GameObject ret = null;
            RaycastHit2D hit;
            Transform hitTransform = null;
            int layerObject = 0;
            for (int i = 0; i < 5; i++)
            {
                // The mask covers the ground, ground-without-edge, player, enemy and units layers;
                // the box's own collider can be among the results and is skipped below.
                num = Physics2D.RaycastNonAlloc(pos, Vector3.down, hits, 0.1f + Mathf.Abs(speed.y), LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_PLAYER | LayersManager.LAYER_MASK_ENEMY | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE);

                for (int j = 0; j < num; j++)
                {
                    hit = hits[j];
                    if (hit.collider != GetComponent<Collider2D>())
                    {
                        hitTransform = hit.transform;
                        layerObject = hitTransform.gameObject.layer;
                        // A victim does not stop the search; the last one found is returned only
                        // if no other surface is hit.
                        if ((layerObject == LayersManager.LAYER_INDEX_ENEMY) || (layerObject == LayersManager.LAYER_INDEX_PLAYER))
                        {
                            ret = hitTransform.gameObject;
                        }
                        else
                        {
                            // Moves the box bottom down to the contact point, so it rests on the
                            // surface instead of stopping up to one frame's travel above it.
                            tme.Translate(hit.point - pos);
                            return hit.transform.gameObject;
                        }
                    }
                }

                pos += dist;
            }

            return ret;
        }

        
        #endregion
        #region life cycle

        // Zmiana losowa sprite
        void SpriteRandomTurnOn()
        {
            // Hides every direct child sprite except the FX_BOX child, then enables one picked by
            // Utils.RandomRange; with no child sprites nothing changes.
            SpriteRenderer findSprite = null;
            List<SpriteRenderer> list = new List<SpriteRenderer>();

            foreach (Transform el in transform)
            {
                if (el.name == FX_BOX)
                {
                    continue;
                }

                findSprite = el.GetComponent<SpriteRenderer>();
                if (findSprite != null)
                {
                    findSprite.enabled = false;
                    list.Add(findSprite);
                }
            }

            if (list.Count > 0)
            {
                findSprite = list[Utils.RandomRange(0, list.Count - 1)];
                if (findSprite != null)
                {
                    findSprite.enabled = true;
                }
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // Must run before GetShakeBody, which only considers enabled sprites, so the shaken
            // child is the one left visible.
            SpriteRandomTurnOn();

            if (usedGravity)
            {
                shakeBody = GetShakeBody();
                // Each enable restarts in the falling state, so a reused box drops from wherever
                // it is placed.
                state = new States(StFall);
            }


            if (body != null)
            {
                // Resets the elevator baseline so the first FixedUpdate after enabling does not
                // report the jump from the old position as motion.
                backupPosition = body.position;
            }

            elevatorVelocity = Vector2.zero;
        }

        //----------------------------------------------- 

        Transform GetShakeBody()
        {
            // Collects direct children with an enabled SpriteRenderer, skipping FX_BOX, and
            // returns one at random, or null if there are none.
            List<Transform> list = new List<Transform>();
            SpriteRenderer render;
            foreach (Transform el in transform)
            {
                render = el.GetComponent<SpriteRenderer>();
                if ( (el.name == FX_BOX) || (render == null) || (!render.enabled) )
                {
                    continue;
                }

                list.Add(el);
            }

            if (list.Count < 1)
            {
                return null;
            }

            return list[Utils.RandomRange(0, list.Count - 1)];
        }

        #endregion
        #region collisions

        public void OnCollisionStay2D(Collision2D collision)
        {
            GameObject other = collision.gameObject;
            Unit.UnitBase unit = other.GetComponent<Unit.UnitBase>();

            // Only bodies without a UnitBase are pushed here: each contact step adds
            // elevatorVelocity times Unit.UnitBase.FORCE_PROPORTIONAL to their velocity.
            if (unit == null)
            {
                // This code umożliwiający poruszanie się Rigidbody2D na nieobjętym klasa UnitBase PO AKTUALNY ELEWATOR
                Rigidbody2D rigidBody = other.GetComponent<Rigidbody2D>();
                if (rigidBody != null)
                {
                    Vector2 speed = rigidBody.velocity;
                    speed += elevatorVelocity * Unit.UnitBase.FORCE_PROPORTIONAL;
                    rigidBody.velocity = speed;
                }
            }
        }
        #endregion

        #region States

        IEnumerator<bool> StIdle()
        {
            while (true) 
            {
                // The support must still exist, be active and have moved less than 0.02 units from
                // its landing position; otherwise the box clears stand and goes to the shake
                // state.
                if ((stand == null) || (stand.Target == null) ||
                    (!stand.Target.activeSelf) || ((stand.Position - (Vector2)stand.Target.transform.position).magnitude >= 0.02f))
                {
                    stand = null;
                    state.SetState(StReportFall);
                    break;
                }

                yield return true;
            }
        }

        /// <summary>
        /// Ustawiamy zmienne do poruszania się skrzyni po ekranie, koniec, gdy box trafi o ziemie lub w gracza lub
        /// w przeciwnika
        /// </summary>
        IEnumerator<bool> StFall()
        {
            // Ramp input in radians; it grows 1.9 per second and reaches pi/2 after about 0.83 s.
            float angle = 0;
            Vector3 speed = Vector3.zero;

            while (true)
            {
                // Frame step is deltaTime * 17 * sin(angle); e.g. 0 on the first frame, and after
                // 0.25 s sin(0.475) ≈ 0.457 gives about 7.8 units per second.
                speed = Vector3.down * (Time.deltaTime * SPEED_MAX * Mathf.Sin( Mathf.Clamp(angle * 1.0f, 0, (float)(Math.PI / 2.0f)) ));
                GameObject obj = CheckGround(speed);
                if (obj != null)
                {
                    // Ground ends the fall for good; StGround only idles.
                    if (obj.layer == LayersManager.LAYER_INDEX_GROUND)
                    {
                        // Zakończenie pracy box - spadanie 
                        state.SetState(StGround);
                    }
                    else if (obj.layer == LayersManager.LAYER_INDEX_ENEMY || obj.layer == LayersManager.LAYER_INDEX_PLAYER)
                    {
                        if (obj.layer == LayersManager.LAYER_INDEX_PLAYER)
                        {
                            // The player is told about the hit before the box destroys itself.
                            obj.GetComponent<Guy>().OnBoxHitMe();
                        }
                        // Box zabił kogoś, teraz sam umiera
                        state.SetState(StDestroy);
                    }
                    else
                    {
                        // o box, przejście na obsługę elementu, na którym stoi box
                        stand = new Stand(obj, obj.transform.position);
                        // StIdle keeps watching this support.
                        state.SetState(StIdle);
                    }

                    // Stops this loop after any hit; the next state has already been set.
                    break;
                }
                else
                {
                    // Moves only when nothing was found; on a surface hit CheckGround has already
                    // snapped the box.
                    tme.Translate(speed);
                }

                angle += Time.deltaTime * 1.9f;
                yield return true;
            }
        }

        /// <summary>
        /// Final state for a landed box: it stays put and keeps yielding.
        /// </summary>
        IEnumerator<bool> StGround()
        {
            while (true)
            {
                yield return true;
            }
        }

        /// <summary>
        /// Informacja dla elementu, skrzynki, że znajduje się nad ziemią
        /// </summary>
        IEnumerator<bool> StReportFall()
        {
            // Shakes the visible child five times, each step after at least SHAKE_ONE_VIBRATION
            // seconds, then restores its local position and rotation and falls again.
            float wait = SHAKE_ONE_VIBRATION;
            for (int i = 0; i < SHAKE_COUNT_REPEAT; i++)
            {
                do
                {
                    wait -= Time.deltaTime;
                    yield return true;
                }while(wait > 0);
                // Random offset within ±0.1 on each axis; only the child moves, so the box
                // collider stays in place.
                shakeBody.localPosition = new Vector2(Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE), Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE));
                shakeBody.rotation = Quaternion.Euler(0, 0, Utils.RandomRange(-SHAKE_ROTATION_ANGLE, SHAKE_ROTATION_ANGLE));
                wait = SHAKE_ONE_VIBRATION;
                yield return true;
            }

            shakeBody.localPosition = Vector2.zero;
            shakeBody.rotation = Quaternion.identity;
            state.SetState(StFall);
        }

        IEnumerator<bool> StDestroy()
        {
            // HitDestroy zeroes energy and runs the hit path with a null message, which reaches
            // DestroyMe; the state then just idles.
            HitDestroy();
            while (true)
            {
                yield return true;
            }
        }

        #endregion

        public void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        public void FixedUpdate()
        {
            if (body != null)
            {
                if (isElevator)
                {
                    // E.g. the body moving from y 2.00 to 2.05 in one step gives (0, 0.05).
                    elevatorVelocity = body.position - backupPosition;
                }
                else
                {
                    elevatorVelocity = Vector2.zero;
                }
                backupPosition = body.position;
            }
        }

        /// <summary>
        /// Skrzynia umiera wywołanie efektu zniszczenia prefab i efektu dodatkowego.
        /// </summary>
        public override void DestroyMe()
        {
            // Turns the die prefab from up toward the hit speed when exploHitDirection is set,
            // using Vector2.zero when no message is stored; the coroutine runs on
            // PoolManager.Instance so it is not stopped along with this object's coroutines.
            PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(destroyPrefab, transform.position, exploHitDirection ? Quaternion.FromToRotation(Vector3.up,hitMsg != null ? hitMsg.Speed : Vector2.zero) : Quaternion.identity, destroyPrefabTime, hitMsg)));
            base.DestroyMe();

        }
    } // public class Box : Enemy {
} // namespace Calretro.Game.Units.Enemys {
