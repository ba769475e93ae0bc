/*
 * Turns one target object on once every watched object is active, checking four times a second and
 * optionally after a delay. With canInactive set, it then watches for any watched object going
 * inactive, turns the target off, and goes back to waiting. It keeps alternating like this for as
 * long as the component runs.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Fx {
	
	public class FxActiveWhenAllActive : MonoBehaviour {
		
		[System.Serializable]
		public class ToActive {
			public GameObject	unit;
			public float		timeToActive;
			public bool			canInactive;
		}
		
		public GameObject[] lookUnits;
		public ToActive toActive;
		
		private bool isAllActive {
			get {
				int countActive = 0;
				foreach ( GameObject unit in lookUnits ) {
					if ( unit.activeSelf ) {
						countActive++;
					}
				}
				
				// An empty lookUnits array never counts as all active.
				return countActive > 0 && countActive == lookUnits.Length;
			}
		}
	
		public void Start () {
			StartCoroutine( LookUnit() );
		}
		
		private IEnumerator LookUnit() {
			while ( true ) {
				
				if ( isAllActive ) {
					// The delay's sign is ignored, so -2 waits 2 s. Any value within 0.05 of zero
					// activates the target at once.
					if ( Mathf.Abs( toActive.timeToActive ) > .05f ) {
						yield return StartCoroutine( TimeToActive() );
					}
					else {
						toActive.unit.SetActive( true );
					}
					break;
				}
				
				yield return new WaitForSeconds( .25f );
			}
			
			if ( toActive.canInactive ) {
				StartCoroutine( LookUnitInactive() );
			}
		}
		
		private IEnumerator TimeToActive() {
			yield return new WaitForSeconds( Mathf.Abs( toActive.timeToActive ) );
			toActive.unit.SetActive( true );
		}
		
		private IEnumerator LookUnitInactive() {
			while ( true ) {
				
				if ( !isAllActive ) {
					toActive.unit.SetActive( false );
					break;
				}
				
				yield return new WaitForSeconds( .25f );
			}
			
			if ( toActive.canInactive ) {
				StartCoroutine( LookUnit() );
			}
		}
		
	}
	
}
