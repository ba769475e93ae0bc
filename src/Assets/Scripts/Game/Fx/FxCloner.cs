/*
 * Spawns copies of randomly chosen objects at this object's position on a jittered timer, starting
 * on every enable after an optional delay. Clones can be destroyed after liveTime, capped in total
 * by maxCountClone, or held to holdMaxCount alive at once. The last limit works by tracking clones
 * in allClone and pausing until one of them is gone or inactive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Calretro.Game.Fx
{

    public class FxCloner : MonoBehaviour
    {

        [Tooltip("Prefab or object in scene to cloning")]
        public GameObject[] cloneObj = null;
        [Tooltip("The time inteval between object clones")]
        public float repeatTime = 3;
        [Tooltip("Rates offest ot the release to a new object (1 = 100% and 0.5 is 50%)")]
        [Range(0, 10)] public float repeatTimeOffsetRate = 1;
       
        [Tooltip("Is the live time of the object, when is 0 then is infinite live time")]
        public float liveTime = 1;
        [Tooltip("maximum count of object clone when FxCloner turns off (if number is 0 then is infinity)")]
        public int maxCountClone = 0;
        [Tooltip("hold cloning to max number od screan if number is greathe than zero")]
        public int holdMaxCount = 0;
        public float startDelay = 0;
        public bool isWithoutRotation = false;

        private List<GameObject> allClone = new List<GameObject>();
        private int currentCountClone = 0;

        private GameObject cloneRandomObject { get { return cloneObj[Utils.RandomRange(0, cloneObj.Length-1)]; } }

        /// <summary>
        /// When the list is full, the first destroyed or inactive clone is dropped and false is
        /// returned to free its slot. True means every tracked clone is still alive and spawning
        /// must wait. Destroyed Unity objects compare equal to null, which is how expired clones
        /// are detected.
        /// </summary>
        private bool IsHoldToMax
        {
            get
            {
                if (allClone.Count >= holdMaxCount)
                {
                    int index = -1;
                    GameObject clone = null;
                    for (int i = 0, count = allClone.Count; i < count; ++i)
                    {
                        clone = allClone[i];
                        if (clone == null || !clone.activeSelf)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (index > -1)
                    {
                        allClone.RemoveAt(index);
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }


        public void OnEnable()
        {
            if (Mathf.Abs(startDelay) > 0)
            {
                StartCoroutine(StartDelay());
            }
            else
            {
                StartCoroutine(Clone());
            }
        }

       
        private System.Collections.IEnumerator Clone()
        {
            System.DateTime now = System.DateTime.Now;
            // Reseeds Unity's random generator from the clock on each start, so the object choice
            // and delays differ between runs.
            Random.seed = (int)now.Ticks;
            
            currentCountClone = 0;


            do
            {
                GameObject g = Instantiate(cloneRandomObject, transform.position, isWithoutRotation ? Quaternion.identity : transform.rotation);
                // Activated explicitly so that an inactive source object still yields a live
                // clone.
                g.SetActive(true);

                HoldClone(g);

                if (liveTime > 0)
                {
                    Destroy(g, liveTime);
                }

                // The two limits are exclusive: when holdMaxCount is positive, maxCountClone is
                // never checked.
                if (holdMaxCount > 0)
                {
                    while (IsHoldToMax)
                    {
                        yield return new WaitForSeconds(.1f);
                    }
                }
                else
                if (maxCountClone > 0 && ++currentCountClone == maxCountClone)
                {
                    // Deactivating the whole object stops this coroutine. Enabling it again runs
                    // OnEnable, which starts over with the count at zero.
                    gameObject.SetActive(false);
                    yield break;
                }

                // The delay lies between repeatTime and repeatTime*(1+rate). With repeatTime 3 and
                // rate 1, that is 3 to 6 s.
                yield return new WaitForSeconds(repeatTime + Random.value * repeatTimeOffsetRate * repeatTime);

            } while (enabled);

        }
        
        private void HoldClone(GameObject g)
        {
            if (holdMaxCount > 0)
            {
                allClone.Add(g);
            }
        }

        private System.Collections.IEnumerator StartDelay()
        {
            yield return new WaitForSeconds(startDelay);
            StartCoroutine(Clone());
        }
    }

}
