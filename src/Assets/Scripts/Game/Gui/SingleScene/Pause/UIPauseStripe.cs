/*
 * Drives a pause menu strip with three options, continue, exit and reset, through a state machine
 * that runs one step per Update. Each state is an iterator that yields once per frame and hands
 * control on with state.SetState, and the move direction passes between states through the "dir"
 * storage slot. Input is polled from the joypad and first keyboard controls taken from
 * InputControl while a pause is awaited, plus Return and Escape read directly. Chosen actions are
 * passed to the parent UIPauseLevel, and exit is first confirmed through the UIPauseChoose dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using UnityEngine.UI;

namespace Calretro.Game.Gui.SingleScene.Pause
{
	public class UIPauseStripe : MonoBehaviour
	{
		public AudioSource audioClick;
		public float sizeOnChange = 1.2f;
		public Color colorOnChange = Color.red;
		public float timeOnChange = 0.25f;

		GameObject txtContinue;
		GameObject txtExit;
		GameObject txtReset;
		
		GameObject buttonLeft;
		GameObject buttonRight;
		
		Image buttonLeftImg;
		Image buttonRightImg;


		UIPauseLevel parent;
		States state;

		PropertyControl joy;
		PropertyControl key;

		Color backupColor;
		UIPauseChoose choose;

		/// <summary>
		/// Нажимаем в любом направлении
		/// </summary>
		/// <value><c>true</c> if this instance is move press; otherwise, <c>false</c>.</value>
		public bool isMovePress
		{
			get
			{
				// Movement from either the joypad or the keyboard counts, and this is used to wait
				// until a press is released after a change.
				return (joy!=null && joy.IsMove) || (key!=null && key.IsMove);
			}
		}

		/// <summary>
		/// Нажимаем конкретное направление
		/// </summary>
		/// <value>The is move press direction.</value>
		public float isMovePressDirection
		{
			get
			{
				// Both sources are summed, so opposite presses on joypad and keyboard cancel out
				// to 0 and no move happens.
				return (joy!=null?joy.HorizontalDirection.x:0) + (key!=null?key.HorizontalDirection.x:0);
			}
		}

		/// <summary>
		/// Нажатие кнопки действия (Enter, Space etc.)
		/// </summary>
		/// <value><c>true</c> if this instance is press A; otherwise, <c>false</c>.</value>
		public bool isPressA
		{
			get
			{
				return (joy!=null && joy.IsJumpPressDown)
						|| Input.GetKeyDown(KeyCode.Return)
						|| (key!=null && key.IsJumpPressDown);
			}
		}

		/// <summary>
		/// Нажатие кнопки действия (Esc, Backspase etc.)
		/// </summary>
		/// <value><c>true</c> if this instance is press B; otherwise, <c>false</c>.</value>
		public bool isPressB
		{
			get
			{
				return (joy!=null && joy.IsShootPressDown) 
					|| Input.GetKeyDown(KeyCode.Escape)
						|| (key!=null && key.IsShootPressDown);
			}
		}



		public void OnShowArrowLeft(float size, Color color)
		{
			ButtonSizeAndColor(buttonLeft, buttonLeftImg, size, color);
		}
		
		public void OnShowArrowLeftNormal()
		{
			// Both arrows are restored to the left arrow's colour saved in Awake, at scale 1.
			ButtonSizeAndColor(buttonLeft, buttonLeftImg, 1, backupColor);
		}
		
		
		public void OnShowArrowRight(float size, Color color)
		{
			ButtonSizeAndColor(buttonRight, buttonRightImg, size, color);
		}
		
		public void OnShowArrowRightNormal()
		{
			ButtonSizeAndColor(buttonRight, buttonRightImg, 1, backupColor);
		}

		void OnShowArrow(Vector2 dir)
		{
			// A zero or positive x highlights the right arrow.
			if(dir.x<0)
				OnShowArrowLeft(sizeOnChange, colorOnChange);
			else
				OnShowArrowRight(sizeOnChange, colorOnChange);
		}

		void OnHideArrow(Vector2 dir)
		{
			if(dir.x<0)
				OnShowArrowLeftNormal();
			else
				OnShowArrowRightNormal();
		}


		public void Awake()
		{
			buttonLeft = transform.FindChild("L").gameObject;
			buttonRight = transform.FindChild("R").gameObject;
			
			buttonLeftImg = buttonLeft.GetComponent<Image>();
			buttonRightImg = buttonRight.GetComponent<Image>();
			
			// Saved before any highlight so the Normal methods can restore it.
			backupColor = buttonLeftImg.color;


			txtContinue = transform.FindChild("continue").gameObject;
			txtExit = transform.FindChild("exit").gameObject;
			txtReset = transform.FindChild("reset").gameObject;

			parent = transform.parent.GetComponent<UIPauseLevel>();
			choose = transform.FindChild("Choose").GetComponent<UIPauseChoose>();
		}

		public void Start()
		{
			// Start runs after Awake, so the objects found there exist before the first state
			// runs.
			state = new States(StWaitForPause);
		}
		
		public void Update()
		{
			state.Update();
		}

		void ButtonSizeAndColor(GameObject button, Image imgButton, float size, Color color)
		{
			button.transform.localScale = Vector3.one * size;
			imgButton.color = color;
		}
		
		IEnumerator<bool> StWaitForPause()
		{
			// Input controls are fetched again each time the menu waits for a pause, and the strip
			// is reset to show continue.
			joy = SingleDontDestroy<InputControl>.instance.joypad;
			key = SingleDontDestroy<InputControl>.instance.keyboardFirst;

			txtContinue.SetActive(true);
			txtExit.SetActive(false);
			txtReset.SetActive(false);

			do
			{
				yield return true;
			}
			while(!parent.isPauseOn);

			state.SetState(StIdleContinue);
		}

		IEnumerator<bool> StIdleContinue()
		{
			while(true)
			{
				if(isMovePressDirection > 0)
				{
					state.SetStorage("dir", Vector2.right);
					state.SetState(StChangeToExit);
					break;
				}
				// On continue, either A or B resumes the game, and there is no left move from this
				// first option.
				if(isPressA||isPressB)
				{
					state.SetState(StPressContinue);
					break;
				}

				yield return true;
			}
		}


		IEnumerator<bool> StIdleExit()
		{
			while(true)
			{
				if(isMovePressDirection < 0)
				{
					state.SetStorage("dir", Vector2.left);
					state.SetState(StChangeToContinue);
					break;
				}
				if(isMovePressDirection > 0)
				{
					state.SetStorage("dir", Vector2.right);
					state.SetState(StChangeToReset);
					break;
				}
				// On exit, A asks for confirmation while B resumes instead.
				if(isPressA)
				{
					state.SetState(StPressExit);
					break;
				}
				if(isPressB)
				{
					state.SetState(StPressContinue);
					break;
				}
				
				yield return true;
			}
		}

		IEnumerator<bool> StIdleReset()
		{
			while(true)
			{
				if(isMovePressDirection < 0)
				{
					state.SetStorage("dir", Vector2.left);
					state.SetState(StChangeToExit);
					break;
				}
				if(isPressA||isPressB)
				{
					state.SetState(StPressReset);
					break;
				}
				
				yield return true;
			}
		}


		IEnumerator<bool> StChangeToContinue()
		{
			txtContinue.SetActive(true);
			txtExit.SetActive(false);
			txtReset.SetActive(false);

			// The arrow in the move direction is enlarged and recoloured for timeOnChange seconds,
			// then the state waits until all movement is released, so one held press moves only
			// one option.
			float time = Time.time + timeOnChange;

			Vector2 dir = (Vector2)state.GetStorageAndClean("dir");
			OnShowArrow(dir);
			do
			{ yield return true; }
			while (Time.time < time);
			OnHideArrow(dir);


			do
			{ yield return true; }
			while (isMovePress);
			
			state.SetState(StIdleContinue);
		}
		
		IEnumerator<bool> StChangeToExit()
		{
			txtExit.SetActive(true);
			txtContinue.SetActive(false);
			txtReset.SetActive(false);

			float time = Time.time + timeOnChange;
			Vector2 dir = (Vector2)state.GetStorageAndClean("dir");
			OnShowArrow(dir);
			do
			{ yield return true; }
			while (Time.time < time);
			OnHideArrow(dir);
			
			
			do
			{ yield return true; }
			while(isMovePress);
			state.SetState(StIdleExit);
		}

		IEnumerator<bool> StChangeToReset()
		{
			txtReset.SetActive(true);
			txtExit.SetActive(false);
			txtContinue.SetActive(false);

			float time = Time.time + timeOnChange;
			Vector2 dir = (Vector2)state.GetStorageAndClean("dir");
			OnShowArrow(dir);
			do
			{ yield return true; }
			while (Time.time < time);
			OnHideArrow(dir);
			
			do
			{ yield return true; }
			while(isMovePress);
			state.SetState(StIdleReset);
		}

		
		/// <summary>
		/// Hands resume to the parent and waits until it reports idle before returning to wait for
		/// the next pause.
		/// </summary>
		IEnumerator<bool> StPressContinue()
		{
			parent.OnShowContinue();
			do
			{
				yield return true;
			}
			while(!parent.isIdle);
			state.SetState(StWaitForPause);
		}

		IEnumerator<bool> StPressExit()
		{

			// The dialog stays shown until it reports yes or no; no returns to the exit option,
			// and the dialog is hidden in both cases once the loop ends.
			choose.isShow = true;
			while(true)
			{
				if(choose.usedResult == UIPauseChoose.UsedResult.yes)
				{
					state.SetState(StGoExit);
					break;
				}
				if(choose.usedResult == UIPauseChoose.UsedResult.no)
				{
					state.SetState(StIdleExit);
					break;
				}
				yield return true;
			}

			choose.isShow = false;
		}

		/// <summary>
		/// Exit and reset are final states: after notifying the parent they only yield, so this
		/// strip takes no more input.
		/// </summary>
		IEnumerator<bool> StGoExit()
		{
			parent.OnShowExit();
			while(true)
			{
				yield return true;
			}
		}

		IEnumerator<bool> StPressReset()
		{
			parent.OnShowRestore();
			while(true)
			{
				yield return true;
			}
		}


	}
}
