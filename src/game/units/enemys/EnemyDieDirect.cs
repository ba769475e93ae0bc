using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Enemys
{
    /// <summary>
    /// Klasa, która tworzy przeciwników w grze.
    /// </summary>
    public abstract class EnemyDieDirect : Enemy
    {
        protected static readonly Vector3 SCALE_LEFT = new Vector3(-1, 1, 1);
        protected static readonly Vector3 SCALE_RIGHT = new Vector3(1, 1, 1);

        /// <summary>
        /// when we die place the this prefab
        /// </summary>
        [Tooltip("when we die place the this prefab")]
        public GameObject diePrefabNormal;
        [Tooltip("when we die place the this prefab")]
        public GameObject diePrefabExplo;
        public GameObject diePrefabFire;
        [Tooltip("change direction of the axis for DieDirection")]
        public bool changeZtoY = false;
        /// <summary>
        /// is the time of appearance of the object die
        /// </summary>
        [Tooltip("is the time of appearance of the object die")]
        public float timeDie = 4;
        /// <summary>
        /// if it is true then prefab die normal/explo have give direction
        /// </summary>
        [Tooltip("if it is true then prefab die normal/explo have give direction")]
        public bool DieDirection = true;

        protected HitMessage hitMsg;


        /// <summary>
        /// Reads hitMsg, so this needs a hit message stored. By default it turns the object's local
        /// up onto the hit direction.
        /// </summary>
        protected virtual Quaternion HitDirection
        {
            get
            {
                if (!changeZtoY)
                {
                    Vector3 localUp = transform.rotation * Vector3.up;
                    return Quaternion.FromToRotation(localUp, hitMsg.Speed.normalized);
                }
                else
                {
                    // obrócnie, gdy strzelano na bok
                    return (hitMsg.Speed.x <= 0) ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT;
                }
            }
        }

        // ----------------------------------------------------------------

        public override void OnHit(HitMessage hitMsg)
        {
            // During pause, hits are dropped completely and hitMsg keeps its old value.
            if (pause)
            {
                return;
            }

            // Przekazujemy zmienne, które będą użyte gdy zginiemy.
            this.hitMsg = hitMsg;
            base.OnHit(hitMsg);

        }
        // ----------------------------------------------------------------

        public override void DestroyMe()
        {
            // Standard hits use the normal prefab without rotation, Fire uses the fire prefab, and
            // every other type uses explo. A missing prefab only skips the effect.
            if (hitMsg.Hit == HitType.Standard)
            {
                // Wywołanie prefab "wybuchającego" targetu
                if (diePrefabNormal != null)
                {
                    PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabNormal, transform.position, Quaternion.identity, timeDie, hitMsg)));
                }
            }
            else
            {
                //ostrzał ognistymi pociskami daje wybuch i oddziaływanie ognia na bliskie obiekty
                if (hitMsg.Hit == HitType.Fire)
                {
                    if (diePrefabFire != null)
                    {
                        PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabFire, transform.position, DieDirection ? HitDirection : Quaternion.identity, timeDie, hitMsg)));
                    }
                }
                else
                {
                    if (diePrefabExplo != null)
                    {
                        PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabExplo, transform.position, DieDirection ? HitDirection : Quaternion.identity, timeDie, hitMsg)));
                    }
                }
            }

            base.DestroyMe();
        }


        // ----------------------------------------------------------------
        // coroutine

        /// <summary>
        /// Zakłąda, że compononet rotacja jest obsługiwana w prefab.
        /// </summary>
        protected override IEnumerator ShowHitParticle(HitMessage msg)
        {
            // bez obroty x,y,z
            // uderzenia maja wplyw na trajektorie obrotu
            if (hit == null)
            {
                yield break;
            }
            // Unlike Enemy, the particle follows HitDirection instead of a fixed left or right
            // turn.
            GameObject currentHit = PoolManager.Instance.Pull(hit, msg.Point, DieDirection ? HitDirection : Quaternion.identity);
            yield return new WaitForSeconds(hitShowTime);
            PoolManager.Instance.Push(currentHit);
        }
    } // public class EnemyDieDirect : Enemy {
} // namespace Calretro.Game.Units.Enemys {
