/*
 * The shop root of the save holds a weapons element and the allCoins total.
 */
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
	[XmlRootAttribute("shop")]
	public class Shop
	{
		[XmlElement("weapons")]
		public Weapons weapons;
		
		[XmlElement("allCoins", typeof(int))]
		public int allCoins;
	}
}
