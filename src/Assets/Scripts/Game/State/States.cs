/*
 * Runs a state machine whose states are iterator methods yielding bool, plus two string-keyed
 * dictionaries (bool markers and objects) that the states can share. Update advances the current
 * iterator one step. When the iterator ends or yields false, the state queued by SetState starts,
 * or the machine stops if none is queued. A state switches by calling SetState and then ending.
 */
using System.Collections;
using System.Collections.Generic;


namespace Calretro.Game.State
{
    public class States
    {
        public delegate IEnumerator<bool> StateMethod();

        IEnumerator<bool> enumState;

        StateMethod newState;
        StateMethod currentState;

        Dictionary<string, bool> markerBool = new Dictionary<string, bool>();
        Dictionary<string, object> storage = new Dictionary<string, object>();

        public States(StateMethod method) { SetState(method); }

        public void SetMarkerBool(string key, bool val = true) { try { markerBool[key] = val; } catch (KeyNotFoundException) { markerBool.Add(key, val); } }
        /// <summary>
        /// A missing key returns false (null in the storage variants) and is added with that
        /// default, so later reads find it.
        /// </summary>
        public bool GetMarkerBool(string key) { bool b = false; try { b = markerBool[key]; } catch (KeyNotFoundException) { markerBool.Add(key, false); } return b; }
        /// <summary>
        /// Reads the marker and resets it to false, so it works as a one-shot flag.
        /// </summary>
        public bool GetMarkerBoolAndClean(string key) { bool b = false; try { b = markerBool[key]; markerBool[key] = false; } catch (KeyNotFoundException) { markerBool.Add(key, false); } return b; }

        public void SetStorage(string key, object obj) { try { storage[key] = obj; } catch (KeyNotFoundException) { storage.Add(key, obj); } }
        public object GetStorage(string key) { object obj = null; try { obj = storage[key]; } catch (KeyNotFoundException) { storage.Add(key, null); } return obj; }
        public object GetStorageAndClean(string key) { object obj = null; try { obj = storage[key]; storage[key] = null; } catch (KeyNotFoundException) { storage.Add(key, null); } return obj; }
        
        /// <summary>
        /// With no running iterator, as in the constructor, the state starts at once. Otherwise it
        /// waits in newState, replacing any earlier pending state, until the current one finishes.
        /// </summary>
        public void SetState(StateMethod newState) { this.newState = newState; if (enumState == null) { enumState = this.newState(); currentState = newState; this.newState = null; } }
        public void Update() { if (enumState != null) if (!enumState.MoveNext() || !enumState.Current) { enumState = (newState != null) ? newState() : null; currentState = newState; newState = null; } }
        
        public void CleanStorage() { storage.Clear(); }
        public void CleanMarker() { markerBool.Clear(); }

        public void CleanUnitInStorage(string key) { storage.Remove(key); }
        public void CleanUnitMarker(string key) { markerBool.Remove(key); }

        public override bool Equals(object obj) { if (obj == null) return false; States s = obj as States; if (!s) return false; return currentState == s.currentState; }
        public bool Equals(States s) { if (!s) return false; return currentState == s.currentState; }
        public override int GetHashCode() { return currentState != null ? currentState.GetHashCode() : 0; }

        /// <summary>
        /// The cast to object keeps this null test away from the custom == and != operators.
        /// </summary>
        public static implicit operator bool(States s) { return (object)s != null; }
        /// <summary>
        /// Compares the running state's delegate; a null machine or null method makes == false and
        /// != true.
        /// </summary>
        public static bool operator ==(States s, StateMethod m) { if (m == null || (object)s == null) { return false; } return s.currentState == m; }
        public static bool operator !=(States s, StateMethod m) { if ((object)s == null || m == null) { return true; } return s.currentState != m; }
    }
}
