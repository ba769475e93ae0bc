/*
 * Picks spawn spots from this object's children whose names are integers, pairing each with a
 * facing taken from the sign of the name. RandomPoint turns down a pick that lies close to either
 * of the last two accepted spots or that another player occupies, and returns null so the caller
 * can try again. GetViewPoint finds the numbered marker sprite of a spot from its position.
 */
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Respawn
{
	public class Respawn : SingleTemp<Respawn>
	{
		public GameObject[] multiPlayers;
		
		public bool isCoOp;
		private Transform[] points;
		private Vector2[] directions;
		
		private Vector3? lastPoint;
		private Vector3? otherPoint;
		
		public override void Awake ()
		{
			base.Awake ();
			// Only the object that holds the singleton instance builds the point lists.
			if (instance == this)
				FindPoints ();
		}
		
		/// <summary>
		/// Null means the pick was turned down: it is within 0.6 units (x and y only) of one of the
		/// last two accepted spots, or a player other than guy is within 2.5 units. With guy null,
		/// a nearby player does not block the spot.
		/// </summary>
		public RespawnPoint RandomPoint (GameObject guy)
		{
			int select = Utils.RandomRange(0, points.Length - 1);
			var point = points[select].position;
			var dir = directions[select];
			
			if (lastPoint != null && Vector2.Distance(point,(Vector3) lastPoint) < .6f)
				return null;
			
			if (otherPoint != null && Vector2.Distance(point,(Vector3) otherPoint) < .6f)
				return null;
			
			var onPlayer = Physics2D.OverlapCircle(point, 2.5f, LayersManager.LAYER_MASK_PLAYER);
			
			if (onPlayer != null && guy != null && guy != onPlayer.gameObject)
				return null;
			
			// The history shifts only on success, so the last two accepted spots are always the
			// ones remembered.
			otherPoint = lastPoint;
			lastPoint = point;
			return new RespawnPoint(point, dir);
		}
		
		public SpriteRenderer GetViewPoint(Vector3 position, int number)
		{
			foreach (var p in points)
			{
				if (Vector3.Distance(p.position, position) <= .6f)
				{
					return p.GetChild(0).FindChild(number.ToString()).GetComponent<SpriteRenderer>();
				}
			}
			
			return null;
		}
		
		private void FindPoints()
		{
			var trans = new System.Collections.Generic.List<Transform>();
			var directionsTrans = new System.Collections.Generic.List<Vector2>();
			
			for (int i = 0, count = transform.childCount; i < count; i++)
			{
				var child = transform.GetChild(i);
				int number = 0;
				if (int.TryParse(child.name, out number))
				{
					trans.Add(child);
					// A child named "-3" faces left (-1, 0), while "0" or "5" face right (1, 0).
					directionsTrans.Add(Vector2.right * (number < 0f ? -1f : 1f) );
				}
			}
			
			points = trans.ToArray();
			directions = directionsTrans.ToArray();
		}
	}
}
