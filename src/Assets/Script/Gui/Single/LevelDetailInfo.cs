/*
 * Shows the saved progress for the level named levelName. Awake caches the child objects:
 * "completed" must exist, while "coll_gun" and "coll_prints" are optional and their fields stay
 * null without them. Start asks MapManager for the level record. When there is none, nothing is
 * changed, so the scene's own initial state is what appears. When there is a record, the level is
 * marked completed, the gun icon shows on or off, the blueprint count is shown, and the next-level
 * button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro;

namespace Calretro.Game.Gui.Single
{
    public class LevelDetailInfo : MonoBehaviour 
    {
        public string levelName;
        public Button nextLevel;
        /// <summary>
        /// Denominator of the blueprint label. It is not checked against the collected count.
        /// </summary>
        public int allBluepirntsCount = 5;

        private GameObject completed;
        private Text blueprintCount;
        private GameObject collectedGun;

        private GameObject collectedGunOff;
        private GameObject collectedGunOn;

        #region MonoBehaviour

        public void Awake()
        {
            this.completed = this.transform.FindChild("completed").gameObject;

            Transform coll = this.transform.FindChild("coll_gun");
            if (coll != null)
            {
                this.collectedGun = coll.gameObject;       
                this.collectedGunOff = coll.FindChild("gun_off").gameObject;    
                this.collectedGunOn = coll.FindChild("gun_on").gameObject;                
            }

            Transform coll2 = this.transform.FindChild("coll_prints");
            if (coll2 != null)
            {
                this.blueprintCount = coll2.FindChild("print_count").GetComponent<Text>();
            }
        }

        public void Start()
        {
            Level l = SingleDontDestroy<MapManager>.instance.GetLevel(this.levelName);
            if (l != null)
            {
                
                // A saved record alone counts as completion; no other flag is checked.
                this.completed.SetActive(true);
                if (this.collectedGun != null)
                {
                    this.collectedGun.SetActive(true);
                    // The gun icon is on when the record holds a weapon and off otherwise.
                    if (l.weapon != null)
                    {
                        this.collectedGunOn.SetActive(true);
                        this.collectedGunOff.SetActive(false);
                    }
                    else
                    {
                        this.collectedGunOn.SetActive(false);
                        this.collectedGunOff.SetActive(true);
                    }
                }

                if (l.blueprint != null && this.blueprintCount != null)
                {
                    // Activates the coll_prints parent that holds the label. For example, with 3
                    // collected and the default total it shows "3 / 5".
                    this.blueprintCount.transform.parent.gameObject.SetActive(true);
                    this.blueprintCount.text = string.Format("{0} / {1}", l.blueprint.collected, this.allBluepirntsCount);                       
                }

                if (this.nextLevel != null)
                {
                    this.nextLevel.interactable = true;
                }

            }
        }
        #endregion
    }
}
