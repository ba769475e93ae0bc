/*
 * Polls the target GameObject at a fixed interval and treats its deactivation as the trigger being
 * entered, driving the inherited Switch and isInside flags.
 */
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Fx
{
    public class FxTriggerTarget : FxTriggerBase
    {
        public GameObject target;

        protected override IEnumerator SearchUnit()
        {
            while (true)
            {
                if (!target.activeSelf)
                {                    
                    // While the target stays inactive, both flags are re-set to true on every
                    // poll.
                    Switch = isInside = true;
                }
                else
                {
                    isInside = false;
                    if (isSwitcher && Switch)
                    {
                        // A new ActivateSwitcher coroutine starts on each poll where Switch is
                        // still true.
                        StartCoroutine(ActivateSwitcher()); 
                    }
                }
                yield return new WaitForSeconds(UPDATE_WAIT_TIME);
            }
        }
    }
}
