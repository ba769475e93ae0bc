/*
 * Runs its children in order and succeeds only once each of them has succeeded, stopping at the
 * first failure.
 */
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Composites
{
	public class Sequence
	: BComponent
	{
		public static readonly string NAME = "sequence";

		private BComponent[] behaviors;
		private int index;
		
		public Sequence(string name, params BComponent[] behaviors): base()
		{
			this.behaviors = behaviors;
			this.index = 0;
			this.Name = name;
		}
		
		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new Sequence(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), GetComponents(xmlDoc, mono));
		}
		
		public override ReturnCode Behave ()
		{
			while(true)
			{
				switch(behaviors[index].Behave())
				{
				case ReturnCode.Failure:
					index =0;
					return ReturnCode.Failure;
				case ReturnCode.Success:
					// Reaching the end of the list resets to the first child for the next run;
					// with three children this happens when the child at index 2 succeeds.
					if((index +1) == this.behaviors.Length)
					{
						this.index =0;
						return ReturnCode.Success;
					}
					index +=1;
					break;
				// Running keeps the index, so the next call resumes at this child instead of
				// repeating earlier ones.
				case ReturnCode.Running:
					return ReturnCode.Running;
				}
			}
		}
		
		public override string ToString ()
		{
			var sb = "\n";
			foreach(BComponent c in behaviors)
			{
				sb +="\n"+ c.ToString();
			}
			return string.Format("[Sequence: {0} {1}\n]", Name, sb);
		}
		
	}
}
