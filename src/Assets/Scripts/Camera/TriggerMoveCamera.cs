/*
 * Takes over the main camera while a unit is near this trigger. Each physics step is handed to a
 * state object that starts in StIdle, and StIdle polls a box around the trigger for a collider on
 * the configured layers. Once one is found, CameraLookPlayer is disabled and the camera eases
 * toward a fixed point offset from the trigger. When the unit leaves a slightly larger box,
 * CameraLookPlayer is turned back on and polling resumes. Start must run before FixedUpdate,
 * because it builds the state object, finds the camera and computes the layer mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.ZoneLimit;
using Calretro.Game.Camera;

namespace Calretro.Game.Camera {
	
	public class TriggerMoveCamera : MonoBehaviour {
		public Vector2 cameraMovePosition;
		public float moveSpeed = 1;

		public string[] layers;

		public Vector2 collideSize = Vector2.one;

		private int unitsLayer;

		private GameObject mainCamera;

		private States state;

		
		/// <summary>
		/// The entry box is exactly collideSize centred on the trigger, since the half-extent is
		/// 0.5.
		/// </summary>
		private bool IsUnitInside {
			get {
				Vector2 p = transform.position;
				
				Vector2 p1 = p - collideSize * .5f;
				Vector2 p2 = p + collideSize * .5f;
				
				Collider2D c = Physics2D.OverlapArea(p1, p2, unitsLayer);
				if (c != null) {
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// The exit box is 1.3 times collideSize, so 4×2 becomes 5.2×2.6. A unit standing on the
		/// entry edge therefore does not flip between states every step.
		/// </summary>
		private bool IsUnitStayInside {
			get {
				Vector2 p = transform.position;
				
				Vector2 p1 = p - collideSize * .65f;
				Vector2 p2 = p + collideSize * .65f;
				
				Collider2D c = Physics2D.OverlapArea(p1, p2, unitsLayer);
				if (c != null) {
					return true;
				}
				return false;
			}
		}

		public void OnDrawGizmos() {
			
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(transform.position, collideSize);

		}
		public void OnDrawGizmosSelected() {
			
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(cameraMovePosition + (Vector2)transform.position, .25f);
			
		}
		
		public void Start() {
			
			state = new States( StIdle );
			
			mainCamera = GameObject.FindWithTag("MainCamera");
			
			unitsLayer = LayersManager.GetLayerMask( layers );

		}

		public void FixedUpdate() {
			state.Update();
		}
		
		protected IEnumerator<bool> StIdle() {
			while ( true ) {
				if ( IsUnitInside ) {
					state.SetState( StMoveToPosition );
					yield break;
				}
				
				yield return true;
			}
		}
		
		
		protected IEnumerator<bool> StMoveToPosition() {
			
			CameraLookPlayer clp = mainCamera.GetComponent<CameraLookPlayer>();
			clp.enabled = false;
			
				while ( true ) {
					
					if ( !IsUnitStayInside ) {
						state.SetState( StIdle );
						break;
					}
					
					Vector2 cameraCurrentPosition = mainCamera.transform.position;
					
					// Each step covers a fixed share of the remaining distance. For example, 10
					// units away with a 0.02 s step and moveSpeed 1 moves 0.2, so the camera slows
					// as it nears the target.
					Vector2 move = cameraMovePosition + (Vector2)transform.position - cameraCurrentPosition;
					
					mainCamera.transform.Translate(move * ( Time.deltaTime * moveSpeed) );
					
					yield return true;
				}
				
				// This runs only after the loop exits, so the follow script stays off for as long
				// as the unit remains inside.
				clp.enabled = true;
				
				yield break;
			
		}

	}

}
