/*
 * Gathers the VButton components on the direct children of this object, one for each button type,
 * and exposes their touch state as game inputs. Start fills the five fields by each button's type.
 * If two children share a type, the later one wins. A type with no child leaves its field null, so
 * the matching property throws. isUp reads the jump button and isDown reads the throw button, so
 * each of those pairs always reports the same value.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.State;

namespace Calretro.Game.Inputs.VControl
{
    public class VControl : SingleTemp<VControl>
    {

        public bool isShoot {
            get { return buttonFire.isPress; }
        }

        public bool isThrow
        {
            get { return buttonThrow.isPress; }
        }

        public bool isJump
        {
            get { return buttonJump.isPress; }
        }

        public bool isUp
        {
            get { return buttonJump.isPress; }
        }

        public bool isMove
        {
            get { return buttonLeft.isPress || buttonRight.isPress; }
        }

        /// <summary>
        /// Right and left add opposite unit vectors, so holding both gives Vector3.zero while
        /// isMove is still true.
        /// </summary>
        public Vector3 horizontalDirection {
            get {
                Vector3 direction = Vector3.zero;

                if (buttonRight.isPress)
                {
                    direction += Vector3.right;
                }
                if (buttonLeft.isPress)
                {
                    direction += Vector3.left;
                }

                return direction;
            }
        }

        public bool isDown
        {
            get { return buttonThrow.isPress; }
        }

        private VButton buttonLeft;
        private VButton buttonRight;
        private VButton buttonFire;
        private VButton buttonJump;
        private VButton buttonThrow;

        public void Start()
        {
            VButton tmpButton = null;
            foreach (Transform t in transform)
            {
                tmpButton = t.GetComponent<VButton>();
                if (tmpButton != null)
                {

                    switch(tmpButton.type){
                        case VButton.TypesButton.left: buttonLeft = tmpButton; break;
                        case VButton.TypesButton.right: buttonRight = tmpButton; break;
                        case VButton.TypesButton.fire : buttonFire = tmpButton; break;
                        case VButton.TypesButton.jump : buttonJump = tmpButton; break;
                        case VButton.TypesButton.throwGun : buttonThrow = tmpButton; break;
                    } 
                }
            }
        }
    }
}
