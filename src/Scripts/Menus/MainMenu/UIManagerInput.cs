/*
 * Singleton menu controller that ties five input panels to the settings held by the persistent
 * InputControl. Start first finds the panels, then loads the joypad settings and four keyboard
 * layouts into them.
 */
using UnityEngine;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui
{
    public class UIManagerInput : SingleTemp<UIManagerInput>
    {
        private static readonly string CHILD_INPUTS = "P{0}_Input";

        public InputCanvas joy { get; private set; }
        public InputCanvas key1 { get; private set; }
        public InputCanvas key2 { get; private set; }
        public InputCanvas key3 { get; private set; }
        public InputCanvas key4 { get; private set; }

        public void Start()
        {
            this.FindInputs();
            // This must follow FindInputs, because the canvas properties are only assigned there.
            this.joy.Read(SingleDontDestroy<InputControl>.instance.joypad);
            this.key1.Read(SingleDontDestroy<InputControl>.instance.Keyboard(0));
            this.key2.Read(SingleDontDestroy<InputControl>.instance.Keyboard(1));
            this.key3.Read(SingleDontDestroy<InputControl>.instance.Keyboard(2));
            this.key4.Read(SingleDontDestroy<InputControl>.instance.Keyboard(3));
        }

        private void FindInputs()
        {
            Transform panel = transform.FindChild("Panel");
            Transform child = null;
            // Panels are named P1_Input to P5_Input. Index 1 is the joypad and 2 to 5 map to
            // keyboards 0 to 3; a missing panel leaves its property null.
            for (int i = 1; i < 6; i++)
            {
                child = panel.FindChild(string.Format(CHILD_INPUTS, i));
                if (child != null)
                    switch (i)
                    {
                        case 1: this.joy = new InputCanvas(child); break;
                        case 2: this.key1 = new InputCanvas(child); break;
                        case 3: this.key2 = new InputCanvas(child); break;
                        case 4: this.key3 = new InputCanvas(child); break;
                        case 5: this.key4 = new InputCanvas(child); break;
                    }
            }
        }
    }
}
