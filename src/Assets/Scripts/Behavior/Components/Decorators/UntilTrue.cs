/*
 * A decorator that wraps one child behavior, built from the same XML node, and keeps reporting
 * Running until that child succeeds.
 */
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Decorators
{
	public class UntilTrue: BComponent
	{
		public static readonly string NAME = "untilTrue";

		private BComponent behavior;
		public UntilTrue(string name, BComponent behavior): base()
		{
			this.behavior = behavior;
			this.Name = name;
		}

		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new UntilTrue(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), GetComponent(xmlDoc, mono));
		}

		/// <summary>
		/// Ticks the child once per call. A child Failure or Running both come out as Running, so
		/// only a child Success ends the loop with Success.
		/// </summary>
		public override ReturnCode Behave ()
		{
			if(this.behavior.Behave() == ReturnCode.Success)
			{
				return ReturnCode.Success;
			}
			return ReturnCode.Running;
		}

		public override string ToString ()
		{
			return string.Format ("[UntilTrue: {0}, {1}]", Name, behavior.ToString ());
		}
	}
}
