/*
 * Adds a pause button, restart handling and button-driven transitions to the inherited pause state
 * machine. Each button handler sets a named marker. StIdle switches to StShow once "is pause" is
 * set, StPause sends "continue", "exit" or "restart" to its handler state, and StPressRestart
 * reloads the current level once the exit animation ends.
 */
using Calretro.Game.Fx;
using Calretro.Game.Gui.SingleScene.Pause;
using System.Collections.Generic;

namespace Calretro.Game.Gui.MobileGUI.Level.Pause
{
    public class PauseUI : UIPauseLevel
    {
        public void OnButtonMenu() { state.SetMarkerBool("exit", true); }
        public void OnButtonContinue() { state.SetMarkerBool("continue", true); }
        public void OnButtonRestart() { state.SetMarkerBool("restart", true); }
        public void OnButtonPause() { state.SetMarkerBool("is pause", true); }

        protected override IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // The marker is consumed when read, so one press triggers one transition.
                if (state.GetMarkerBoolAndClean("is pause"))
                {
                    state.SetState(StShow);
                    break;
                }

                yield return true;
            }
        }

        protected override IEnumerator<bool> StPause()
        {
            while (true)
            {
                // Checked in order continue, exit, restart; if several are set in the same frame,
                // only the first is acted on and consumed.
                if (state.GetMarkerBoolAndClean("continue"))
                {
                    state.SetState(StPressContinue);
                    break;
                }
                else if (state.GetMarkerBoolAndClean("exit"))
                {
                    state.SetState(StPressExit);
                    break;
                }
                else if (state.GetMarkerBoolAndClean("restart"))
                {
                    state.SetState(StPressRestart);
                    break;
                }

                yield return true;
            }
        }

        protected IEnumerator<bool> StPressRestart()
        {
            // Starts the closing animation; the loop below waits for the inherited isExit to
            // become true.
            anim.SetBool("isExit", true);

            do
            {
                yield return true;
            }
            while (!isExit);

            // Reloads the level that FxLoaderView reports as current.
            FxLoaderView.LoadScene(FxLoaderView.currentLevelName);

            // Parks the state machine so the reload is requested only once.
            while (true)
            {
                yield return true;
            }
        }
    }
}
