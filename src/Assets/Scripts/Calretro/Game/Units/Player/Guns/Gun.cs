/*
 * Drives one player gun. Each frame it fires when the owning Guy holds fire and the repeatTime
 * cooldown has passed, sending the shot to the left or right GunDirectionPart according to the
 * Guy's facing. Each physics step it shows only that side. GunsManager switches guns with TurnOn
 * and TurnOff, which also play catch and throw sounds taken from the sounds array, grouped by
 * SoundType in Awake. While a BoxWeapon is attached and the gun is active, a coroutine signals the
 * box once a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Sound;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Units.Boxs;

namespace Calretro.Game.Units.Player.Guns
{

	/// <summary>
	/// Гун - пулемет из двух сторон (left и right), и в нем задается какие звуки использовать.
	/// </summary>
	public class Gun : MonoBehaviour
	{
		public static readonly string SIDE_LEFT = "left";
		public static readonly string SIDE_RIGHT = "right";

		public GameObject bullet;
		public GameObject bulletShell;
		public float repeatTime = 0.5f;
		
		public bool randomlyShoot;
		public bool rotateBullet;
		public SoundUnitGun[] sounds;

		GunDirectionPart gunLeftSide;
		GunDirectionPart gunRightSide;
		GunDirectionPart currentDirectionPart;
		/// <summary>
		/// Holds one list per SoundType value. Awake and PlaySound index it by the enum's integer,
		/// so its size must match the enum's three members.
		/// </summary>
		List<SoundUnitGun>[] unitSounds = new List<SoundUnitGun>[3];
		
		AudioSource source;
		float currentWaitTime;
		bool isActive;
		Guy _guyParent;
		BoxWeapon _boxGun;

		public Guy GuyParent
		{
			get
			{
				if (_guyParent == null) {
					// Requires the gun to sit directly under an object that has a GunsManager.
					_guyParent = transform.parent.GetComponent < GunsManager> ().GuyParent;
				}

				return _guyParent;
			}
		}

		public BoxWeapon boxGun
		{
			get
			{
				return _boxGun;
			}
			set
			{
				_boxGun = value;

				// Starting the coroutine needs the gun's GameObject to be active, so callers set
				// this after TurnOn. Assigning null starts nothing.
				if (_boxGun != null && GuyParent.mgMultiContainer != null) {
					StartCoroutine (SupportOpenBox ());
				}
			}
		}
		
		public void Awake () 
		{
			gunLeftSide = transform.FindChild (SIDE_LEFT).GetComponent < GunDirectionPart> ();
			gunRightSide = transform.FindChild (SIDE_RIGHT).GetComponent < GunDirectionPart> ();
			source = GetComponent < AudioSource> ();
			unitSounds [0] = new List <SoundUnitGun>();
			unitSounds [1] = new List <SoundUnitGun>();
			unitSounds [2] = new List <SoundUnitGun>();

			foreach (SoundUnitGun ug in sounds) {
				unitSounds [(int)ug.type].Add (ug);
			}
		}

		public void Start ()
		{
			gunLeftSide.Visible = false;
			gunRightSide.Visible = false;
		}

		public void Update ()
		{
			if (GuyParent.IsControlFire && Time.time > currentWaitTime) 
			{
				// With repeatTime 0.5, a shot at Time.time 3.0 blocks the next one until Time.time
				// passes 3.5.
				currentWaitTime = Time.time + repeatTime;
				currentDirectionPart = gunRightSide;
				
				if (GuyParent.Direction.x < 0) {
					currentDirectionPart = gunLeftSide;
				}
				
				currentDirectionPart.Shoot (bullet, bulletShell, randomlyShoot, rotateBullet);
				
				PlaySound (SoundType.fire);
			}
		}

		public void FixedUpdate ()
		{
			Direction();
		}

		public void TurnOn ()
		{
			isActive = true;
			gameObject.SetActive (true);
			Direction ();

			PlaySound (SoundType.catchGun);
		}

		public void TurnOff ()
		{
			isActive = false;
			gameObject.SetActive (false);
			PlaySound (SoundType.throwGun);

			boxGun = null;
		}
		
		void Direction ()
		{
			if (GuyParent.Direction.x < 0) {
				gunLeftSide.Visible = true;
				gunRightSide.Visible = false;
			}else{
				gunLeftSide.Visible = false;
				gunRightSide.Visible = true;
			}
		}

		void PlaySound (SoundType soundType)
		{
			List <SoundUnitGun> su = unitSounds [(int)soundType];
			
			if (su.Count > 0) {
				// Picks one clip of the requested type at random and plays it at a random pitch
				// within its range. A type with no clips plays nothing.
				SoundUnitGun s = su [ Utils.RandomRange (0, su.Count - 1)];
				
				source.pitch = Utils.RandomRange (s.pinchMin, s.pinchMax);
				source.PlayOneShot (s.clip, SingleDontDestroy < Preferency>.instance.volumeFX);
			}
		}

		IEnumerator SupportOpenBox ()
		{
			// Ends once TurnOff clears isActive or the box reference is dropped.
			while (isActive && boxGun != null) {
				boxGun.OnStillBeOpen();

				yield return new WaitForSeconds(1f);
			}
		}

		public enum SoundType:int
		{
			fire,			//выстрел
			catchGun,		//захват пулемета
			throwGun,		//выбросить
		}

		[System.Serializable]
		public class SoundUnitGun:AudioUnit
		{
			public SoundType type;
		}
	}
}
