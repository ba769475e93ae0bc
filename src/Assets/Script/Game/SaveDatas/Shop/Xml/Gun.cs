/*
 * A shop save element naming a gun by attribute, built through MakeNewGun.
 */
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
	public class Gun
	{
		[XmlAttribute("name")]
		public string name;
		
		public static Gun MakeNewGun(string name)
		{
			return new Gun { name = name };
		}
	}
}
