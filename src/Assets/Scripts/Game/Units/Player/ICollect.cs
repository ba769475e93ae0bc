/*
 * A base class for pickups that check an area around themselves for a player collider every frame.
 * If a collider tagged "Player" is found and the subclass's OnActionTake accepts it, the pickup
 * deactivates itself. It then shows a pooled catch effect for effectTime seconds.
 */
using System.Collections.Generic;

using System.Collections;

using UnityEngine;

namespace Calretro.Game.Units.Player {
    public abstract class ICollect : MonoBehaviour {
        public float effectTime = 3f;

        public Rect area;
        public GameObject catchEffect;

        protected Transform tme;
        public abstract bool OnActionTake(Collider2D hit);

        public void OnDrawGizmos() {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(area.center + (Vector2)transform.position, area.size);
        }

        public void Awake() {
            tme = transform;
        }

        public void Update() {
            Vector2 pos = tme.position;

            var c = Physics2D.OverlapArea(area.min + pos, area.max + pos, LayersManager.LAYER_MASK_PLAYER);
            if(c && c.tag == "Player") {
                if(OnActionTake(c)) {
                    gameObject.SetActive(false);
                    if(catchEffect) {
                        // The coroutine runs on the pool manager because this object was just
                        // deactivated, and Unity does not run coroutines on inactive objects.
                        PoolManager.Instance.StartCoroutine(ShowCatchEffect());
                    }
                }
            }
        }

        IEnumerator ShowCatchEffect() {
            GameObject go = PoolManager.Instance.Pull(catchEffect, tme.position, Quaternion.identity);

            yield return new WaitForSeconds(effectTime);

            PoolManager.Instance.Push(go);
        }
    }
}
