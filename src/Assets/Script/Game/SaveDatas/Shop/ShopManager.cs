/*
 * Holds the persistent shop record: a running coin total and the list of owned guns. Start loads
 * it, or builds a default with the heavy and uzi guns and saves that at once. OnAddedCoins and
 * SaveCollectedsGuns change only memory, so Save must follow for a change to last.
 */
using System.Collections.Generic;
using Calretro.Game.SaveDatas.Shop.Xml;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.SaveDatas.Shop
{
	public class ShopManager : SingleDontDestroy<ShopManager>
	{
		public bool viewLogInStart;
		
		private static readonly string DATA_SHOP = "/Data/shop.xml";
		private SaveCode<Xml.Shop> shop;
		
		public List<Gun> allGuns { get { return shop.document.weapons.guns; } }
		
		public LinkedList<int> activeWeapons { get { return shop.document.weapons.actives; } }
		
		public int allCollectedCoins { get { return shop.document.allCoins; } }
		
		public void OnAddedCoins(int val) { shop.document.allCoins += val; }
		
		public override void Awake ()
		{
			base.Awake ();
		}
		
		public void Start()
		{
			shop = new SaveCode<Xml.Shop>(DATA_SHOP, viewLogInStart);
			if (!shop.Load())
			{
				MakeDefaultData();
				shop.Save();
			}
		}
		
		public bool IsCheckGun(string name)
		{
			return shop.document.weapons.guns.Find(x => x.name == name) != null;
		}
		
		public void SaveCollectedsGuns(string name)
		{
			var g = shop.document.weapons.guns.Find(x => x.name == name);
			
			if (g == null)
				shop.document.weapons.guns.Add(Gun.MakeNewGun(name));
		}
		
		public void Save()
		{
			shop.Save();
		}
		
		void MakeDefaultData()
		{
			var s = new Xml.Shop();
			s.allCoins = 0;
			s.weapons = new Weapons();
			s.weapons.guns = new List<Gun>();
			s.weapons.guns.Add(Gun.MakeNewGun(Units.Player.Guns.GunsList.heavy.ToString()));
			s.weapons.guns.Add(Gun.MakeNewGun(Units.Player.Guns.GunsList.uzi.ToString()));
			
			shop.document = s;
		}
	}
}
