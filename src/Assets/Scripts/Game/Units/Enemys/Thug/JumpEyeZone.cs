/*
 * Tests a rectangle offset from this object for colliders on the mask that JumpEye assigns. A jump
 * counts as possible only when the rectangle is empty.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.Units.Enemys.Thug
{
    public class JumpEyeZone : MonoBehaviour
    {
        [Serializable]
        public class JumpArea
        {
            public Vector2 center;
            public Vector2 size;
        }

        public JumpArea area;

		public int layers { get; set; }

        public bool isCanJump
        {
            get { 
                return CheckGround () == null;
            }
        }

		public void OnDrawGizmos ()
		{
			Gizmos.color = Color.yellow;
			
			if (area != null) {
				
				Gizmos.DrawWireCube ((Vector2)transform.position + area.center, area.size);
			}
		}

		/// <summary>
		/// area.size is the full size, so it is halved for the corners. At the origin with center
		/// (1, 0) and size (2, 1), the corners are (0, -0.5) and (2, 0.5). Unlike OnDrawGizmos,
		/// this needs area to be set.
		/// </summary>
		public Collider2D CheckGround ()
        {
            Vector2 center = (Vector2)transform.position + area.center;
            Vector2 size = area.size * 0.5f;
            return Physics2D.OverlapArea(center - size, center + size, layers);
        }
    }
}
