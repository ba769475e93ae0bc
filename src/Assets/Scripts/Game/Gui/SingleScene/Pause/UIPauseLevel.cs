/*
 * Scene pause menu reached through SingleTemp. Its States machine waits for Start or Escape,
 * pauses units via UnitPauseManager and raises the pause flag, then in StPause waits for a marker
 * set by OnShowContinue, OnShowExit or OnShowRestore. Continue lowers the flag and unpauses once
 * the animator is back in Pause_idle; exit and restart play the exit animation to Pause_exit_end,
 * then load the menu scene or reload the current level.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Fx;

namespace Calretro.Game.Gui.SingleScene.Pause
{
		public class UIPauseLevel : SingleTemp<UIPauseLevel>
		{
		protected Animator anim;
		protected States state;


		public string menuLevelName = "menu_main";


		public bool isPauseOn
		{
			get{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_on");
			}
		}
		public bool isIdle
		{
			get{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_idle");
			}
		}
		public bool isExit
		{
			get{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Pause_exit_end");
			}
		}

		/// <summary>
		/// These only set markers; StPause is the only state that reads them.
		/// </summary>
		public void OnShowContinue()
		{
			state.SetMarkerBool("continue", true);
		}
		public void OnShowExit()
		{
			state.SetMarkerBool("exit", true);
		}
		public void OnShowRestore()
		{
			state.SetMarkerBool("restart", true);
		}
		

		
		public override void Awake()
		{
			base.Awake();
			anim = GetComponent<Animator>();
		}
		
		
		public void Start()
		{
			state = new States(StIdle);
		}

		public void Update()
		{
			state.Update();
		}
		
		
		protected virtual IEnumerator<bool> StIdle()
		{

			while(true)
			{
				if(Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.Escape))
				{
					state.SetState(StShow);
					break;
				}
				yield return true;
			}
		}

		protected IEnumerator<bool> StShow()
		{
			SingleTemp<UnitPauseManager>.instance.OnPause(true);

			anim.SetBool("pause", true);
			do
			{
				yield return true;
			}
			while(!isPauseOn);

			state.SetState(StPause);
		}

		protected virtual IEnumerator<bool> StPause()
		{
			while(true)
			{
				// Checked in order continue, exit, restart, so continue wins if several arrive
				// together.
				if(state.GetMarkerBoolAndClean("continue"))
				{
					state.SetState(StPressContinue);
					break;
				}
				if(state.GetMarkerBoolAndClean("exit"))
				{
					state.SetState(StPressExit);
					break;
				}
				if(state.GetMarkerBoolAndClean("restart"))
				{
					state.SetState(StPressRestore);
					break;
				}
				yield return true;
			}
		}
		
		protected IEnumerator<bool> StPressContinue()
		{
			anim.SetBool("pause", false);
			do
			{
				yield return true;
			}
			while(!isIdle);
			state.SetState(StIdle);

			// Runs after SetState in the same step, so units resume only once the animator reaches
			// Pause_idle.
			SingleTemp<UnitPauseManager>.instance.OnPause(false);
		}
		
		
		protected IEnumerator<bool> StPressExit()
		{
            anim.SetBool("isExit", true);

            do
            {
                yield return true;
            }
            while (!isExit);
			FxLoaderView.LoadScene(menuLevelName);

			// After the load starts this state idles forever, so no more pause input is read.
			while(true)
				yield return true;
		}
		
		protected IEnumerator<bool> StPressRestore()
		{
			anim.SetBool("isExit", true);

			do
			{
				yield return true;
			}
			while(!isExit);
			FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
			
			while(true)
				yield return true;
		}
	}
}
