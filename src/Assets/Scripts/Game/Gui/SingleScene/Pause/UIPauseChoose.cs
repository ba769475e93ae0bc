/*
 * Yes/no prompt that reads input from the parent UIPauseStripe and reports the choice through
 * usedResult. It stays hidden until isShow is set, opens on No, switches on left/right moves with
 * a timed arrow highlight, and waits for the move to be released before taking more input.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.State;

namespace Calretro.Game.Gui.SingleScene.Pause
{
	public class UIPauseChoose : MonoBehaviour
	{
		public AudioSource audioClick;
		public float sizeOnChange = 1.2f;
		public Color colorOnChange = Color.red;
		public float timeOnChange = 0.25f;

		GameObject txtYes;
		GameObject txtNo;
		GameObject frame;
		States state;
		UIPauseStripe parent;
		UsedResult _usedResult;

		public bool isShow
		{
			get;
			set;
		}
		


		public UsedResult usedResult
		{
			get
			{
				return _usedResult;
			}
			private set
			{
				_usedResult = value;
			}
		}

		public void Awake()
		{
			txtYes = transform.FindChild("yes").gameObject;
			txtNo = transform.FindChild("no").gameObject;
			frame = transform.FindChild("frame").gameObject;
			parent = transform.parent.GetComponent<UIPauseStripe>();
		}


		public void Start()
		{
			state = new States(StIdle);
		}
		
		public void Update()
		{
			if(state!=null)
				state.Update();
		}
		
		IEnumerator<bool> StIdle()
		{
			usedResult = UsedResult.wait;
			txtYes.SetActive(false);
			txtNo.SetActive(false);
			frame.SetActive(false);


			while(true)
			{
				if(isShow)
				{
					state.SetState(StFirstShow);
					break;
				}
				
				yield return true;
			}
		}

		IEnumerator<bool> StFirstShow()
		{
			txtYes.SetActive(false);
			txtNo.SetActive(true);
			frame.SetActive(true);
			// One frame passes with No drawn before StIdleNo starts reading input.
			yield return true;
			state.SetState(StIdleNo);
		}

		IEnumerator<bool> StIdleYes()
		{
			usedResult = UsedResult.wait;
			while(true)
			{
				// A positive direction moves to No; StIdleNo uses a negative one to move to Yes.
				if(parent.isMovePressDirection > 0)
				{
					state.SetState(StChangeToNo);
					break;
				}
				if(parent.isPressA)
				{
					usedResult = UsedResult.yes;
					// StOnExit has no way out, so a yes choice stays in usedResult.
					state.SetState(StOnExit);
					break;
				}

				yield return true;
			}
		}

		IEnumerator<bool> StIdleNo()
		{
			usedResult = UsedResult.wait;
			while(true)
			{
				if(parent.isMovePressDirection < 0)
				{
					state.SetState(StChangeToYes);
					break;
				}
				// Only the No state reacts to isShow turning false, going back to StIdle, which
				// hides all parts and resets usedResult to wait.
				if(!isShow)
				{
					state.SetState(StIdle);
					break;
				}
				if(parent.isPressA)
				{
					// A on No reports no but keeps this state; the value holds until the state is
					// left.
					usedResult = UsedResult.no;
				}

				yield return true;
			}
		}

		IEnumerator<bool> StChangeToYes()
		{
			txtYes.SetActive(true);
			txtNo.SetActive(false);

			// The arrow stays highlighted for timeOnChange seconds, 0.25 by default; waiting for
			// the move to end then makes one held press one switch.
			float time = Time.time + timeOnChange;

			parent.OnShowArrowLeft(sizeOnChange, colorOnChange);
			
			do
			{ yield return true; }
			while(Time.time < time);

			parent.OnShowArrowLeftNormal();
			do
			{ yield return true; }
			while(parent.isMovePress);

			state.SetState(StIdleYes);
		}

		IEnumerator<bool> StChangeToNo()
		{
			txtNo.SetActive(true);
			txtYes.SetActive(false);
			
			float time = Time.time + timeOnChange;
			
			parent.OnShowArrowRight(sizeOnChange, colorOnChange);
			
			do
			{ yield return true; }
			while(Time.time < time);
			
			parent.OnShowArrowRightNormal();
			do
			{ yield return true; }
			while(parent.isMovePress);
			
			state.SetState(StIdleNo);
		}

		IEnumerator<bool> StOnExit()
		{
			while(true)
			{
				yield return true;
			}

		}




		public enum UsedResult
		{
			wait,yes,no
		}
	}
}
