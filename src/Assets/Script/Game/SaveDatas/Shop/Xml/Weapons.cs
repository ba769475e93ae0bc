/*
 * Describes the owned-gun list in the shop save, written as repeated gun elements, plus views over
 * it that are not saved. actives turns each name into its GunsList number through GunIndexByName
 * and logs and skips names that give 0. activesByName and activesGuns copy the names or the Gun
 * references in list order.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Calretro.Game.Units.Player.Guns;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
	public class Weapons
	{
		[XmlElement("gun")]
		public List<Gun> guns;
		
		[XmlIgnore]
		public LinkedList<int> actives
		{
			get
			{
				var i = new LinkedList<int>();
				
				int gId = 0;
				foreach(var g in guns)
				{
					gId = GunIndexByName(g.name);
					if (gId > 0)
						i.AddLast(gId);
					else
						UnityEngine.Debug.LogError(string.Format("error active guns index: {0}", g.name));
				}
				
				return i;
			}
		}
		
		[XmlIgnore]
		public LinkedList<string> activesByName
		{
			get
			{
				var i = new LinkedList<string>();
				
				foreach(var g in guns)
					i.AddLast(g.name);
				
				return i;
			}
		}
		
		[XmlIgnore]
		public LinkedList<Gun> activesGuns
		{
			get
			{
				var i = new LinkedList<Gun>();
				
				foreach(var g in guns)
					i.AddLast(g);
				
				return i;
			}
		}
		
		/// <summary>
		/// Accepts either the enum member name or a suffixed alias, so "mortar_gun" maps to
		/// GunsList.mortal. A null, empty or unknown name gives 0.
		/// </summary>
		public static int GunIndexByName(string name)
		{
			if (name == null || name.Length < 1)
				return 0;
			
			if (name == GunsList.heavy.ToString() || name == "heavy_gun")
				return (int)GunsList.heavy;
			
			if (name == GunsList.laser.ToString() || name == "laser_gun")
				return (int)GunsList.laser;
			
			if (name == GunsList.mini.ToString() || name == "minigun_gun")
				return (int)GunsList.mini;
			
			if (name == GunsList.mortal.ToString() || name == "mortar_gun")
				return (int)GunsList.mortal;
			
			if (name == GunsList.rocket.ToString() || name == "rocket_gun")
				return (int)GunsList.rocket;
			
			if (name == GunsList.shoot.ToString() || name == "shoot_gun")
				return (int)GunsList.shoot;
			
			if (name == GunsList.uzi.ToString() || name == "uzi_gun")
				return (int)GunsList.uzi;
			
			if (name == GunsList.blaster.ToString() || name == "blaster_gun")
				return (int)GunsList.blaster;
			
			return 0;
		}
	}
}
