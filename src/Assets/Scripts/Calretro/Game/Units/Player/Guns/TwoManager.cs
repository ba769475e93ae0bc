/*
 * Manages the parent Guy's two gun slots: new or random guns go into the first empty slot, or
 * alternate between slots when both are full, and throw input drops guns from slot 2 before slot
 * 1. Each change of slot also sets the Guy's selected hold property. Awake must run first, since
 * every other member uses the two slot managers it looks up.
 */
using UnityEngine;
using System.Collections;

using Calretro.Game.Units.Boxs;

namespace Calretro.Game.Units.Player.Guns
{
	/// <summary>
	/// содержит 2 менеджера гунов и распологает каждый из них в 1 и 2 слоте
	/// </summary>
	public class TwoManager : MonoBehaviour
	{
		/// <summary>
		/// Filled on first access to GuyParent from the transform's parent and cached.
		/// </summary>
		Guy _guyParent;
		GunsManager gunManager1;
		GunsManager gunManager2;
		
		/// <summary>
		/// Alternation flag used when both slots are full: true sends the next gun to slot 1, then
		/// flips. Filling an empty slot or setting a name resets it to true.
		/// </summary>
		bool addToOne = true;
		bool isTryThrowGun;

		public bool isThrowingNow
		{
			get;
			private set;
		}
		
		public Guy GuyParent
		{
			get{
				if(_guyParent == null)
				{
					_guyParent = transform.parent.GetComponent<Guy>();
				}
				return _guyParent;
			}
		}
		
		/// <summary>
		/// Example: with both slots full and addToOne true, the first gun replaces slot 1, the
		/// second replaces slot 2, the third slot 1 again.
		/// </summary>
		public ThrowedGun TakeNewGun
		{
			set{
				
				if(!gunManager1.IsActiveGun)
				{
					GuyParent.Properties.SelectProperty =  Property.PlayerProperty.HOLD_NAME_GUN;
					gunManager1.GunTaken = value;
					
					addToOne =  true;
				}else
				if(!gunManager2.IsActiveGun)
				{
					GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;
					gunManager2.GunTaken = value;
					
					addToOne =  true;
				}else
				{
					if(addToOne)
					{
						addToOne = false;
						
						gunManager1.GunTaken = value;
					}else
					{
						addToOne = true;
						
						gunManager2.GunTaken = value;
					}
				}
			}
		}
		
		/// <summary>
		/// Number of occupied slots, from 0 to 2.
		/// </summary>
		public int anyActiveCount
		{
			get{
				int count = gunManager1.IsActiveGun ? 1 : 0;
				count += gunManager2.IsActiveGun ? 1 : 0;
				return count;
			}
		}

		public string ActiveGunNameA
		{
			get{
				return this.gunManager1.ActiveGunName;
			}
			set{
				gunManager1.ActiveGunName = value;
				GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
				
				addToOne =  true;
			}
		}
		
		public string ActiveGunNameB
		{
			get{
				return this.gunManager2.ActiveGunName;
			}
			set{
				gunManager2.ActiveGunName = value;
				GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;
				
				addToOne =  true;
			}
		}

		/// <summary>
		/// Picks the slot the same way as TakeNewGun, passing the other slot's current gun along.
		/// </summary>
		public void OnRandomWeapon (BoxWeapon boxGun)
		{


			if(!gunManager1.IsActiveGun)
			{
				GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
				gunManager1.OnRandomWeapon (boxGun, gunManager2.CurrentGun);
				
				addToOne =  true;
			}else
			if(!gunManager2.IsActiveGun)
			{
				GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN_SECOND;
				gunManager2.OnRandomWeapon (boxGun, gunManager1.CurrentGun);
				
				addToOne =  true;
			}else
			{
				if(addToOne)
				{
					addToOne = false;
					
					gunManager1.OnRandomWeapon (boxGun, gunManager2.CurrentGun);
				}else
				{
					addToOne = true;
					
					gunManager2.OnRandomWeapon (boxGun, gunManager1.CurrentGun);
				}
			}
		}
		
		public void OnThrowAll ()
		{
			if(gunManager2.IsActiveGun)
			{
				gunManager2.ThrowActiveGun();
			}
			
			if(gunManager1.IsActiveGun)
			{
				gunManager1.ThrowActiveGun();
			}
			
			GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_NOTHING;
		}
		
		public void Awake ()
		{
			gunManager1 = transform.FindChild ("guns 1").GetComponent<GunsManager>();
			gunManager2 = transform.FindChild ("guns 2").GetComponent<GunsManager>();
		}
		
		public void Update ()
		{
			// The flag keeps a held throw button from starting a second coroutine.
			if(GuyParent.IsControlThrow && !isTryThrowGun)
			{
				StartCoroutine(TryThrowGun());
			}
		}
		
		/// <summary>
		/// Throws one gun per press. Slot 2 goes first, so slot 1's gun stays held. It then polls
		/// every 0.1 seconds until the button is released.
		/// </summary>
		IEnumerator TryThrowGun ()
		{
			isTryThrowGun = true;
			
			if(gunManager2.IsActiveGun)
			{
				GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_GUN;
				gunManager2.ThrowActiveGun();
				
				isThrowingNow = true;
			}else
			{
				if(gunManager1.IsActiveGun)
				{
					GuyParent.Properties.SelectProperty = Property.PlayerProperty.HOLD_NAME_NOTHING;
					gunManager1.ThrowActiveGun();

					isThrowingNow = true;
				}
			}
			
			while(GuyParent.IsControlThrow)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			isTryThrowGun = false;
			isThrowingNow = false;
		}
	}
}
