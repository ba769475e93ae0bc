/*
 * A behaviour-tree leaf that spreads one call of a unit's method over several ticks: the first
 * tick calls the method, each tick steps the enumerator once and reports what it yields, and any
 * result other than Running drops the enumerator so the next tick calls the method anew.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Leaves
{
	/// <summary>Steps the IEnumerator&lt;ReturnCode&gt; of the unit's method once a tick and gives what it yields;
	/// once it yields Success or Failure (or ends, Success) the next tick calls the method again.</summary>
	public class ActionRoutine: BComponent
	{
		public static readonly string NAME = "routine";

		private static readonly string METHOD = "method";

		private MethodInfo method;
		private MonoBehaviour mono;
		private IEnumerator<ReturnCode> routine;

		public ActionRoutine(string name, MethodInfo method, MonoBehaviour mono): base()
		{
			this.method	= method;
			this.mono	= mono;
			this.Name	= name;
		}

		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{
			var type	= mono.GetType();
			var name	= GetAttributeValue(xmlDoc, METHOD);
			var m		= type.GetMethod(name, Type.EmptyTypes);
			// The return type must be exactly IEnumerator<ReturnCode>; a method returning the
			// non-generic IEnumerator is rejected.
			if(m == null || m.ReturnType != typeof(IEnumerator<ReturnCode>))
			{
				throw new NullReferenceException(string.Format("ActionRoutine: i can't find method [{0}] of IEnumerator<ReturnCode> in class {1}", name, type.Name));
			}
			return new ActionRoutine(GetAttributeValue(xmlDoc, ATTRIBUTE_NAME), m, mono);
		}

		public override ReturnCode Behave()
		{
			if(routine == null)
			{
				routine = (IEnumerator<ReturnCode>)method.Invoke(mono, null);
			}

			// An enumerator yielding Running, Running, Failure gives Running twice, then Failure,
			// and the fourth tick starts a fresh call; one that ends without yielding gives
			// Success.
			var ret = routine.MoveNext() ? routine.Current : ReturnCode.Success;
			if(ret != ReturnCode.Running)
			{
				routine = null;
			}
			return ret;
		}

		public override string ToString ()
		{
			return string.Format ("[ActionRoutine: {0}, {1}]", Name, method.Name);
		}
	}
}
