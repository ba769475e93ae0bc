/*
 * Level exit. A state machine waits for a guy to enter area, then raises "Guy_Completed" on the
 * fade animator, ends the music, and waits for the animator to reach "Fade_complete_wait". StExit
 * then finishes the level. The base StExit stays in that state. Subclasses override it to move on
 * to StExitAndLoadNextLevel or StExitAndLoadMenu, which start a scene load and then idle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitBase = Calretro.Game.Unit.UnitBase;
using Guy = Calretro.Game.Units.Player.Guy;

namespace Calretro.Game.Units.Teleports {
	public class TeleBetweenLevels : MonoBehaviour {
		public string nextSceneName;
		public string menuSceneName = "menu_main";
		public Vector2 area;
		public UnitBase.SideDirect fadeGuyDirect = UnitBase.SideDirect.left;
		public Animator fade;

		protected State.States state;
		protected Transform tme;
		protected Guy currentGuy;
		/// <summary>
		/// Checks the area against the player layer. Only the single collider OverlapArea returns
		/// is examined, and its Guy is stored in currentGuy, which StWaitFade relies on.
		/// </summary>
		protected bool IsGuy {
			get {
				var p = (Vector2)tme.position;
				var config = area * 0.5f;
				var col = Physics2D.OverlapArea(p - config, p + config, LayersManager.LAYER_MASK_PLAYER
				);
				if (col) {
					currentGuy = col.GetComponent<Guy>();
					return currentGuy != null;
				}
				return false;
			}
		}

		protected bool IsCanTeleporting { get { return fade.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_wait"); } }
		protected bool isFadeOut { get { return fade.GetCurrentAnimatorStateInfo(0).IsName("Fade_complete_out"); } }

		public void OnDrawGizmos() {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(transform.position, area);
		}

		public void Awake() {
			tme = transform;
			// The state machine is built in Awake, so Update can drive it from the first frame.
			state = new State.States(StIdle);
		}
		public void Update() { if (state) { state.Update(); } }

		protected virtual IEnumerator<bool> StIdle() {
			while (true) {
				if (IsGuy) { state.SetState(StWaitFade); break; }
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StWaitFade() {
			fade.SetBool("Guy_Completed", true);
			// Records this exit on the guy that entered.
			currentGuy.teleEnteredExit = this;
			if (Singleton.SingleDontDestroy<Music.MusicManager>.instance != null) {
				Singleton.SingleDontDestroy<Music.MusicManager>.instance.OnCurrentMusicEnd();
			}
			while (true) {
				if (IsCanTeleporting) {
					state.SetState(StExit);
					break;
				}
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StExit() {
			Singleton.SingleDontDestroy<SaveDatas.Map.MapManager>.instance
				.FinishLevel();
			var joy = Singleton.SingleDontDestroy<Inputs.InputControl>.instance.joypad;
			var key = Singleton.SingleDontDestroy<Inputs.InputControl>.instance.keyboardFirst;

			// After finishing the level the base exit stays here, yielding every frame.
			while (true) {
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StExitAndLoadNextLevel() {
			Fx.FxLoaderView.LoadScene(nextSceneName);
			while (true) {
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StExitAndLoadMenu() {
			Fx.FxLoaderView.LoadScene(menuSceneName);
			while (true) {
				yield return true;
			}
		}
	}
}
