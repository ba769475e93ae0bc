using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.Inputs;

namespace Calretro.Game.Gui
{
    public class UIManagerInputKey : UIInputBase
    {
        private States state;

        private KeyCode? isKeyPress
        {
            get
            {
                KeyCode? code = this._isKeyPress;
                this._isKeyPress = null;
                return code;
            }
            set { this._isKeyPress = value; }
        }
        private KeyCode? _isKeyPress;

        public KeyIndex indexKey;

        public void OnGUI()
        {
            if (!this.isKeyActive)
                return;

            Event e = Event.current;
            if (e != null)
            {
                if (e.type == EventType.KeyUp)
                {
                    this.isKeyPress = e.keyCode;
                }
            }
        }

        public void Start()
        {
            this.state = new States(this.StIdle);
        }

        public void Update()
        {
            this.state.Update();
        }

        public void Check(KeyCode? newKey)
        {
            InputCanvas swap = SingleTemp<UIManagerInput>.instance.key1;
            if (this.TrySwap(swap, newKey))
                return;

            swap = SingleTemp<UIManagerInput>.instance.key2;
            if (this.TrySwap(swap, newKey))
                return;

            swap = SingleTemp<UIManagerInput>.instance.key3;
            if (this.TrySwap(swap, newKey))
                return;

            swap = SingleTemp<UIManagerInput>.instance.key4;
            if (this.TrySwap(swap, newKey))
                return;

            this.Txt = newKey;
        }

        private bool TrySwap(InputCanvas ic, KeyCode? newKey)
        {
            KeyCode? big = ic.up.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.down.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.left.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.right.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.shoot.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.throwGun.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            big = ic.jump.SwapKey(newKey, this.Txt);
            if (big.HasValue)
            {
                ic.RewriteValues();
                this.Txt = big;
                return true;
            }

            return false;
        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (PropertyKey.IsKeyRight(this.isKeyPress, true) || this.IsSomeButtonPressed)
                    if (this.isKeyActive)
                    {
                        this.state.SetState(this.StWaitForKey);
                        break;
                    }

                yield return true;
            }
        }

        private IEnumerator<bool> StWaitForKey()
        {
            while (true)
            {
                var key = this.isKeyPress;
                if (key != null)
                {
                    if (PropertyKey.IsKeyRight(key, false))
                    {
                        this.Check(key);
                        this.UnCheck();
                        break;
                    }

                    if (key.Value == KeyCode.Escape)
                    {
                        this.OnlyUnCheck();
                        break;
                    }
                }

                if (Input.GetButton("Back"))
                {
                    OnlyUnCheck();
                    break;
                }
                yield return true;
            }
            this.state.SetState(this.StIdle);
        }

        public enum KeyIndex : int
        {
            one, two, three, four
        }
    }
}
