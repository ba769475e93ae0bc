/*
 * Moves one player's bar between the sibling markers "border down" and "border top", in proportion
 * to pointView out of maxPoints, easing toward that height each frame.
 */
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer.PointsCount
{
    public class ColumnView : UnityEngine.MonoBehaviour
    {

        public int playerId;
        public int pointView
        {
            get;
            set;
        }

        public int maxPoints
        {
            get;
            set;
        }

        private UnityEngine.Transform borderTop;
        private UnityEngine.Transform borderDown;
        private UnityEngine.Vector3 myPosition;

        public void Awake()
        {
            this.borderTop = this.transform.parent.FindChild("border top");
            this.borderDown = this.transform.parent.FindChild("border down");
            this.myPosition = new Vector3(this.transform.localPosition.x, this.borderDown.localPosition.y, this.transform.localPosition.z);
            // Defaults to 1 so the division in Update has a nonzero divisor until a real maximum
            // is set.
            maxPoints = 1;
        }

        public void Update()
        {
            var tempLerp = ((float)this.pointView / this.maxPoints);
            // For example, borders at y 0 and 200 with pointView 3 and maxPoints 6 give a target y
            // of 0 + 200 × 0.5 = 100.
            var plus = new Vector3(0f, Mathf.Abs(this.borderTop.localPosition.y - this.borderDown.localPosition.y) * tempLerp, 0f);

            // At 60 frames per second the factor is 0.1, so each frame closes a tenth of the
            // remaining gap.
            this.transform.localPosition = UnityEngine.Vector3.Lerp(this.transform.localPosition, myPosition + plus, UnityEngine.Time.deltaTime * 6f);
        }
    }
}
