/*
 * Manages the LimitUnit children that bound the camera. Awake gathers the units and their
 * displacement zones. Start picks the unit nearest the camera and snaps the camera to its lock
 * position, so SetCameraLook must be called before Start. Afterwards, Clamp forwards camera moves
 * to the current unit, OnTeleport switches units by name, and DisplacementCamera returns the
 * offset of the zone containing a position.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Camera;

namespace Calretro.Game.ZoneLimit {
	
	public class ZoneLimitation : MonoBehaviour {
		
		public delegate void DelBlinkEvent();
		
		public string startLimit;
		
		
		private List<LimitUnit>			units;
		private DisplacementZone[]		displacements;
		private DisplacementZone		lastDisplacement;
		
		private CameraLookPlayer		camLook;
		
		private LimitUnit				currentLimitUnit;

		public void OnDrawGizmos() {
			if ( Application.isPlaying && displacements != null ) {
				Gizmos.color = new Color( 0, .4f, 1, .1f );
				foreach ( DisplacementZone dz in displacements ) {
					Gizmos.DrawCube(dz.position, dz.size);
				}
			}
		}
		
		/// <summary>
		/// Looks up the unit by name and moves its lock to position, then snaps the camera to that
		/// unit's lock position.
		/// </summary>
		public void OnTeleport( Vector2 position, string limitName ) {
			
			currentLimitUnit = null;
			
			LimitUnit res = null;
			foreach (LimitUnit item in units)
			{
				if (limitName == item.name) {
					res = item;
					break;
				}
			}
			
			currentLimitUnit = res;
			
			res.positionCameraLockZone = position;

			PutCameraToUnitZone();
		}
		
		public void Awake() {
			units = GetUnits();
			displacements = GetDisplacements( units );
		}
		
		public void Start() {
			SetLimitUnitToCameraMove();
		}
		
		public void SetCameraLook( CameraLookPlayer clp ) {
			camLook = clp;
		}
		
		public void SetLimitUnitToCameraMove() {

			// Units farther than 99999 from the camera are never chosen.
			float dist = 99999;
			float distTmp = 99999;
			LimitUnit res = null;
			foreach ( LimitUnit item in units ) {
				// Distance is measured to the unit's origin plus clampObiectFirstPosition.
				distTmp = ( (Vector2)camLook.transform.position - ( (Vector2)item.transform.position + item.clampObiectFirstPosition ) ).magnitude;
				if ( distTmp < dist ) {
					dist = distTmp;
					res = item;
				}
			}
			
			currentLimitUnit = res;
			
			PutCameraToUnitZone();
			
		}
		
		public void PutCameraToUnitZone() {
			Vector3 cameraPos = camLook.transform.position;
			Vector2 currPos = currentLimitUnit.positionCameraLockZone;
			// Keeps the camera's own z, so only x and y change.
			camLook.transform.position = new Vector3( currPos.x, currPos.y, cameraPos.z );
		}
		
		public Vector2 Clamp( Vector2 move ) {
			if ( currentLimitUnit != null ) {
				return currentLimitUnit.Clamp( move );
			}

			return move;
		}
		
		public Vector3 DisplacementCamera( Vector2 position ) {
			// The zone hit last time is checked first. Otherwise zones are tried in child order,
			// and the first one containing the position wins and is cached. If none matches, the
			// cache is cleared and zero is returned.
			if ( lastDisplacement != null && lastDisplacement.IsInside( position ) ) {
				return lastDisplacement.displacement;
			}
			
			for ( int i = 0, count = displacements.Length; i < count; i++ ) {
				
				if ( displacements[i].IsInside( position ) ) {
					lastDisplacement = displacements[i];
					return lastDisplacement.displacement;
				}
				
			}
			
			lastDisplacement = null;
			
			return Vector2.zero;
		}
		
		private List<LimitUnit> GetUnits() {
			List<LimitUnit> units = new List<LimitUnit>();
			LimitUnit unit = null;
			foreach ( Transform t in transform ) {
				unit = t.GetComponent<LimitUnit>();
				if ( unit != null ) {
					units.Add( unit );
				}
			}
			
			return units;
		}
		
		private DisplacementZone[] GetDisplacements( List<LimitUnit> allUnits ) {
			List<DisplacementZone> res = new List<DisplacementZone>();
			
			DisplacementZone v;
			foreach ( LimitUnit lm in allUnits ) {
				v = lm.displacementZone;
				if ( v != null ) {
					res.Add( v );
				}
			}
			
			Debug.Log(" --- disp: "+res.Count);
			
			return res.ToArray();
		}
		
	}
	
}
