/*
 * Pairs a 3D respawn position with a 2D direction, both given to the constructor.
 */
using UnityEngine;

namespace Calretro.Game.Respawn
{
	public class RespawnPoint
	{
		public Vector3 position;
		public Vector2 direction;
		
		public RespawnPoint(Vector3 p, Vector2 d)
		{
			this.position = p;
			this.direction = d;
		}
	}
}
