/*
 * Saves the blueprint pieces collected for one type. The type is written as an XML attribute and
 * each collected name id as a string element. AddCollected merges pickups of the matching type, so
 * collected counts the distinct name ids stored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.Blueprint;

namespace Calretro.Game.SaveDatas.Map.Xml
{
	public class Blueprint
	{
		[XmlIgnore]
		public Type? type;

		/// <summary>
		/// An unset type serializes as the enum default, extendGameHipo.
		/// </summary>
		[XmlAttribute("type")]
		public Type xmlType { get { return type.GetValueOrDefault(); } set { type = value; } }
		
		[XmlElement(typeof(string))]
		public List<string> names; //name id files
		
		public enum Type
		{
			[XmlEnum("extendGameHipo")]extendGameHipo,
			[XmlEnum("bubleBuble")]bubleBuble,
			[XmlEnum("zigZag")]zigZag,
			[XmlEnum("alaMaKota")]alaMaKota,
		}
		
		public int collected
		{
			get
			{
				return names != null ? names.Count : 0;
			}
		}
		
		public static Blueprint MakeNewBlueprint(Type type)
		{
			return new Blueprint { type = type, names = new List<string> () };
		}
		
		public void AddCollected(List<BlueprintCollect> collected)
		{
			foreach(var t in collected)
			{
				// Pickups of other types and name ids already stored are skipped.
				if (t.type == type && !IsContains(t.nameId))
				{
					names.Add(t.nameId);
				}
			}
		}
		
		public bool IsContains(string name)
		{
			return names.Exists(x => x == name);
		}
	}
}
