/*
 * Base for trigger effects that turn a list of targets on or off as a group. A subclass supplies
 * the SearchUnit polling coroutine, which Start starts and OnEnable restarts, and it reports
 * presence by setting Switch and isInside. Each real change of Switch swaps the optional
 * "on"/"off" child sprites and applies every ActionObject, with an optional delay only when
 * switching on. For switchers, ActivateSwitcher keeps Switch on until the area has stayed empty
 * for switchTime.
 */
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Fx
{
    public abstract class FxTriggerBase : MonoBehaviour
    {
        public enum ActionType { turnOn, turnOff }
        public enum ComponentType { Script, GameObject, Animation, Audio }

        /// <summary>
        /// One target and what to do with it: action applies when Switch turns on and is inverted
        /// when it turns off, and turnAfterTime delays only the switch-on.
        /// </summary>
        [System.Serializable]
        public class ActionObject
        {
            public ComponentType component;

            public ActionType action;
            
            public GameObject target;
            public float turnAfterTime;
        }


        [Tooltip("switch is toggle entering the trigger - when we go out then switch to contrary")]
        public bool isSwitcher;

        [Tooltip("when we out then switch after time")]
        public float switchTime = 0.2f;

        [Tooltip("units to switch object")]
        public ActionObject[] actives;

        private GameObject spriteOn, spriteOff;
        private bool started;

        protected bool isInside;
        private bool _switch;
        protected bool Switch
        {
            get { return _switch; }
            set
            {
                // Setting the same value does nothing, so repeated polls that report presence do
                // not reapply the actions.
                if (value == _switch)
                    return;

                _switch = value;
                SpritesView = value;

                bool b = false;
                foreach (var unit in actives)
                {
                    // turnOn gives true and turnOff gives false, and both are inverted when Switch
                    // goes off: a turnOff unit is disabled on switch-on and enabled again on
                    // switch-off.
                    b = unit.action == ActionType.turnOn ? true : false;
                    b = value ? b : !b;  
                    switch (unit.component)
                    {
                        case ComponentType.Script:
                            // Script targets use the first MonoBehaviour that GetComponent returns
                            // on the target.
                            if (value && unit.turnAfterTime > 0f)
                                StartCoroutine(SwitchDelayComponent(unit.target.GetComponent<MonoBehaviour>(), unit.turnAfterTime, b));
                            else unit.target.GetComponent<MonoBehaviour>().enabled = b;
                            break;

                        case ComponentType.GameObject:
                            if (value && unit.turnAfterTime > 0f)
                                StartCoroutine(SwitchDelayGameObject(unit.target, unit.turnAfterTime, b));
                            else unit.target.SetActive(b);
                            break;

                        case ComponentType.Animation:
                            if (value && unit.turnAfterTime > 0f)
                                StartCoroutine(SwitchDelayAnimation(unit.target.GetComponent<Animation>(), unit.turnAfterTime, b));
                            else if (b) unit.target.GetComponent<Animation>().Play(); else unit.target.GetComponent<Animation>().Stop();
                            break;

                        case ComponentType.Audio:
                            if (value && unit.turnAfterTime > 0f)
                                StartCoroutine(SwitchDelayAudio(unit.target.GetComponent<AudioSource>(), unit.turnAfterTime, b));
                            else if (b) unit.target.GetComponent<AudioSource>().Play(); else unit.target.GetComponent<AudioSource>().Stop();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Either child may be missing; the "on" child shows when true and the "off" child when
        /// false.
        /// </summary>
        protected bool SpritesView { set { if (spriteOn != null) spriteOn.SetActive(value); if (spriteOff != null) spriteOff.SetActive(!value); } }
        
        public void Start()
        {
            var spon = transform.FindChild("on");
            var spof = transform.FindChild("off");
            
            spriteOn = spon != null ? spon.gameObject : null;
            spriteOff = spof != null ? spof.gameObject : null;
            SpritesView = false;

            started = true;
            StartCoroutine(SearchUnit());
        }

        public virtual void OnEnable()
        {
            // Start sets started, so the first OnEnable, which runs before Start, does not start a
            // second loop. Later re-enables restart it because Unity stops coroutines when the
            // GameObject is deactivated.
            if (started)
                StartCoroutine(SearchUnit());
        }

        protected IEnumerator SwitchDelayComponent(MonoBehaviour component, float time, bool action)
        {
            yield return new WaitForSeconds(time);
            component.enabled = action;
        }
        protected IEnumerator SwitchDelayGameObject(GameObject gameObject, float time, bool action)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(action);
        }
        protected IEnumerator SwitchDelayAnimation(Animation anim, float time, bool action)
        {
            yield return new WaitForSeconds(time);
            if (action) anim.Play(); else anim.Stop();
        }
        protected IEnumerator SwitchDelayAudio(AudioSource audio, float time, bool action)
        {
            yield return new WaitForSeconds(time);
            if (action) audio.Play(); else audio.Stop();
        }

        /// <summary>
        /// Waits until isInside has stayed false for longer than switchTime, moving the deadline
        /// forward on every poll that finds something inside, then turns Switch off. With
        /// switchTime 0.2 and polls every 0.1 s, Switch goes off about 0.2 to 0.3 s after the area
        /// empties.
        /// </summary>
        protected IEnumerator ActivateSwitcher()
        {
            float endSwitchTime = Time.time + switchTime;

            while (true)
            {
                if (!isInside)
                {
                    if (Time.time > endSwitchTime)
                        break;
                }
                else
                { // off Switch time when contact switcher and trigger
                    endSwitchTime = Time.time + switchTime;
                }

                yield return new WaitForSeconds(UPDATE_WAIT_TIME);
            }

            Switch = false;
        }
        protected abstract IEnumerator SearchUnit();

        /// <summary>
        /// Polling interval shared by the subclass search loops and ActivateSwitcher.
        /// </summary>
        public static readonly float UPDATE_WAIT_TIME = 0.1f;
    }
}
