/*
 * Runs the level-complete screen as a state machine whose states are iterators that yield once per
 * frame. StIdle reads the menu and next-level scene names from the "Exit" object, waits for the
 * animator to leave "Fade_complete_wait", then polls markers that the button handlers set. Each
 * exit state clears "Guy_Completed", waits for "Fade_complete_out", requests the scene once, and
 * then stays parked.
 */
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Singleton;
using Calretro.Game.Fx;
using Calretro.Game.Units.Teleports;
using System.Collections;
using System.Collections.Generic;

using Calretro.Game.State;
using UnityEngine;


namespace Calretro.Game.Gui.MobileGUI.Level.Completed
{
    public class CompletedUI : SingleTemp<CompletedUI>
    {
        private Animator anim;
        private States states;

        private string sceneNameMenu;
        private string sceneNameNextLevel;

        /// <summary>
        /// Becomes true once the animator's base layer reaches the "Fade_complete_out" state.
        /// </summary>
        private bool isExit { get { return anim.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_out"); } }

        public void OnButtonMenu() { states.SetMarkerBool("menu", true); }
        public void OnButtonContinue() { states.SetMarkerBool("next", true); }

        public void Start()
        {
            anim = GetComponent<Animator>();
            states = new States(StIdle);
        }

        public void Update()
        {
            if (states)
                states.Update();
        }

        IEnumerator<bool> StIdle()
        {
            // Without an object named "Exit", both scene names stay null.
            GameObject exit = GameObject.Find("Exit");
            if (exit != null)
            {
                TeleBetweenLevels tbl = exit.GetComponent<TeleBetweenLevels>();
                sceneNameMenu = tbl.menuSceneName;
                sceneNameNextLevel = tbl.nextSceneName;
            }

            while (true)
            {
                // The yield comes before the check, so at least one frame passes before the wait
                // state is tested.
                yield return true;

                AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);

                if (!info.IsName("Fade_complete_wait"))
                    break;
            }

            while (true)
            {
                // "menu" is checked before "next", so if both are set in the same frame the menu
                // wins.
                if (states.GetMarkerBoolAndClean("menu"))
                {
                    states.SetState(StGotoMenu);
                    break;
                }
                else if (states.GetMarkerBoolAndClean("next"))
                {
                    states.SetState(StGotoNextLevel);
                    break;
                }

                yield return true;
            }
        }

        protected IEnumerator<bool> StGotoMenu()
        {
            anim.SetBool("Guy_Completed", false);

            do
            {
                yield return true;
            }
            while (!isExit);

            // The scene is requested only after the fade-out state has been reached.
            FxLoaderView.LoadScene(sceneNameMenu);

            // Looping forever keeps the machine in this state, so LoadScene is not called again.
            while (true)
            {
                yield return true;
            }
        }

        protected IEnumerator<bool> StGotoNextLevel()
        {
            anim.SetBool("Guy_Completed", false);

            do
            {
                yield return true;
            }
            while (!isExit);

            FxLoaderView.LoadScene(sceneNameNextLevel);

            while (true)
            {
                yield return true;
            }
        }
    }
}
