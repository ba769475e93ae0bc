/*
 * Runs its children as an endless loop at the top of a behavior tree. The current child is behaved
 * on each call, a Failure moves on to the next child, and the result is always Running.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Composites
{
	public class RootSelector
	: BComponent
	{
		public static readonly string NAME = "root";
		
		private BComponent[] behaviors;

		private int _index;
		private int Index { 
			get { return _index; } 
			set { 
				// Wraps around: with three children, advancing from index 2 gives 0.
				_index = value % behaviors.Length;
			} 
		}
		
		public RootSelector(params BComponent[] behaviors): base()
		{
			this.behaviors	= behaviors;
			this.Index		= 0;
		}
		
		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			return new RootSelector(GetComponents(xmlDoc, mono));
		}
		
		public override ReturnCode Behave ()
		{
			if(behaviors[Index].Behave() == ReturnCode.Failure)
			{
				Index +=1;
				return ReturnCode.Running;
			}
			
			return ReturnCode.Running;
		}
		
		public override string ToString ()
		{
			var sb = "\n";
			foreach(BComponent c in behaviors)
			{
				sb +="\n"+ c.ToString();
			}
			return string.Format("[RootSelector: {0}\n]", sb);
		}
		
	}
}
