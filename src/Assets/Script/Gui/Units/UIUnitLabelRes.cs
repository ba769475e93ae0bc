/*
 * Cycles through the screen resolutions the display supports and shows the chosen one as a label
 * such as "1920x1080". Start builds a linked list from Screen.resolutions and places a cursor on
 * the current screen size. ChangeLeft and ChangeRight move the cursor to a neighbouring node
 * without wrapping, and each step briefly enlarges and tints the arrow. ConfirmSelected applies
 * the chosen size and keeps the current fullscreen setting. While the arrow effect runs, isPress
 * is true, and UIUnitSetRes reads it to hold back further steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Calretro.Game.Gui.Units
{
    public class UIUnitLabelRes : MonoBehaviour 
    {
        public AudioSource audioSource;
        public Color colorPress = Color.red;
        public float maxSizePress = 1.2f;
        public float showPressTime = 0.2f;

        /// <summary>
        /// True for the showPressTime seconds of an arrow effect.
        /// </summary>
        public bool isPress { get; private set; }

        private Text txt;
        private LinkedList<Resolution> allResolutions;
        /// <summary>
        /// Cursor into allResolutions. It stays null until Start finishes its one-second wait.
        /// </summary>
        private LinkedListNode<Resolution> currentResolution;
        private Transform leftButton;
        private Transform rightButton;
        private Image leftColor;
        private Image rightColor;

        private Resolution Txt { set { this.txt.text = string.Format("{0}x{1}", value.width, value.height); } }

        #region MonoBehaviour

        public void Awake()
        {
            this.txt = this.transform.FindChild("Text").GetComponent<Text>();
            this.leftButton = this.transform.FindChild("left");
            this.rightButton = this.transform.FindChild("right");
            this.leftColor = this.leftButton.GetComponent<Image>();
            this.rightColor = this.rightButton.GetComponent<Image>();
        }

        public IEnumerator Start()
        {
            yield return new WaitForSeconds(1);
            // Only width and height are compared, so when several entries share a size, such as
            // ones that differ only in refresh rate, the first of them is chosen.
            this.allResolutions = new LinkedList<Resolution>(Screen.resolutions);
            LinkedListNode<Resolution> currentRes = this.allResolutions.First;
            while (currentRes != null)
            {
                if( currentRes.Value.width == Screen.currentResolution.width) {
                    if ( currentRes.Value.height == Screen.currentResolution.height) {
                        this.currentResolution = currentRes;
                        break;
                    }
                }
                currentRes = currentRes.Next;
            }
            if (this.currentResolution == null)
            {
                // If the current size is not in the list, it is appended, so the cursor always
                // lands on a node and the end of the list can be reached by moving right.
                this.currentResolution = this.allResolutions.AddLast(Screen.currentResolution);
            }

            this.Txt = Screen.currentResolution;
        }

        #endregion

        #region Callbacks

        public void ChangeLeft()
        {
            LinkedListNode<Resolution> prev = this.currentResolution.Previous;
            // At either end of the list the step is ignored; selection never wraps around.
            if (prev != null)
            {
                this.currentResolution = prev;
                this.Txt = this.currentResolution.Value;
                StartCoroutine(this.ShowSelected(this.leftButton, this.leftColor));
            }
        }

        public void ChangeRight()
        {
            LinkedListNode<Resolution> next = this.currentResolution.Next;
            if (next != null)
            {
                this.currentResolution = next;
                this.Txt = this.currentResolution.Value;
                StartCoroutine(this.ShowSelected(this.rightButton, this.rightColor));
            }
        }

        public void ConfirmSelected()
        {
            Screen.SetResolution(this.currentResolution.Value.width, this.currentResolution.Value.height, Screen.fullScreen);
        }

        private IEnumerator ShowSelected(Transform button, Image img)
        {
            this.isPress = true;
            if (this.audioSource != null)
            {
                this.audioSource.Play();
            }

            button.transform.localScale = Vector3.one * this.maxSizePress;
            // The original colour is saved so it can be restored after the wait. Scale is reset to
            // 1 rather than restored.
            Color backupColor = img.color;
            img.color = this.colorPress;

            yield return new WaitForSeconds(this.showPressTime);
             
            button.transform.localScale = Vector3.one;
            img.color = backupColor;
            this.isPress = false;
        }

        #endregion
    }
}
