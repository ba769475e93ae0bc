/*
 * A behaviour-tree leaf that reads a public bool property of the unit on every tick and maps true
 * to Success and false to Failure; the property is found once, at build time.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Leaves
{
	/// <summary>Success when the bool property of the unit is true, else Failure.</summary>
	public class Condition: BComponent
	{
		public static readonly string NAME = "condition";

		private static readonly string PROPERTY = "property";

		private ActionPropertyGet property;

		public Condition(string name, ActionPropertyGet property): base()
		{
			this.property	= property;
			this.Name		= name;
		}

		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			var type	= mono.GetType();
			var name	= GetAttributeValue(xmlDoc, PROPERTY);
			var p		= FindProperty(type, name, mono);
			// Properties of any other type are rejected here, so the cast in Behave always unboxes
			// a bool.
			if(p == null || p.propertyInfo.PropertyType != typeof(bool))
			{
				throw new NullReferenceException(string.Format("Condition: i can't find bool property [{0}] in class {1}", name, type.Name));
			}
			return new Condition(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), p);
		}

		public override ReturnCode Behave()
		{
			return (bool)property.propertyInfo.GetValue(property.mono, null) ? ReturnCode.Success : ReturnCode.Failure;
		}

		public override string ToString ()
		{
			return string.Format ("[Condition: {0}, {1}]", Name, property);
		}
	}
}
