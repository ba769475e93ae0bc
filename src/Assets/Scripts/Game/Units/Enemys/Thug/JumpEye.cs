/*
 * Chooses which of two child JumpEyeZone checks applies, by the parent thug's facing, and gives
 * both the same layer mask built from jumpLayers. Start needs children left and right with
 * JumpEyeZone, and an EnemyThug on the parent.
 */
using UnityEngine;

namespace Calretro.Game.Units.Enemys.Thug
{
    public class JumpEye :MonoBehaviour
    {
		private JumpEyeZone jumpZoneLeft;
		private JumpEyeZone jumpZoneRight;
        private EnemyThug thug;

		public string[] jumpLayers;
		private int layers;

        public bool isCanJump
        {
            // Facing left (Direction.x < 0) reads the left zone; otherwise the right zone is read.
            get { return thug.Direction.x < 0 ? jumpZoneLeft.isCanJump : jumpZoneRight.isCanJump; }
        }

        public void Start()
        {
            jumpZoneLeft = transform.FindChild("left").GetComponent<JumpEyeZone>();
            jumpZoneRight = transform.FindChild("right").GetComponent<JumpEyeZone>();
			thug = transform.parent.GetComponent<EnemyThug> ();

			// create layer
			layers = LayersManager.GetLayerMask(jumpLayers);

			// set layers
			jumpZoneLeft.layers = jumpZoneRight.layers = layers;
        }
    }
}
