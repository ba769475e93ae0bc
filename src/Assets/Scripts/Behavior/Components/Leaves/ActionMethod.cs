/*
 * A behaviour-tree leaf that on each tick calls one method of the unit by reflection and reports
 * Success whatever the method does; the method is looked up once, when the node is built from its
 * XML element.
 */
using System;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Leaves
{
	/// <summary>Calls the method of the unit that takes nothing, then gives Success.</summary>
	public class ActionMethod: BComponent
	{
		public static readonly string NAME = "action";

		private static readonly string METHOD = "method";

		private MethodInfo method;
		private MonoBehaviour mono;

		public ActionMethod(string name, MethodInfo method, MonoBehaviour mono): base()
		{
			this.method	= method;
			this.mono	= mono;
			this.Name	= name;
		}

		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			var type	= mono.GetType();
			var name	= GetAttributeValue(xmlDoc, METHOD);
			// Type.EmptyTypes limits the lookup to a public overload with no parameters, so a
			// method that takes arguments is not found and Build throws.
			var m		= type.GetMethod(name, Type.EmptyTypes);
			if(m == null)
			{
				throw new NullReferenceException(string.Format("ActionMethod: i can't find method [{0}] in class {1}", name, type.Name));
			}
			return new ActionMethod(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), m, mono);
		}

		public override ReturnCode Behave()
		{
			method.Invoke(mono, null);
			return ReturnCode.Success;
		}

		public override string ToString ()
		{
			return string.Format ("[ActionMethod: {0}, {1}]", Name, method.Name);
		}
	}
}
