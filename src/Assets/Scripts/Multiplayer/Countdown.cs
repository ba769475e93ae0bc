/*
 * Shows numbered child objects one per second, highest number first, then runs a callback.
 * StartCountdown stores the callback and starts the coroutine. StopCountdown cancels it, drops the
 * callback and hides every number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
    /// <summary>
    /// Класс обратного отсчета во время перемещения между уровнями
    /// </summary>
    public class Countdown : UnityEngine.MonoBehaviour
    {
        public bool isActive
        {
            get;
            private set;
        }

        private List<GameObject> counts = new List<GameObject>();
        private Action endEvent;

        public void Awake()
        {
            UnityEngine.Transform tr;
            // Children are looked up by the names "0" to childCount-1, so list position follows
            // the number. A missing name is skipped, and the later entries shift down.
            for (int i = 0, j = this.transform.childCount; i < j; i++)
            {
                tr = this.transform.FindChild(i.ToString());
                if (tr != null)
                {
                    this.counts.Add(tr.gameObject);
                    tr.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Запустить обратный отчет
        /// </summary>
        /// <param name="endEvent">метод после отчета</param>
        public void StartCountdown(Action endEvent)
        {
            this.isActive = true;
            this.endEvent = endEvent;

            this.StartCoroutine(Counter());
        }

        public void StopCountdown()
        {
            this.isActive = false;
            this.endEvent = null;
            this.StopAllCoroutines();
            foreach (var g in this.counts)
                g.SetActive(false);
        }

        private IEnumerator Counter()
        {
            // With children "0","1","2" this shows 2, then 1, then 0, each for one second, and
            // calls the callback after about three seconds.
            for (int i = this.counts.Count - 1; i >= 0; i-- )
            {
                // Clearing isActive ends the loop at the next step without calling the callback.
                if (!isActive)
                {
                    yield break;
                }

                this.counts[i].SetActive(true);
                yield return new WaitForSeconds(1f);
                this.counts[i].SetActive(false);
            }

            if (endEvent != null)
            {
                endEvent();
            }
            this.isActive = false;
        }
    }
}
