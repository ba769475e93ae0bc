/*
 * Owns the player's six guns, found as named children in Awake, and keeps at most one of them
 * active through CurrentGun. Every change of CurrentGun first throws a pooled pickup copy of the
 * old gun out of the player and turns the old gun off, then turns the new one on. Guns are chosen
 * from pickups (GunTaken), by child name (ActiveGunName), or at random from the shop's active
 * weapon list (OnRandomWeapon). The BoxWeapon reference travels with the gun into the pickup and
 * back.
 */
using System.Collections.Generic;

using UnityEngine;
using System;

using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Property;
using Calretro.Game.SaveDatas;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player.Guns
{
	/// <summary>
	/// в иерархии при спихивании пулеметов необходимо указать положение откуда будет вылетать пулемет
	/// закидываемый пулемет задается в пулемете сам.
	/// </summary>
	public class GunsManager : MonoBehaviour
	{
		public Vector2 gunThrowPosition = Vector2.zero;
		
		public Vector2 gunThrowDirectionAndSpeed = Vector2.up;

		//reverse если запасные пулеметы направо, а главные налево, чтобы они не слипались , то их можно выбросить вразвертку
		public bool isReverseThrow;
		
		Gun gunHeavy;
		Gun gunUzi;
		Gun gunShoot;
		Gun gunRocket;
		Gun gunMini;
		Gun gunBlaster;
		Guy _guyParent;
		Gun _currentGun;
		
		public GunsList firstActiveGunIndex;

		public Guy GuyParent
		{
			get{
				if(_guyParent == null)
				{
					_guyParent = transform.parent.GetComponent<TwoManager>().GuyParent;
				}
				return _guyParent;
			}
		}
		
		public ThrowedGun GunTaken
		{
			set{
				// GetGun returns null for an unmapped kind; in that case nothing changes and the
				// pickup stays in the world.
				Gun newGun = GetGun(value.throwedGun);

				if(newGun !=null)
				{
					CurrentGun = newGun;
					
					// Pickups that carry FirstAddGun are not returned to the pool here.
					if(value.GetComponent<FirstAddGun>() == null)
						PoolManager.Instance.Push(value.gameObject);

					// Assigned after CurrentGun so the new gun is already active when its box
					// coroutine starts.
					newGun.boxGun = value.boxGun;
				}
			}
		}
		
		public bool IsActiveGun {
			get {
				return CurrentGun != null;
			}
		}
		
		public string ActiveGunName {
			get {
				return CurrentGun != null ? CurrentGun.name : null;
			}
			set {
				Transform t = transform.FindChild (value);

				// A child with no Gun component yields null, which throws the current gun and
				// leaves no gun active.
				if (t != null) {
					CurrentGun = t.GetComponent<Gun> ();
				}
			}
		}
		
		public Gun CurrentGun
		{
			get{
				return _currentGun;
			}
			set{
					
				if(_currentGun !=null)
				{
					// ThrowGun must run before TurnOff, because TurnOff clears the gun's boxGun
					// and ThrowGun copies that box into the pickup.
					ThrowGun(CurrentGun.tag);
					_currentGun.TurnOff();
					_currentGun = null;
				}

				_currentGun = value;

				if(_currentGun !=null)
				{
					_currentGun.TurnOn();
				}
			}
		}		

		public void OnRandomWeapon (BoxWeapon boxGun, Gun excludeGun)
		{
			LinkedList<int> activeGuns = SingleDontDestroy <ShopManager>.instance.activeWeapons;
			
			//дали только пулемет гладия - выдаем только его
			if (activeGuns.Count < 2) {
				
				// Reads First without a check, so the list must hold at least one entry here.
				CurrentGun = GetGun((GunsList)activeGuns.First.Value);
				CurrentGun.boxGun = boxGun;
				
				return;
			}

			if (excludeGun != null) {
				int gunIndex = SaveDatas.Shop.Xml.Weapons.GunIndexByName (excludeGun.name);
				
				// Indexes of 0 or below are never removed, and the excluded gun is kept when only
				// two weapons remain.
				if (gunIndex > 0 && activeGuns.Count > 2) {
					activeGuns.Remove (gunIndex);
				}
			}
			
			if (CurrentGun != null) {
				int gunIndex = SaveDatas.Shop.Xml.Weapons.GunIndexByName (CurrentGun.name);
				
				if (gunIndex > 0) {
					activeGuns.Remove (gunIndex);
				}
			}
			
			// Walks the list to a random position. For example, {1, 3, 4} with the current gun at
			// 3 becomes {1, 4}, and randomIndex 1 then selects gun 4.
			int randomIndex = Utils.RandomRange (0, activeGuns.Count -1);
			int c = 0;
			
			foreach (int gunIndex in activeGuns) {
				if (c == randomIndex) {
					
					CurrentGun = GetGun((GunsList)gunIndex);
					CurrentGun.boxGun = boxGun;

					break;
				}
				
				c++;
			}
			
		}

		public void OnDrawGizmosSelected ()
		{
			Gizmos.color = Color.green;
			Vector2 throwDir = gunThrowDirectionAndSpeed;

			if (GuyParent != null) {
				float potok = Mathf.Abs(throwDir.x);
				// Mirrors ThrowGun's sideways flip so the editor ray matches the throw, but
				// ignores isReverseThrow and the speed factor.
				throwDir.x = GuyParent.Direction.x < 0 ? potok : -potok;
			}
				
			Gizmos.DrawRay (this.gunThrowPosition + (Vector2)transform.position, throwDir);
		}
		
		public void Awake ()
		{
			gunHeavy = transform.FindChild ("heavy_gun").GetComponent<Gun>();
			gunUzi = transform.FindChild ("uzi_gun").GetComponent<Gun>();
			gunShoot = transform.FindChild ("shoot_gun").GetComponent<Gun>();
			gunRocket = transform.FindChild ("rocket_gun").GetComponent<Gun>();
			gunMini = transform.FindChild ("minigun_gun").GetComponent<Gun>();
			gunBlaster = transform.FindChild ("blaster_gun").GetComponent<Gun>();
		}
		
		public void ThrowActiveGun ()
		{
			CurrentGun = null;
		}

		void ThrowGun (string tag)
		{
			GameObject pr = PoolManager.Instance.Pull (tag, transform.position, Quaternion.identity);
				
			if(pr == null)
				return;

			ThrowedGun tg = pr.GetComponent<ThrowedGun>();

			if (tg != null) {
				tg.boxGun = CurrentGun.boxGun;
			}
			
			Vector2 throwDir = gunThrowDirectionAndSpeed;
			
			// The horizontal part points away from the facing: facing left gives +|x|. With
			// gunThrowDirectionAndSpeed (1, 1) and facing left, the pickup gets velocity (6, 6)
			// and spin -1000. isReverseThrow makes these (-6, 6) and +1000.
			float potok = Mathf.Abs(throwDir.x);
			throwDir.x = GuyParent.Direction.x < 0 ? potok : -potok;
			
			pr.transform.position = ((Vector2)transform.position + gunThrowPosition);
			pr.transform.rotation = Quaternion.identity;
			
			Rigidbody2D rb2d = pr.GetComponent<Rigidbody2D>();
			
			pr.SetActive(true);
			
			if(rb2d !=null)
			{
					if(isReverseThrow)
					{
						throwDir.x *= -1;
					}
				
					rb2d.WakeUp();
					rb2d.velocity = throwDir * 6;
					rb2d.angularVelocity = 1000 * (GuyParent.Direction.x < 0 ? -1 : 1) * (isReverseThrow ? -1 : 1);
			}
			
		}
		
		Gun GetGun (GunsList activeGun)
		{
			switch (activeGun) {
				// Two kinds share a gun: laser uses the heavy gun and mortal uses the minigun. Any
				// other unlisted kind logs an error and returns null.
				case GunsList.heavy:
				return gunHeavy;
				case GunsList.laser:
				return gunHeavy;
				case GunsList.mini:
				return gunMini;
				case GunsList.mortal:
				return gunMini;
				case GunsList.rocket:
				return gunRocket;
				case GunsList.shoot:
				return gunShoot;
				case GunsList.uzi:
				return gunUzi;
				case GunsList.blaster:
				return gunBlaster;
				default:
				Debug.LogError(string.Format("GunsManager: GetGun - i don't have instance of gun in gun list [ {0}:{1} ]", (int)activeGun, activeGun.ToString()));
				break;
			}
			
			return null;
		}
	}
}
