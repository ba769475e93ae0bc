/*
 * Base behaviour for one rebindable input button in a menu. It shows the bound key or joypad
 * button name in a child Text. While a binding is being entered, it turns off the current
 * EventSystem object and shows an insert marker. StartInputKey enters that mode. UnCheck or
 * OnlyUnCheck leave it, turn the EventSystem back on and reselect a button. UnCheck waits first,
 * then saves the owning InputCanvas.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Calretro.Game.Gui
{
    public class UIInputBase : MonoBehaviour
    {
        public UIInputType type;
        public InputCanvas Canvas { get; set; }
        /// <summary>
        /// Txt and StringTxt both fetch and cache the Text on the child named Text on first use.
        /// Txt keeps its KeyCode in a separate field, so the getter returns that stored code rather
        /// than the shown text, and the setter writes the code's name.
        /// </summary>
        public KeyCode? Txt
        {
            get
            {
                if (this._txt == null)
                {
                    var child = this.transform.FindChild("Text");
                    if (child != null)
                        this._txt = child.GetComponent<Text>();
                }
                return this._currentTxtCode;
            }
            set
            {
                if (this._txt == null)
                {
                    var child = this.transform.FindChild("Text");
                    if (child != null)
                        this._txt = child.GetComponent<Text>();
                }
                this._currentTxtCode = value;
                this._txt.text = this._currentTxtCode.ToString();
            }
        }
        public string StringTxt
        {
            get
            {
                if (this._txt == null)
                {
                    var child = this.transform.FindChild("Text");
                    if (child != null)
                        this._txt = child.GetComponent<Text>();
                }
                return this._txt.text;
            }
            set
            {
                if (this._txt == null)
                {
                    var child = this.transform.FindChild("Text");
                    if (child != null)
                        this._txt = child.GetComponent<Text>();
                }
                this._txt.text = value;
            }
        }

        public float waitForSelectDown = 1f;
        protected bool isKeyActive = false;
        /// <summary>
        /// Setting this also shows or hides the child named insert, if one exists, so the marker
        /// follows the binding mode.
        /// </summary>
        protected bool InsertView
        {
            get { return this.isKeyActive; }
            set
            {
                var child = this.transform.FindChild("insert");
                if (child != null)
                    child.gameObject.SetActive(value);
                this.isKeyActive = value;
            }
        }

        protected bool IsSomeButtonPressed
        {
            get
            {
                return Input.GetButton("A") || Input.GetButton("B") || Input.GetButton("X") || Input.GetButton("Y");
            }
        }


        protected GameObject currentEvent;

        private Text _txt;
        private KeyCode? _currentTxtCode;

        /// <summary>
        /// Saves the EventSystem's object before turning it off, so UnCheck and OnlyUnCheck turn
        /// the same object back on; call this before either of them.
        /// </summary>
        public void StartInputKey()
        {
            this.currentEvent = EventSystem.current.gameObject;
            this.currentEvent.SetActive(false);
            this.InsertView = true;
        }

        /// <summary>
        /// Called when another input takes newButton. If this one shows newButton, it takes
        /// oldButton and newButton is returned; otherwise null. Example: showing A, SwapJoy("A",
        /// "B") shows B and returns "A".
        /// </summary>
        public string SwapJoy(string newButton, string oldButton)
        {
            if (this.StringTxt == newButton)
            {
                this.StringTxt = oldButton;
                return newButton;
            }
            return null;
        }

        /// <summary>
        /// Keyboard version of SwapJoy that compares stored KeyCodes; returns null when nothing is
        /// bound here or the codes differ.
        /// </summary>
        public KeyCode? SwapKey(KeyCode? newKey, KeyCode? oldKey)
        {
            if (this.Txt != null)
                if (this.Txt.Value == newKey.Value)
                {
                    this.Txt = oldKey;
                    return newKey;
                }
            return null;
        }

        /// <summary>
        /// Waits waitForSelectDown seconds, then selects the Selectable below this button, or this
        /// button if there is none, and then saves the canvas.
        /// </summary>
        protected IEnumerator GoDown()
        {
            Button b = this.GetComponent<Button>();
            yield return new WaitForSeconds(this.waitForSelectDown);
            if (b != null)
            {
                Selectable s = b.FindSelectableOnDown();
                if (s != null)
                    s.Select();
                else
                    b.Select();
            }
            this.Canvas.SaveToProperty();
        }

        protected void UnCheck()
        {
            this.InsertView = false;
            this.currentEvent.SetActive(true);
            this.StartCoroutine(GoDown());
        }

        /// <summary>
        /// Ends binding mode like UnCheck, but reselects this button at once with no delay and no
        /// save.
        /// </summary>
        protected void OnlyUnCheck()
        {
            this.InsertView = false;
            this.currentEvent.SetActive(true);
            this.GetComponent<Button>().Select();
        }
    }
}
