/*
 * Turns a UI Image into a touch button. Every frame it raycasts each active touch through the
 * current EventSystem and sets isPress when any hit is this GameObject. A two-state coroutine
 * machine (idle and pressed) then swaps between the normal and pressed sprites and mirrors the
 * press in isPressDown. Start must run before Update, because it caches the Image and normal
 * sprite and builds the state machine in StIdle.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.State;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calretro.Game.Inputs.VControl
{
    public class VButton : MonoBehaviour
    {
        public enum TypesButton
        {
            left,
            right,
            fire,
            jump,
            throwGun
        }

        public TypesButton type;

        public bool isPress { get; private set; }
        public bool isPressDown { get; private set; }

        public Sprite imageSourcePressed;
        private Sprite imageSourceNormal;

        private Image img;
        private GraphicRaycaster canvas;

        private GameObject gObj;

        private States states;

        void Start()
        {
            img = GetComponent<Image>();
            gObj = gameObject;
            // The sprite set on the Image in the editor becomes the idle look, so
            // imageSourcePressed is the only sprite to assign.
            imageSourceNormal = img.sprite;
            states = new States(StIdle);
        }

        void Update()
        {
            // Touches are read first so the state step below reacts to this frame's press.
            CheckPress();
            if (states)
            {
                states.Update();
            }
        }

        private void CheckPress()
        {
            // Cleared each frame, so it stays false when there are no touches or none is over the
            // button.
            isPress = false;
            foreach (Touch t in Input.touches)
            {
                
                PointerEventData p = new PointerEventData(EventSystem.current);
                p.position = t.position;
                List<RaycastResult> list = new List<RaycastResult>();
                EventSystem.current.RaycastAll(p, list);
                
                // Every hit is checked, not just the topmost, so a graphic drawn over the button
                // does not block it.
                foreach (RaycastResult res in list)
                {
                    if (gObj == res.gameObject)
                    {
                        isPress = true;
                        break;
                    }
                }
            }
        }

        IEnumerator<bool> StIdle()
        {
            img.sprite = imageSourceNormal;
            isPressDown = false;
            while (true)
            {
                if (isPress)
                {
                    states.SetState(StPressed);
                    break;
                }
                yield return true;
            }
        }

        IEnumerator<bool> StPressed()
        {
            img.sprite = imageSourcePressed;
            isPressDown = true;

            // The do-while yields before testing isPress, so the pressed sprite shows for at least
            // one step.
            do
            {
                yield return true;
            } while (isPress);

            states.SetState(StIdle);
        }
    }
}
