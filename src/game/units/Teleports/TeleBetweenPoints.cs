/*
 * In-level teleport. A state machine watches a trigger rectangle for a player, optionally saves a
 * checkpoint, starts the fade animator and waits for "Fade_skip_wait". It then hides the guy,
 * moves him and the camera, and shows him again. A cooldown follows before the trigger listens
 * again. The guy field holds the traveller between states and is cleared once he has been placed.
 */
using System.Collections.Generic;
using Game = Calretro.Game;
using UnitBase = Calretro.Game.Unit.UnitBase;
using Guy = Calretro.Game.Units.Player.Guy;


namespace Calretro.Game.Units.Teleports {
	public class TeleBetweenPoints : UnityEngine.MonoBehaviour {

		[System.Serializable]
		public struct Trigger {
			public UnityEngine.Vector2 position;
			public UnityEngine.Vector2 size;
		}
		public UnityEngine.Vector2 guyTeleportPosition;
		public UnityEngine.Vector2 cameraTeleportPosition;
		public string moveLimitZoneName;
		public bool activeTeleportKeyUp;
		public bool checkPoint;
		[UnityEngine.Tooltip("time after teleport switch to active")]
		public float swichToOnTime = 1f;
		[UnityEngine.Tooltip("when is TRUE we switch teleport to on when character is teleported")]
		public bool swichToOn = true;
		public Trigger trigger;
		public UnityEngine.Animator fade;
		public UnitBase.SideDirect fadeGuyDirect = UnitBase.SideDirect.left;
		public UnitBase.SideDirect guyDirectAfter = UnitBase.SideDirect.left;

		private Guy guy;
		/// <summary>
		/// Corners are computed once in Start, so moving the object later does not move the
		/// trigger, though the gizmo follows TriggerPosition.
		/// </summary>
		private UnityEngine.Vector2 triggerLeftTop, triggerRightBottom;
		private Game.State.States state;

		public bool IsCanTeleporting { get { return fade.GetCurrentAnimatorStateInfo(0).IsName("Fade_skip_wait"); } }
		private UnityEngine.Vector2 TriggerPosition { get { return (UnityEngine.Vector2)transform.position + trigger.position; } }
		/// <summary>
		/// Requires a collider tagged Player carrying a Guy; with activeTeleportKeyUp set, up must
		/// also be pressed. Stores the guy for the following states.
		/// </summary>
		protected bool IsGuyInTeleport {
			get {
				var c = UnityEngine.Physics2D.OverlapArea(
					triggerLeftTop, triggerRightBottom, LayersManager.LAYER_MASK_PLAYER
				);
				Guy g = null;
				if (c != null && c.tag == "Player") {
					g = c.GetComponent<Guy>();
					if (!g) { return false; }
					if (activeTeleportKeyUp) {
						if (g.IsControlUp) { guy = g; return true; }
					} else { guy = g; return true; }
				}
				return false;
			}
		}

		public void OnDrawGizmos() {
			// Trigger is blue while idle and red otherwise; the yellow and red L-shaped lines lead
			// to the guy and camera targets.
			UnityEngine.Gizmos.color = state && state == StateIdle ? UnityEngine.Color.blue : UnityEngine.Color.red;
			UnityEngine.Gizmos.DrawWireCube(TriggerPosition, trigger.size);
			UnityEngine.Gizmos.color = UnityEngine.Color.yellow;
			var c = new UnityEngine.Vector3(guyTeleportPosition.x, transform.position.y);
			UnityEngine.Gizmos.DrawLine(transform.position, c);
			UnityEngine.Gizmos.DrawLine(c, guyTeleportPosition);
			UnityEngine.Gizmos.DrawCube(guyTeleportPosition, UnityEngine.Vector3.one * 0.5f);
			UnityEngine.Gizmos.color = UnityEngine.Color.red;
			c = new UnityEngine.Vector3(transform.position.x, cameraTeleportPosition.y);
			UnityEngine.Gizmos.DrawLine(transform.position, c);
			UnityEngine.Gizmos.DrawLine(c, cameraTeleportPosition);
			UnityEngine.Gizmos.DrawCube(cameraTeleportPosition, UnityEngine.Vector3.one * 0.5f);
		}

		public void Start() {
			triggerLeftTop = TriggerPosition - trigger.size * 0.5f;
			triggerRightBottom = TriggerPosition + trigger.size * 0.5f;
			state = new Game.State.States(StateIdle);
		}

		public void Update() { if (state) { state.Update(); } }

		private void CheckPointSave() {
			// Cleared first so the checkpoint is saved only on the first pass through this
			// teleport.
			checkPoint = false;
			TeleportCheckpoint.MakeCheckpoint(
				guyTeleportPosition,
				cameraTeleportPosition,
				name, moveLimitZoneName,
				UnityEngine.Object.FindObjectsOfType<Camera.BgMove>(),
				guy.mgGrenade.currentThrowCount
			);
		}

		protected System.Collections.Generic
			.IEnumerator<bool> StateIdle() {
			while (true) {
				if (IsGuyInTeleport) {
					state.SetState(StGuyIntoTeleport);
					break;
				}
				yield return true;
			}
			yield break;
		}

		protected System.Collections.Generic
			.IEnumerator<bool> StGuyIntoTeleport() {
			if (checkPoint) {
				CheckPointSave();
			}
			guy.teleEnteredCheckpoint = this;
			fade.SetBool("Guy_Into_Teleport", true);
			while (true) {
				if (IsCanTeleporting) {
					state.SetState(StateTeleport);
					// The guy stays inactive until StateTeleport repositions him on the next
					// update.
					guy.gameObject.SetActive(false);
					break;
				}
				yield return true;
			}
		}

		protected System.Collections.Generic
			.IEnumerator<bool> StateTeleport() {
			guy.OnTeleportPosition(guyTeleportPosition);
			guy.gameObject.SetActive(true);
			// The enum's integer value scales the right vector to set facing after arrival.
			guy.Direction = UnityEngine.Vector3.right * (int)guyDirectAfter;
			guy = null;
			if (!checkPoint) { TeleportCheckpoint.MoveToCameraPosition(cameraTeleportPosition, moveLimitZoneName, null); }
			yield return true;
			fade.SetBool("Guy_Into_Teleport", false);
			state.SetState(StateTeleported);
		}

		protected System.Collections.Generic
			.IEnumerator<bool> StateTeleported() {
			// Cooldown example: swichToOnTime 1 at 0.02 seconds per frame takes 50 frames. With
			// swichToOn false, the next loop holds until the public field turns true.
			var currentTime = swichToOn ? swichToOnTime : 0;
			while (currentTime > 0) { currentTime -= UnityEngine.Time.deltaTime; yield return true; }
			while (!swichToOn) { yield return true; }
			state.SetState(StateIdle);
		}
	}
}
