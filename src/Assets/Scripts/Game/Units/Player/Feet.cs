/*
 * Serializable data for two foot positions that share one radius; the constructor only copies its
 * three arguments into the fields.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

namespace Calretro.Game.Units.Player 
{
	[Serializable]
	public struct Feet {

		public Vector2 leftPosition;
		public Vector2 rightPosition;
		public float radius;

		public Feet(Vector2 left, Vector2 right, float radius) 
		{
			this.leftPosition = left;
			this.rightPosition = right;
			this.radius = radius;
		}
	}
}
