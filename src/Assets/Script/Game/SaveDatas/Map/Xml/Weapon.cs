/*
 * A weapon element with a name attribute; XmlSerializer needs the empty constructor.
 */
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
	public class Weapon
	{
		[XmlAttribute("name")]
		public string name;
		
		public Weapon(){}
		
		public Weapon(string name)
		{
			this.name = name;
		}
	}
}
