/*
 * Inspector settings for a bullet's trail: the prefab to pull, its offset from the bullet, and the
 * delay before the trail is pooled after the bullet disappears.
 */
using System;

using UnityEngine;

namespace Calretro.Game.Units.Bullets.Helper
{
	[Serializable]
	public class ObjectFollow
	{
		public GameObject obiect;
		public Vector3 position;
		public float endTime = 2f;
	}
}
