/*
 * A decorator that wraps one child behavior, built from the same XML node, and keeps reporting
 * Running until that child fails.
 */
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Decorators
{
	public class UntilFalse: BComponent
	{
		public static readonly string NAME = "untilFalse";

		private BComponent behavior;
		public UntilFalse(string name, BComponent behavior): base()
		{
			this.behavior = behavior;
			this.Name = name;
		}

		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new UntilFalse(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), GetComponent(xmlDoc, mono));
		}

		/// <summary>
		/// Ticks the child once per call. A child Success or Running both come out as Running, so
		/// only a child Failure ends the loop with Success.
		/// </summary>
		public override ReturnCode Behave ()
		{
			if(this.behavior.Behave() == ReturnCode.Failure)
			{
				return ReturnCode.Success;
			}
			return ReturnCode.Running;
		}

		public override string ToString ()
		{
			return string.Format ("[UntilFalse: {0}, {1}]", Name, behavior.ToString ());
		}
	}
}
