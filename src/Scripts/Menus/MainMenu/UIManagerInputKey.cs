/*
 * Rebinds one keyboard action in the options menu. OnGUI records the key of each KeyUp event while
 * this entry is active, and pressedKey hands that key out once and then clears it. The state
 * machine moves from StIdle to StWaitForKey when the entry is active and an allowed key was
 * released or some button is pressed, and then takes the next allowed key release. Check swaps the
 * key with whichever binding on the four UIManagerInput key canvases already holds it, or else
 * stores it directly.
 */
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

        /// <summary>
        /// Read-once: each get returns the last released key and resets it to null, so a release is
        /// seen by one read only.
        /// </summary>
        private KeyCode? pressedKey
        {
            get
            {
                KeyCode? code = this._pressedKey;
                this._pressedKey = null;
                return code;
            }
            set { this._pressedKey = value; }
        }
        private KeyCode? _pressedKey;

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
                    this.pressedKey = e.keyCode;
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

        /// <summary>
        /// Canvases are tried from key1 to key4, and the first successful TrySwap ends the search.
        /// Txt is set directly only when no canvas reported a swap.
        /// </summary>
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

        /// <summary>
        /// Tries up, down, left, right, shoot, throwGun and jump in that order. The first SwapKey
        /// result that has a value becomes Txt, and the canvas refreshes through RewriteValues.
        /// </summary>
        private bool TrySwap(InputCanvas ic, KeyCode? newKey)
        {
            KeyCode? swapped = ic.up.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.down.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.left.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.right.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.shoot.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.throwGun.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            swapped = ic.jump.SwapKey(newKey, this.Txt);
            if (swapped.HasValue)
            {
                ic.RewriteValues();
                this.Txt = swapped;
                return true;
            }

            return false;
        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // Reading pressedKey here consumes it, so the release that opens StWaitForKey
                // cannot also be taken as the new binding.
                if (PropertyKey.IsKeyAllowed(this.pressedKey, true) || this.IsSomeButtonPressed)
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
                var key = this.pressedKey;
                if (key != null)
                {
                    if (PropertyKey.IsKeyAllowed(key, false))
                    {
                        this.Check(key);
                        this.UnCheck();
                        break;
                    }

                    // Escape cancels only when IsKeyAllowed rejected it. Other rejected keys are
                    // ignored and the wait continues.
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
