/*
 * Tries its children in order until one succeeds, falling through failures within a single call.
 */
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Composites
{
	public class Selector
	: BComponent
	{
		public static readonly string NAME = "selector";
		
		private BComponent[] behaviors;
		private int index;
		
		public Selector(string name, params BComponent[] behaviors)
		: base()
		{
			this.behaviors = behaviors;
			this.index = 0;
			this.Name = name;
		}
		
		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new Selector(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), GetComponents(xmlDoc, mono));
		}
		
		/// <summary>
		/// A Running child keeps the index, so the next call resumes at that child. Success, or a
		/// full round of failures, resets to the first child. With three children that all fail,
		/// index reaches 3 and Failure is returned.
		/// </summary>
		public override ReturnCode Behave ()
		{
			while(true)
			{
				switch(behaviors[index].Behave())
				{
				case ReturnCode.Failure:
					this.index +=1;
					break;
				case ReturnCode.Success:
					this.index = 0;
					return ReturnCode.Success;
				case ReturnCode.Running:
					return ReturnCode.Running;
				}
				
				if(this.index >= this.behaviors.Length)
				{
					this.index =0;
					return ReturnCode.Failure;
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
			return string.Format("[Selector: {0} {1} \n]", Name, sb);
		}
	}
}
