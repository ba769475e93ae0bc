/*
 * Lets a player carry one resurrection charge and spend it by holding down. A small state machine,
 * driven from Update, moves from idle to loaded when OnTakeResurrect sets the "take" marker. It
 * moves on to used once the hold completes, then returns to idle. While loaded, holding down while
 * the guy is idle or resurrecting counts down timeUsed. The hold only counts when the GUI reports
 * someone dying, or when there is no GUI. Spending the charge pulls clonerUnit from the pool and,
 * after a delay, tells the GUI where to look for a guy to resurrect.
 */
using UnityEngine;
using System.Collections.Generic;
using Singleton = Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player.Resurrect {
	public class Resurrector : MonoBehaviour {
		private enum Views {
			none = 0,
			loaded,
			used
		}
		public GameObject clonerUnit;

		[Tooltip("czas ile trzeba przytrzymać w dół - żeby pojawił się cloner")]
		public float timeUsed = 2f;

		public float timeShowGet = 1f;

		[Tooltip("czas w którym pojawia sie Kapsuła od momentu zrzucenia clonera")]
		public float timeShowClonerUnit = 1f;

		private GameObject viewLoaded; //widok ile trzeba swiecić
		private GameObject viewUsed; //widok ile użyto

		private Game.State.States state;
		private Guy guy;

		/// <summary>
		/// Write-only switch for the indicator children: used shows the used view, loaded starts
		/// ShowLoaded (which hides the used view itself), and any other value hides only the used
		/// view.
		/// </summary>
		private Views views {
			set {
				switch (value) {
				case Views.used: {
						viewUsed.SetActive(true);
						break;
					}
				case Views.loaded: {
						StartCoroutine(ShowLoaded());
						break;
					}
				default: {
						viewUsed.SetActive(false);
						break;
					}
				}
			}
		}

		public bool isActive { get { return state != StIdle; } }
		public bool isLoaded { get { return state == StLoaded; } }

		/// <summary>
		/// Only sets the marker; the switch to loaded happens when StIdle reads and clears it on a
		/// later update.
		/// </summary>
		public void OnTakeResurrect() { state.SetMarkerBool("take", true); }

		public void Awake() {
			viewLoaded = transform.FindChild("views/loaded").gameObject;
			viewUsed = transform.FindChild("views/used").gameObject;
		}

		public void Start() {
			// The parent must carry a Guy, because every state reads its input flags through this
			// reference.
			guy = transform.parent.GetComponent<Guy>();
			state = new Game.State.States(StIdle);
		}

		public void Update() { if (state) { state.Update(); } }

		private System.Collections.IEnumerator ShowLoaded() {
			viewUsed.SetActive(false);
			viewLoaded.SetActive(true);
			yield return new WaitForSeconds(timeShowGet);
			viewLoaded.SetActive(false);
		}

		private System.Collections.IEnumerator ShowClonerUser() {
			var pos = transform.position;
			var currentCloneUnit = PoolManager.Instance.Pull(clonerUnit, transform.position, Quaternion.identity);
			yield return new WaitForSeconds(timeShowClonerUnit);
			// The reported point keeps this object's y but takes the cloner's x as it is after the
			// delay; if the pool returned null, the original position is used.
			if (currentCloneUnit != null) { pos.x = currentCloneUnit.transform.position.x; }
			if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
				Singleton.SingleTemp<Gui.GUIManager>.instance.GuyFindToResurrect(pos);
			}
		}

		private IEnumerator<bool> StIdle() {
			if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
				Singleton.SingleTemp<Gui.GUIManager>.instance.SetClonerActive(guy, false);
			}
			while (true) {
				if (state.GetMarkerBoolAndClean("take")) { state.SetState(StLoaded); break; }
				yield return true;
			}
		}

		private IEnumerator<bool> StLoaded() {
			views = Views.loaded;
			if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
				Singleton.SingleTemp<Gui.GUIManager>.instance.SetClonerActive(guy, true);
			}
			// Hold countdown: with timeUsed 2 at 60 frames per second, each frame removes about
			// 0.0167, so roughly 120 unbroken frames reach below zero and trigger StUsed.
			var time = timeUsed;
			while (true) {
				if (guy.IsControlDown && guy.isStIdleOrRes) {
					// With a GUI present, the hold only counts while it reports that someone is
					// dying; with no GUI it counts whenever down is held.
					if (Singleton.SingleTemp<Gui.GUIManager>.instance != null
						 ? Singleton.SingleTemp<Gui.GUIManager>.instance.isSomeoneDies
						 : true) { //gdy nie ma w ui a zyje lub jak jest w ui ktos umiera
						time -= Time.deltaTime;
						guy.isTryResurrectSomeone = true;
						views = Views.used;
						if (time < 0) { state.SetState(StUsed); break; }
					} else {
						// Any frame that fails a condition resets the countdown to the full
						// timeUsed, so the hold must be continuous.
						time = timeUsed;
						guy.isTryResurrectSomeone = false;
						views = Views.none;
					}
				} else {
					time = timeUsed;
					guy.isTryResurrectSomeone = false;
					views = Views.none;
				}
				yield return true;
			}
		}

		private IEnumerator<bool> StUsed() {
			// ShowClonerUser runs as a Unity coroutine on this component, apart from the state
			// machine, so the state returns to idle after one update while the cloner delay keeps
			// running.
			StartCoroutine(ShowClonerUser());
			guy.isTryResurrectSomeone = false;
			views = Views.none;
			yield return true;
			state.SetState(StIdle);
		}

	}
}
