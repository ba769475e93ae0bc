/*
 * Polls a rectangle, set by areaStart and areaEnd relative to the object's position, every
 * UPDATE_WAIT_TIME seconds for colliders on the listed layers, and drives the inherited Switch
 * from the result. Any overlap turns Switch on and marks isInside. An empty area clears isInside
 * and, for a switcher whose Switch is on, starts the base class's delayed switch-off. The editor
 * gizmo outlines the same rectangle.
 */
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Fx
{
    public class FxTriggerAction : FxTriggerBase
    {
        public Vector2 areaStart, areaEnd;
        [Tooltip("layer where we are looking for")]
        public string[] layers;
        private int layerCollision;

        /// <summary>
        /// Only the returned count is read, so ten slots are enough even when more colliders
        /// overlap: a full buffer still gives a positive count.
        /// </summary>
        private Collider2D[] colliResults = new Collider2D[10];

        public void OnDrawGizmos()
        {
            Gizmos.color = (new Color(0f, 1f, 0f, 0.5f));

            var pos = (Vector2)transform.position;
            var a = areaStart + pos;
            var b = new Vector2(areaEnd.x, areaStart.y) + pos;
            var c = new Vector2(areaStart.x, areaEnd.y) + pos;
            var d = areaEnd + pos;

            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, d);
            Gizmos.DrawLine(d, c);
            Gizmos.DrawLine(c, a);
           
        }

        public override void OnEnable()
        {
            // The mask is built before base.OnEnable because a restarted search loop runs its
            // first pass inside StartCoroutine and needs the mask already set.
            layerCollision = LayersManager.GetLayerMask(layers);
            base.OnEnable();
        }

        protected override IEnumerator SearchUnit()
        {
            while (true)
            {
                Vector2 tmePosition = transform.position;
                int intResult = Physics2D.OverlapAreaNonAlloc(areaStart + tmePosition, areaEnd + tmePosition, colliResults, layerCollision);
                if (intResult>0 )
                {
                    Switch = isInside = true;
                }
                else
                {
                    isInside = false;
                    if (isSwitcher && Switch)
                    {
                        StartCoroutine(ActivateSwitcher());                        
                    }
                }

                yield return new WaitForSeconds(UPDATE_WAIT_TIME);
            }
        }
    }
}
