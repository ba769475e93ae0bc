/*
 * Pairs the collider a NormalBullet struck with its impact point, for CollisionTypeTest.
 */
using UnityEngine;
namespace Calretro.Game.Units.Bullets.Helper
{
	public class BulletHit{
		public Collider2D collider;
		public Vector2 position;

		public BulletHit(Collider2D c, Vector2 p){
			collider = c;
			position = p;
		}
	}
}
