/*
 * Fires bullets for one facing side of a gun. Awake collects the fire points (the point_shoot
 * child and each of its direct children), the shell exit point and the GunSprite. Shoot, called by
 * Gun, flashes the sprite, spawns pooled bullets from all points or from one random point, and
 * ejects one pooled shell. Each bullet takes its direction from its point's rotation and records
 * the Guy that fired it.
 */
using UnityEngine;
using System.Collections.Generic;

using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Units.Bullets;
using Calretro.Game.Respawn;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player.Guns
{
	/// <summary>
	/// Актоматически отыскивает все точки для стрельбы для кажной стороны независимо.
	/// Стороны это left и rigth 
	/// тоесть автомат может стрелять только в 1 направлении но может испускать по паральному потоку
	/// пуль, так как может иметь в себе потомка.
	/// </summary>
	public class GunDirectionPart : MonoBehaviour
	{
		public static readonly string GUN_SPRITE = "sprite_gun";
		public static readonly string GUN_FIRE_POINT = "point_shoot";
		public static readonly string GUN_SHELL_OUT = "point_out";

		List<Transform> pointsShoot = new List<Transform>();
		Transform pointBulletShells;
		GunSprite sprite;
		Guy _guyParent;
		
		public Guy GuyParent
		{
			get{
				if(_guyParent == null)
				{
					_guyParent = transform.parent.GetComponent<Gun>().GuyParent;
				}
				return _guyParent;
			}
		}
		
		public bool Visible
		{
			get{
				return sprite.Visible;
			}
			set{
				sprite.Visible = value;
			}
		}
		
		
		public void Awake ()
		{
			pointBulletShells = transform.FindChild (GUN_SHELL_OUT);
			
			sprite = transform.FindChild (GUN_SPRITE).GetComponent < GunSprite>();
			FindAllShootPoints();
		}
		
		public void Shoot (GameObject bullet, GameObject shell, bool randomShoot, bool isRotate)
		{
			// A side whose sprite is inactive (the side Gun.Direction hid) produces no bullets and
			// no shell.
			if (sprite.isActiveAndEnabled) {
				sprite.OnSwich();
			} else {
				return;
			}

			if (!randomShoot) 
			{
				for(int i = 0, count = pointsShoot.Count; i < count; i++)
				{
					Shot(pointsShoot[i].position, GetChildShotPointDirection(i), bullet, isRotate);
				}
			}else{
				// Random mode fires one bullet from a single point. Otherwise all points fire at
				// once; for example, point_shoot with two children sends out three bullets.
				int randomIndex = Utils.RandomRange( 0, (pointsShoot.Count - 1));
				
				Shot(pointsShoot[randomIndex].position, GetChildShotPointDirection(randomIndex), bullet, isRotate);
			}

			GameObject gm = PoolManager.Instance.Pull (
				shell,
				pointBulletShells.position,
				Quaternion.identity
				);
			
			if(gm != null)
			{
					BulletShell b = gm.GetComponent<BulletShell>();
					
					if(b != null)
					{
						// The shell is thrown along the exit point's local up axis.
						b.Throw(pointBulletShells.position, pointBulletShells.localRotation * Vector2.up);
					}
			}
		}
		
		void FindAllShootPoints ()
		{
			Transform t = transform.FindChild (GUN_FIRE_POINT);
			
			pointsShoot.Add (t);
			
			if(t.childCount > 0)
			{
				for(int i = 0, count = t.childCount; i < count; i++)
				{
					pointsShoot.Add (t.GetChild (i));
				}
			}
		}
		
		void Shot (Vector3 position, Vector3 direction, GameObject bullet, bool isRotate)
		{
			GameObject shotTmp = PoolManager.Instance.Pull (
				bullet,
				position,
				Quaternion.identity	
				);

			BulletBase bb = shotTmp.GetComponent<BulletBase>();
			bb.WhoShoot = GuyParent.gameObject;
			
			// Bullets are marked friendly to players only when a Respawn instance exists and
			// reports co-op.
			bb.isPlayersFriendly = SingleTemp<Respawn.Respawn>.instance !=null ? SingleTemp<Respawn.Respawn>.instance.isCoOp : false;
			
			if (isRotate) {
				bb.RotateToDirectionMove = direction;
			} else {
				bb.Direction = direction;
			}
			
		}
		
		Vector3 GetChildShotPointDirection (int index)
		{
			// Returns the point's local x axis, so rotating a fire point in the hierarchy aims its
			// bullets.
			return pointsShoot [index].rotation * Vector3.right;
		}
	}
}
