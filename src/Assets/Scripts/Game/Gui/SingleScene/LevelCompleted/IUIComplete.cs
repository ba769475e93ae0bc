/*
 * Base for level-complete result panels, driven each frame by a States machine: it waits until the
 * parent Animator is in Fade_complete_wait, calls ShowResult once, then waits for Guy_Completed to
 * become false, calls HideResult once and idles for good.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Calretro.Game.State;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
	
		public abstract class IUIComplete : MonoBehaviour
		{
		protected Text txt;
		Animator anim;
		protected bool isUIVisible
		{
			get{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_wait");
			}
		}
		protected bool isComplete
		{
			get{
				return anim.GetBool("Guy_Completed");
			}
		}
		
		States states;

		public virtual void Start()
		{
			// txt stays null without a "count" child, so subclasses that write txt need one.
			Transform txtCount = this.transform.FindChild("count");
			if(txtCount!=null)
				txt = txtCount.GetComponent<Text>();

			// The Animator comes from the parent, not this object.
			anim = this.transform.parent.GetComponent<Animator>();
			states = new States(StIdle);
		}

		public virtual void Update()
		{
			states.Update();
		}

		protected virtual IEnumerator<bool> StIdle()
		{
			while(true)
			{
				if(isUIVisible)
				{
					states.SetState(StShowResult);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StShowResult()
		{
			ShowResult();
			while(true)
			{
				if(!isComplete)
				{
					states.SetState(StHideResult);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StHideResult()
		{
			HideResult();
			while(true)
			{
				yield return true;
			}
		}

		public abstract void ShowResult();

		public abstract void HideResult();
	}
}
