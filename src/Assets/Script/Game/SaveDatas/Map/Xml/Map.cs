/*
 * The map root of the save holds one level element per stored Level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
	[XmlRootAttribute("map")]
	public class Map
	{
		[XmlElement("level")]
		public List<Level> levels;
	}
}
