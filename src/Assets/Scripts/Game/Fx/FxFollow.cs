using UnityEngine;

namespace Calretro.Game.Fx {

	/// <summary>
	/// Keeps its object at someObject's position plus offsetPosition.
	/// </summary>
	public class FxFollow : MonoBehaviour {

		public Transform	someObject;
		public Vector3		offsetPosition;

		/// <summary>
		/// Runs in LateUpdate so the target has already moved this frame; without a target the
		/// object stays where it is.
		/// </summary>
		public void LateUpdate () {

			if ( someObject != null ) {
				transform.position = someObject.position + offsetPosition;
			}

		}

	}

}
