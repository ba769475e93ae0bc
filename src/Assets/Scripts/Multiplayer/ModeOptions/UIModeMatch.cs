/*
 * Drives the options panel for one match type. Its option rows (children "1", "2", … then "go")
 * are gathered into a linked list in Awake and filled from the Modesdoc settings in Initiation. A
 * coroutine state machine, built each time the panel is shown and stepped in Update, moves the
 * selection, closes the panel or writes a row's value back. Rows signal through OnSaveValues and
 * OnGo, which set markers that StCurrent consumes on its next step.
 */
using System.Collections.Generic;
using Calretro.Game.Inputs;
using Calretro.Game.State;
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeMatch : UnityEngine.MonoBehaviour
    {
        public  bool isShow
        {
            get { return this.gameObject.activeSelf; }
            set
            {
                // Showing a panel that is already visible returns early, so its running state
                // machine is not restarted.
                if (value && this.gameObject.activeSelf) return;
                
                this.gameObject.SetActive(value);
                if (value)
                {
                    // Each fresh show starts again at StIdle, which resets the selection to the
                    // last row.
                    state = new States(StIdle);
                }
                else 
                {
                    if (currentUnit != null)
                    {
                        this.currentUnit.Value.isUsed = false;
                    }
                    currentUnit = null;
                }
            }
        }

        public MatchTypes type;
        private System.Collections.Generic.LinkedList<UIModeUnit> units;
        private Calretro.Game.State.States state;
        private PropertyControl joy;
        private System.Collections.Generic.List<PropertyControl> keys = new System.Collections.Generic.List<PropertyControl>();
        private Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Modesdoc modes;

        private System.Collections.Generic.LinkedListNode<UIModeUnit> _currentUnit;
        /// <summary>
        /// Assigning moves the isUsed flag: the old node's row is cleared, and the new node's row
        /// is set; null clears it without selecting anything.
        /// </summary>
        private System.Collections.Generic.LinkedListNode<UIModeUnit> currentUnit
        {
            get { return _currentUnit; }
            set 
            {
                if (this._currentUnit != null)
                {
                    this._currentUnit.Value.isUsed = false;
                }

                _currentUnit = value;

                if (value != null)
                {
                    this._currentUnit.Value.isUsed = true;
                }
            }
        }

        /// <summary>
        /// The row is parked in state storage under "save_values"; StCurrent reads the marker and
        /// switches to StSaveValues, which fetches the row from storage.
        /// </summary>
        public void OnSaveValues(UIModeUnit unit)
        {
            state.SetMarkerBool("save_values", true);
            state.SetStorage("save_values", unit);
        }

        public void OnGo()
        {
            state.SetMarkerBool("mode unit go", true);
        }

        public void Awake()
        {
            TakeAllUnits();

            currentUnit = null;
        }

        public void Start()
        {
            // joy and keys are read by the states, so Start has to run before the panel is first
            // shown.
            joy = Calretro.Game.Singleton.SingleDontDestroy<InputControl>.instance.joypad;
            keys = Calretro.Game.Singleton.SingleDontDestroy<InputControl>.instance.keyboardAll;
        }

        public void Update()
        {
            // state stays unset until isShow is first set to true.
            if (state)
            {
                state.Update();
            }
        }

        /// <summary>
        /// Each row whose nameMode matches one of the three properties gets that value as text;
        /// other rows, such as "go", keep theirs. For example bestOff 3 becomes "3" and knife true
        /// becomes "True", which int.Parse and bool.Parse accept again in StSaveValues.
        /// </summary>
        public void Initiation(Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Modesdoc modes)
        {
            this.modes = modes;
            var mode = this.modes.GetMode(type);

            foreach (var unit in units)
            {
                if (unit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_KNIFE)
                {
                    unit.modeValue = mode.knife.ToString();
                }
                else if (unit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_BEST_OFF)
                {
                    unit.modeValue = mode.bestOff.ToString();
                }
                else if (unit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_GRENADE)
                {
                    unit.modeValue = mode.grenade.ToString();
                }
            }
        }

        private void TakeAllUnits()
        {
            // Repeated calls keep the list built the first time.
            if (units != null) return;
            units = new LinkedList<UIModeUnit>();
            
            UIModeUnit unit = null;
            UnityEngine.Transform tr = null;
            
            // childCount only bounds how many numbers are tried: children are looked up by name
            // "1", "2", … in order, and the loop stops at the first missing one, so with "1", "2"
            // and "4" only rows 1 and 2 are taken.
            for (int i = 0, j = this.transform.childCount; i < j; i++ )
            {
                tr = this.transform.FindChild((i+1).ToString());
                if (tr == null) break;

                unit = tr.GetComponent<UIModeUnit>();
                if (unit != null)
                {
                    units.AddLast(unit);
                }
            }

            // "go" is appended last, so it becomes units.Last, the row StIdle selects.
            tr = this.transform.FindChild("go");
            if (tr != null)
            {
                unit = tr.GetComponent<UIModeUnit>();
                if (unit != null)
                {
                    units.AddLast(unit);
                }
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StIdle()
        {
            currentUnit = units.Last;
            // One frame passes before StCurrent starts polling input.
            yield return true;

            state.SetState(StCurrent);
        }

        private System.Collections.Generic.IEnumerator<bool> StCurrent()
        {
            while (true)
            {
                // Input is ignored while the options screen's showMode flag is off. The checks run
                // in priority order and each match hands over to another state, so one action is
                // taken per frame; a marker behind a higher-priority branch is not cleared and
                // waits for a later step.
                if (Calretro.Game.Singleton.SingleTemp<UIModeOptions>.instance.isVisible)
                {
                    if (joy.IsUp || InputControl.IsKeyUp(keys))
                    {
                        state.SetState(StUp);
                        break;
                    }
                    else if (joy.IsDown || InputControl.IsKeyDown(keys))
                    {
                        state.SetState(StDown);
                        break;
                    }
                    else if (joy.IsBack || UnityEngine.Input.GetKey(UnityEngine.KeyCode.Escape))
                    {
                        state.SetState(StBack);
                        break;
                    }
                    else if (state.GetMarkerBoolAndClean("save_values"))
                    {
                        state.SetState(StSaveValues);
                        break;
                    }
                    else if (state.GetMarkerBoolAndClean("mode unit go"))
                    {
                        state.SetState(StGo);
                        break;
                    }
                }

                yield return true;
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StDown()
        {
            // There is no wraparound: down stops at the last row. Waiting for the key to be
            // released makes one press move a single row.
            if (currentUnit.Next != null)
            {
                currentUnit = currentUnit.Next;
            }

            while (joy.IsDown || InputControl.IsKeyDown(keys))
            {
                yield return true;
            }

            state.SetState(StCurrent);
        }

        private System.Collections.Generic.IEnumerator<bool> StUp()
        {
            // Up stops at the first row, and holding the key still moves one row only.
            if (currentUnit.Previous != null)
            {
                currentUnit = currentUnit.Previous;
            }

            while (joy.IsUp || InputControl.IsKeyUp(keys))
            {
                yield return true;
            }

            state.SetState(StCurrent);
        }

        private System.Collections.Generic.IEnumerator<bool> StBack()
        {
            // The state clears the parent screen's showMode flag, then waits frames until its
            // animator plays the idle state before ending.
            var modeOptions = this.transform.parent.GetComponent<UIModeOptions>();
            modeOptions.isVisible = false;
            
            while (true)
            {
                if (modeOptions.isHideAnimState)
                {
                    state.SetState(StEnd);
                    break;
                }
                yield return true;
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StEnd()
        {
            // Hiding deactivates the panel and clears the selection; the endless yield keeps the
            // state from finishing.
            this.isShow = false;
            while (true)
            {
                yield return true;
            }
        }

        private System.Collections.Generic.IEnumerator<bool> StGo()
        {
            // In this state the panel takes no more input.
            while (true)
                yield return true;
        }

        private System.Collections.Generic.IEnumerator<bool> StSaveValues()
        {
            var currentMode = modes.GetMode(type);
            // This local shadows the currentUnit property and holds the row stored by
            // OnSaveValues.
            var currentUnit = state.GetStorage("save_values") as UIModeUnit;

            if (currentUnit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_KNIFE)
            {
                currentMode.knife = bool.Parse(currentUnit.modeValue); 
            }
            else if (currentUnit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_BEST_OFF)
            {
                currentMode.bestOff = int.Parse(currentUnit.modeValue);
            }
            else if (currentUnit.nameMode == Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Mode.PROP_NAME_GRENADE)
            {
                currentMode.grenade = bool.Parse(currentUnit.modeValue);
            }

            // The whole document is saved, values of both panels included, and after one frame
            // control returns to StCurrent.
            Calretro.Game.Gui.Multiplayer.ModeOptions.XML.Modesdoc.Save(modes);
            yield return true;
            state.SetState(StCurrent);
        }
    }
}
