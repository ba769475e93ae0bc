/*
 * A singleton camera that follows the average position of every tracked player. Each physics step
 * it eases toward that point, keeps its own starting z, and scales the step by stop zones before
 * the current zone limit clamps it. In LateUpdate it marks players inside two keep zones with a
 * direction lock and grows an upward offset while anyone is in the tighten-up zone. Players who
 * join or leave through OnAddPlayer and OnRemovePlayer are queued and applied only at the end of
 * LateUpdate. OnNewPlayerAdd, by contrast, adds a player at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Calretro.Game;
using Calretro.Game.ZoneLimit;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using SideDirect = Calretro.Game.Unit.UnitBase.SideDirect;

namespace Calretro.Game.Camera
{
	public class CameraLookPlayer : SingleTemp<CameraLookPlayer>
	{
		private class Player
		{
			public Guy guy;
			public Transform tform;
			public Rigidbody2D body;
			public GameObject gameObject;

			public Player(Guy g)
			{
				guy = g;
				tform = guy.transform;
				body = guy.GetComponent<Rigidbody2D>();
				gameObject = guy.gameObject;
			}

			public SideDirect?	lockZone { get { return guy.oXLock; } set { guy.oXLock = value; } }
		}

		[Serializable]
		public class KeepCameraZone
		{
			public Vector2 center;
			public Vector2 size;
			public SideDirect dirLock;
		}

		[Serializable]
		public class TightenUpZone
		{
			public Vector2 center;
			public Vector2 size;
		}

		[Tooltip("is current zone limit")]
		public ZoneLimitation		zone;
		public KeepCameraZone		keepZoneFirst;
		public KeepCameraZone		keepZoneSecond;
		public TightenUpZone		tightenUpZone;

		private List<ClampZone> 		clampZones = new List<ClampZone>();
		private List<Player>		allPlayers = new List<Player>();
		private LinkedList<Player>	allRemovePlayers = new LinkedList<Player>();
		private LinkedList<Player>	allAddPlayers = new LinkedList<Player>();
		private Transform			tform;
		/// <summary>
		/// This is the camera's starting z with x and y zeroed. It is added to every target so the
		/// camera keeps its depth.
		/// </summary>
		private Vector3				backupZPosition;
		/// <summary>
		/// An extra height added to the averaged player y. It grows while a player is in the
		/// tighten-up zone and decays otherwise.
		/// </summary>
		private float				tightenUp;
		private bool				isRemovePlayers;
		private bool				isAddPlayers;

		// if i teleport a game object position as script, my function LateUpdate always takes distance and move in right direction
		// in this case, i need fix that distance, becouse if i dont fix that value, my camera always take a great distance in a
		// tranlation. This values, save a move distane for camera make a position right, 
		// but i can't call Move() function to camera move, 
		// becouse when the player change the zone mmy camera make a crazy move,
		// i need to call down the Move, becouse the player are in a other zone and my camera need acomodate a tranlsation on its bounds,
		// then later i can call Move again and then my camera if fword to its zone direction only 
		private Vector3?			teleportedPosition;

		/// <summary>
		/// Averages the players' positions and velocities, then moves 9.5% of the way toward the
		/// target plus 1% of the average velocity. Example: a 10-unit gap on x with zero velocity
		/// gives a 0.95 step. A teleport that has not landed yet first snaps the camera onto it.
		/// The step passes through CheckOrYouAreClampZone as a Vector2, which drops its z.
		/// </summary>
		private Vector3	deltaMove 
		{
			get
			{
				if(allPlayers.Count > 0)
				{
					var pl_pos	= allPlayers[0].tform.position;
					var pl_ve	= (Vector3)allPlayers[0].body.velocity;
					for(var i = 1; i < allPlayers.Count; i++)
					{
						pl_pos	+= allPlayers[i].tform.position;
						pl_ve	+= (Vector3)allPlayers[i].body.velocity;
					}
					pl_pos	/= allPlayers.Count;
					pl_ve	/= allPlayers.Count;
					pl_pos.y += tightenUp;
					
					var cam_pos	= tform.position;

					// Vector2.Distance compares only x and y, so a difference in z alone does not
					// trigger the snap.
					if(teleportedPosition != null && Vector2.Distance(cam_pos, teleportedPosition.Value) > 0)
					{
						tform.Translate(Vector3.zero);
						cam_pos = teleportedPosition.Value + backupZPosition;
						tform.position = cam_pos;
						teleportedPosition = null;
					}

					var cam_dis	= pl_pos + backupZPosition;
					var clamp_pos	= zone.DisplacementCamera(cam_pos) + cam_dis - cam_pos;
					var m			= clamp_pos * 0.095f + pl_ve * 0.01f;
					return zone.Clamp(CheckOrYouAreClampZone(m));
				}
				return Vector3.zero;
			}
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			var newCenter = transform.position - Vector3.back * 2;
			
			if(keepZoneFirst != null)
			{
				Gizmos.DrawWireCube(newCenter + (Vector3)keepZoneFirst.center, keepZoneFirst.size);
			}
			if(keepZoneSecond != null)
			{
				Gizmos.DrawWireCube(newCenter + (Vector3)keepZoneSecond.center, keepZoneSecond.size);
			}
			
			Gizmos.color = Color.red;
			if(tightenUpZone != null)
			{
				Gizmos.DrawWireCube(newCenter + (Vector3)tightenUpZone.center, tightenUpZone.size);
			}
		}

		public void OnNewPlayerAdd(Guy guy)
		{
			var p = new Player(guy);
			allPlayers.Add(p);
		}

		public void OnAddPlayer(Guy guy)
		{
			Player p = null;
			// If this guy is still waiting to be removed, its Player is taken off that queue and
			// reused. Removal stays pending only if other players remain queued, so the removal no
			// longer affects this guy.
			foreach(var rp in allRemovePlayers)
			{
				if(rp.guy == guy)
				{
					isRemovePlayers = allRemovePlayers.Count > 1;
					p = rp;
					break;
				}
			}

			if(p == null)
			{
				p = new Player(guy);
			}
			else
			{
				allRemovePlayers.Remove(p);
			}
			
			allAddPlayers.AddLast(p);
			isAddPlayers = true;
		}

		public void OnRemovePlayer(Guy guy)
		{
			// Only players already in allPlayers can be queued for removal. A guy that is unknown
			// or only queued to be added is ignored.
			var p = allPlayers.Find( g => { return g.guy == guy; } );
			if(p != null)
			{
				allRemovePlayers.AddLast(p);
				isRemovePlayers = true;
			}
		}

		public void OnTeleportPosition(Vector2 position, string limitName)
		{
			var mov = position - (Vector2)transform.position;
			transform.Translate(mov);
			
			zone.OnTeleport(position, limitName);
			// The camera is moved right away, and this value is kept so the next deltaMove can
			// snap back to the point if anything pulled the camera off it.
			teleportedPosition = position;
		}
		
#region MonoBehavior
		
		public override void Awake()
		{
			base.Awake();
			tform = transform;
			backupZPosition = tform.position;
			backupZPosition.x = backupZPosition.y = 0;
			
			zone.SetCameraLook(this);
		}
		
		public void FixedUpdate()
		{
			if(allPlayers.Count < 1) { return; }
			tform.Translate(deltaMove);
		}
		
		public void LateUpdate()
		{
			var center	= transform.position + (Vector3)keepZoneFirst.center;
			var size	= (Vector3)keepZoneFirst.size * 0.5f;
			var cls		= Physics2D.OverlapAreaAll(center - size, center + size, LayersManager.LAYER_MASK_PLAYER);
			Player p	= null;
			
			// Every lock is cleared before the checks, so a player who has left both keep zones
			// loses its lock. A player inside both zones ends up with the second zone's lock,
			// because that zone is applied last.
			for(int i = 0, l = allPlayers.Count; i < l; i++) { allPlayers[i].lockZone = null; }
			
			foreach(var c in cls)
			{
				if((p = allPlayers.Find( pl => { return pl.gameObject == c.gameObject; } )) != null)
				{
					p.lockZone = keepZoneFirst.dirLock;
				}
			}
			
			center	= transform.position + (Vector3)keepZoneSecond.center;
			size	= (Vector3)keepZoneSecond.size * 0.5f;
			cls		= Physics2D.OverlapAreaAll(center - size, center + size, LayersManager.LAYER_MASK_PLAYER);
			foreach(var c in cls)
			{				
				if((p = allPlayers.Find( pl => { return pl.gameObject == c.gameObject; } )) != null)
				{
					p.lockZone = keepZoneSecond.dirLock;
				}
			}
			
			center	= transform.position + (Vector3)tightenUpZone.center;
			size	= (Vector3)tightenUpZone.size * 0.5f;
			cls		= Physics2D.OverlapAreaAll(center - size, center + size, LayersManager.LAYER_MASK_PLAYER);
			// While any collider on the player layer is in the zone, the offset grows by 2.1 per
			// second, so about 2.1 units after one second. Otherwise it shrinks by 2% each frame.
			tightenUp = (cls != null && cls.Length > 0) ? (tightenUp += 2.1f * Time.deltaTime) : tightenUp * 0.98f;
			
			ClearAndAddPlayers();
		}
		
		private void ClearAndAddPlayers()
		{
			// Removals are applied first. Because of the else, queued additions wait until a
			// LateUpdate that has no removals pending.
			if(isRemovePlayers)
			{
				isRemovePlayers = false;
				foreach(var p in allRemovePlayers)
				{
					allPlayers.Remove(p);
				}
				allRemovePlayers.Clear();
			}
			else if(isAddPlayers)
			{
				isAddPlayers = false;
				foreach(var p in allAddPlayers)
				{
					allPlayers.Add(p);
				}
				allAddPlayers.Clear();
			}
		}
		
#endregion

		public void AddClampZone(StopMovingZone zone)
		{
			// Each zone is registered once. An axis the zone stops gets a factor of 0, and a free
			// axis gets 1.
			if(!clampZones.Exists( x => { return x.zone == zone; }))
			{
				clampZones.Add(new ClampZone(zone, zone.stopOx ? 0 : 1, zone.stopOy ? 0 : 1));
			}
		}

		public void ReleaseClampZone(StopMovingZone zone)
		{
			var v = clampZones.Find( x => { return x.zone == zone; });
			if(v != null) { clampZones.Remove(v); }
		}
		
		/// <summary>
		/// Multiplies the factors of all active clamp zones, so any zone that stops an axis zeroes
		/// that axis. Example: one zone with stopOx turns a move of (0.5, 0.3) into (0, 0.3).
		/// </summary>
		private Vector2 CheckOrYouAreClampZone(Vector2 move)
		{
			float xr = 1;
			float yr = 1;
			foreach(var c in clampZones)
			{
				Debug.DrawRay(c.zone.transform.position, Vector3.up * 3, Color.red);
				xr *= c.x;
				yr *= c.y;
			}
			
			move.x *= xr;
			move.y *= yr;
			return move;
		}
	}

	class ClampZone
	{
		public float x;
		public float y;
		public StopMovingZone zone;

		public ClampZone(StopMovingZone z, float x, float y)
		{ 
			this.x = x; 
			this.y = y; 
			this.zone = z; 
		}
		
		public override string ToString ()
		{
			return string.Format("[ClamZone - name: {0}, x: {1}, y: {2}]", zone.name, x, y);
		}
	}
}
