/*
 * Manages the helmet the player wears. Each child transform becomes a HelmetItem, at most one is
 * active at a time, and its sprite follows the player's facing and animation. While a helmet is
 * worn and the player is rising or still jumping, LateUpdate scans a box above the player and hits
 * every distinct UnitBase inside it, then blocks new scans for 0.1 seconds. Swapping or losing the
 * helmet goes through OnHit, which throws a physical copy away from the player. The player is only
 * found in Start, from the parent, so Active and OnHit need Start to have run when a helmet is
 * already worn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using UnityEngine;

using Calretro.Game;
using Calretro.Game.Hit;
using Calretro.Game.Fx;
using Calretro.Game.Unit;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player.Helmet {
    public class HelmetsManager : MonoBehaviour {
        [Serializable]
        public struct Hits {
            public Rect area;
            public int power;
            public string[] layers;
        }

        public GameObject helmetThrow;
        public Vector2 directionThrow;
        public Hits hits;
        public float forceThrow = 3f;

        private HelmetItem currentHelmet;
        private List<HelmetItem> helmets = new List<HelmetItem>();
        private Guy player;
        private Rigidbody2D playerBody;
        private int hitLayersMask;
        private List<UnitBase> results = new List<UnitBase>(5);
        private bool _isHitSomething;

        /// <summary>
        /// Keeps drawing random helmets until it lands on one other than the helmet being worn.
        /// </summary>
        public HelmetItem FindRandom {
            get {
                HelmetItem h = null;
                do {
                    h = helmets[Utils.RandomRange(0, helmets.Count - 1)];
                } while(h == currentHelmet);
                return h;
            }
        }
        public bool IsActive { get { return currentHelmet != null; } }
        /// <summary>
        /// Throws off the current helmet first. It then shows the new helmet and copies the
        /// player's current clip, frame and time onto it.
        /// </summary>
        public HelmetItem Active { 
            set {
                OnHit();
                currentHelmet = value;
                currentHelmet.Enabled = true;
                if(player != null) {
                    currentHelmet.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
                }
            } 
        }

        /// <summary>
        /// Reading returns the flag and clears it, so each hit is reported to only one reader.
        /// </summary>
        public bool isHitSomething { get { bool b = _isHitSomething; _isHitSomething = false; return b; } set { _isHitSomething = value; } }

        public void OnDrawGizmos() {
            Gizmos.color = Color.red;
            Vector2 direction = directionThrow.normalized * 0.7f;

            if(player != null)
                direction.x = Mathf.Abs(directionThrow.x) * (player.Direction.x < 0 ? 1 : -1);

            Gizmos.DrawRay(transform.position, direction);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(transform.position + (Vector3)hits.area.center, hits.area.size);
        }

        public void OnHit() {
            if(currentHelmet != null) {
                float force = forceThrow * Utils.RandomRange(1f, 1.5f);
                var el = Instantiate(helmetThrow, transform.position, Quaternion.identity);
                // The thrown prefab holds one child per helmet name. Only the child matching the
                // worn helmet is shown.
                el.transform.FindChild(string.Format("{0}", currentHelmet.Name)).gameObject.SetActive(true);

                // The x component is forced to point away from the facing, and the result is
                // stored back into directionThrow. With directionThrow (-1, 1) and the player
                // facing right, x stays -1. With forceThrow 3, the helmet then flies up-left at a
                // speed between 3 and 4.5 and spins at x * force * -150, for example 450 when
                // force is 3.
                directionThrow.x = Mathf.Abs(directionThrow.x) * (player.Direction.x < 0 ? 1 : -1);

                el.GetComponent<Rigidbody2D>().velocity = directionThrow.normalized * force;
                el.GetComponent<Rigidbody2D>().angularVelocity = directionThrow.x * force * -150;
                Destroy(el, 5f);
                currentHelmet.Enabled = false;
            }
            currentHelmet = null;
        }

        public void Awake() {
            foreach(Transform helmet in transform) {
                helmets.Add(new HelmetItem(helmet));
            }

            hitLayersMask = LayersManager.GetLayerMask(hits.layers);
        }


        public void Start() {
            player = transform.parent.GetComponent<Guy>();
            playerBody = player.GetComponent<Rigidbody2D>();
        }

        public void LateUpdate() {
            if(currentHelmet != null) {
                currentHelmet.Direction = player.Direction;
                if(!player.IsGrounded) {
                    if(playerBody.velocity.y > 0 || player.IsStillJump) {
                        // A scan happens only while results is empty. The coroutine empties it 0.1
                        // seconds after a hit, so one jump cannot strike the same unit every
                        // frame.
                        if(results.Count < 1) {
                            // hits.area is relative to this transform. Halving its size gives the
                            // two corners around the offset centre.
                            Vector2 size = hits.area.size * 0.5f;
                            Vector2 origin = (Vector2)transform.position + hits.area.center;
                            Collider2D[] colliders = Physics2D.OverlapAreaAll(origin - size, origin + size, hitLayersMask);
                            for(int i = 0; i < colliders.Length; i++) {
                                if(colliders[i] != null) {
                                    UnitBase ub = colliders[i].GetComponent<UnitBase>();
                                    // A unit with several colliders is added only once.
                                    if(ub && results.Exists(x => x == ub) == false) {
                                        results.Add(ub);
                                    }
                                }
                            }
                            if(results.Count > 0) {
                                StartCoroutine(ClearOnHitResult());
                            }
                        }
                    }
                }
            }
        }
        public void SetAnim(Guy player) {
            if(IsActive == false || currentHelmet == null) return;
            currentHelmet.OnAnimationAbsolutely(player.mgAnims.CurrentClipName, player.mgAnims.CurrentClipIndex, player.mgAnims.CurrentClipTime);
        }

        /// <summary>
        /// Hits are sent at once with the configured power, but the list is cleared only after the
        /// delay.
        /// </summary>
        IEnumerator ClearOnHitResult() {
            if(results.Count > 0) {
                isHitSomething = true;
                foreach(var u in results) {
                    u.OnHit(new HitMessage().SetPower(hits.power));
                }
            }

            yield return new WaitForSeconds(0.1f);

            results.Clear();
        }
    }
}
