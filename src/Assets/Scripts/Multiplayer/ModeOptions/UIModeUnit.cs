/*
 * Drives one option tile of the match-mode menu with a small state machine that Update steps each
 * frame. The tile waits while unselected. On a jump press it either cycles to its next value and
 * asks the parent UIModeMatch to save, or, for the tile named "go", fades out, ends the music,
 * calls OnGo and loads the multiplayer level. Each value is a child object, and the current one is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;
using Calretro.Game.Music;
using Calretro.Game.ContainerMulti;
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeUnit : UnityEngine.MonoBehaviour
    {
        private static readonly Color COLOR_ACTIVE = new Color(0f, 0.49f, 0.3f);

        public string nameMode;

        public bool isUsed
        {
            set
            {
                this._isUsed = value;
                // The image and its original color are captured on first use, so clearing isUsed
                // restores the color the tile started with.
                if (img == null)
                {
                    this.img = this.GetComponent<Image>();
                    this.backupColor = this.img.color;
                }
                img.color = value? COLOR_ACTIVE : backupColor;

                // Any set, even to the same value, restarts the machine in StWait.
                this.states = new States(StWait);
            }

            get { return this._isUsed; }
        }
        
        public string modeValue
        {
            get { return this.objValue.Value.name; }
            // A name that matches no child leaves the current value unchanged.
            set 
            {
                for (var obj = this.txts.First; obj != null; obj = obj.Next)
                {
                    if (obj.Value.name == value)
                    {
                        objValue = obj; 
                        return;
                    }
                }
            }
        }

        private Image img;
        private Color backupColor;
        private LinkedList<GameObject> txts = new LinkedList<GameObject>();
        private LinkedListNode<GameObject> _objValue;
        private LinkedListNode<GameObject> objValue
        {
            set 
            {
                // The old child is hidden before the new one is shown, so a change swaps which
                // value is visible.
                if (this._objValue != null)
                {
                    this._objValue.Value.SetActive(false);
                }

                this._objValue = value;

                if (this._objValue != null)
                {
                    this._objValue.Value.SetActive(true);
                }
            } 
            get { return this._objValue; }
        }

        private UIModeMatch _parent;
        private UIModeMatch parent
        {
            get
            {
                if (_parent == null)
                {
                    // The parent is looked up once, on first use, from the direct parent
                    // transform.
                    this._parent = this.transform.parent.GetComponent<UIModeMatch>();
                }
                return this._parent;
            }
        }

        private PropertyControl joy;
        private List<PropertyControl> keys = new List<PropertyControl>();
        private Calretro.Game.State.States states;
        private bool _isUsed;

        public void Awake()
        {
            foreach (UnityEngine.Transform tr in this.transform)
            {
                txts.AddLast(tr.gameObject);
                // The "go" tile keeps all its children visible. Other tiles show nothing until a
                // value is selected.
                if (this.nameMode != "go")
                {
                    tr.gameObject.SetActive(false);
                }
            }
        }

        public void Start()
        {
            this.states = new States(StWait);
            joy = Calretro.Game.Singleton.SingleDontDestroy<InputControl>.instance.joypad;
            keys = Calretro.Game.Singleton.SingleDontDestroy<InputControl>.instance.keyboardAll;
        }

        public void Update()
        {
            if (states)
            {
                this.states.Update();
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StWait()
        {
            // Stays here while the tile is unused and the options screen is still in its show
            // animation. Either change ends the wait, and one more frame passes before idling.
            while (!this.isUsed && SingleTemp<UIModeOptions>.instance.isShowAnimState)
            {
                yield return true;
            }
            yield return true;
            this.states.SetState(StIdle);
        }

        private System.Collections.Generic.IEnumerator<bool> StIdle()
        {
            //тут придется избавиться перед выходом от кнопок джоя и клавы
            do
            {
                // Yields at least once, then holds until jump is released, so the press that led
                // here is not read as a new one.
                yield return true;
            }
            while (joy.IsJump || InputControl.IsKeyJump(keys));
            while (true)
            {
                if (joy.IsJump || InputControl.IsKeyJump(keys))
                {
                    this.states.SetState(StChange);
                    break;
                }
                else if (!this.isUsed)
                {
                    this.states.SetState(StWait);
                    break;
                }

                yield return true;
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StChange()
        {
            bool isGo = false;
            if (this.nameMode != "go")
            {
                // Values cycle: after the last child the first one is selected again.
                if (this.objValue.Next == null)
                {
                    this.objValue = this.txts.First;
                }
                else
                {
                    this.objValue = this.objValue.Next;
                }
            }
            else
            {
                isGo = true;
            }

            // Waits for jump to be released before saving or starting, so one press makes one
            // change.
            while (joy.IsJump || InputControl.IsKeyJump(keys))
            {
                yield return true;
            }
            yield return true;
            if (isGo)
            {
                states.SetState(StGo);
            }
            else
            {
                states.SetState(StSave);
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StSave()
        {
            this.parent.OnSaveValues(this);
            yield return true;

            this.states.SetState(StIdle);
        }

        private System.Collections.Generic.IEnumerator<bool> StGo()
        {
            var fade = GameObject.Find("FADE_IN_menu").GetComponent<Animator>();
            fade.SetBool("start", true);
            SingleDontDestroy<MusicManager>.instance.OnCurrentMusicEnd();

            //переход на сцену
            this.parent.OnGo();

            while (true)
            {
                // The scene loads only once the fade animator reaches "fade_in_menu_on", so the
                // screen is covered first.
                if (fade.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
                {
                    Calretro.Game.Fx.FxLoaderView.LoadScene(Calretro.Game.Singleton.SingleDontDestroy<ContainerMultiPlayer>.instance.GetMultiLevelName());
                    break;
                }

                yield return true;
            }

            // After loading starts, the machine stays here every frame and no longer reacts to
            // input.
            while (true)
            { 
                yield return true; 
            }
        }
    }
}
