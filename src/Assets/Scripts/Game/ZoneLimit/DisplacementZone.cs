/*
 * Axis-aligned rectangle, given by centre and size, that carries a camera displacement vector.
 * IsInside tests a point against its corners; for example, centre (10,0) and size (4,2) give
 * corners (8,-1) and (12,1).
 */
using UnityEngine;

namespace Calretro.Game.ZoneLimit {
	public class DisplacementZone {
		
		public DisplacementZone( Vector2 pos, Vector2 size, Vector2 displacement ) {
			this.position = pos;
			this.size = size;
			this.displacement = displacement;
		}
		
		public Vector2 position { get; private set; }
		public Vector2 size { get; private set; }
		public Vector2 displacement { get; private set; }
		
		
		public bool IsInside( Vector2 pos ) {
			Vector2 sizeHalf = size * .5f;
			return Utils.IsPointInRectangle( position - sizeHalf, position + sizeHalf, pos );
		}
		
	}
	
}
