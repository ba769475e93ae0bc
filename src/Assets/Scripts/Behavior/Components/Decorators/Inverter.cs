/*
 * Wraps a single child and swaps its Success and Failure results.
 */
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Decorators
{
	public class Inverter: BComponent
	{
		public static readonly string NAME = "inverter";

		private BComponent behavior;
		public Inverter(string name, BComponent behavior): base()
		{
			this.behavior = behavior;
			this.Name = name;
		}
		
		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new Inverter(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), GetComponent(xmlDoc, mono));
		}

		public override ReturnCode Behave ()
		{			
			switch (behavior.Behave ()) {
			case ReturnCode.Failure:
				return ReturnCode.Success;

			case ReturnCode.Success:
				return ReturnCode.Failure;

			// Any other result, Running included, passes out as Running.
			default:
				return ReturnCode.Running;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[Inverter: {0}, {1}]", Name, behavior.ToString ());
		}
	}
}
