/*
 * Picks one child to run from a number property on the owning MonoBehaviour and keeps that child
 * for a span of seconds read from a second property. Build resolves both properties by reflection
 * from the XML attributes. Behave reads them again only when the span has run out, then hands the
 * tick to the held child and returns its result unchanged.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Calretro.Game.Behavior.Components.Composites
{
	public class RandomSelector: BComponent
	{
		public static readonly string NAME = "randomSelector";
		
		public static readonly string PROPERTY_NUMBER = "numberBehaviour";
		public static readonly string PROPERTY_TIME = "timeStayOnBehaviour";

		private BComponent[] behaviors;
		private ActionPropertyGet propRandom;
		private ActionPropertyGet propTime;

		/// <summary>
		/// Game time after which the next child is picked; starting at zero makes the first Behave
		/// pick at once.
		/// </summary>
		private float currentTime;
		private int currentIndex;
		
		public RandomSelector(string name, ActionPropertyGet number, ActionPropertyGet time, params BComponent[] behaviors): base()
		{
			this.behaviors	= behaviors;
			this.Name		= name;
			this.propRandom	= number;
			this.propTime	= time;

			this.currentIndex	= 0;
			this.currentTime	= 0;
		}
		
		public static BComponent Build(XmlNode xmlDoc, MonoBehaviour mono)
		{			
			ActionPropertyGet pRandom	= null;
			ActionPropertyGet pTime		= null;

			var type	= mono.GetType();
			foreach (XmlAttribute a in xmlDoc.Attributes)
			{
				if (a.Name == PROPERTY_NUMBER)
				{
					pRandom = FindProperty(type, a.Value, mono);
					if(pRandom == null)
					{
						throw new NullReferenceException(string.Format("RandomSelector: i can't find property [{0}] in class {1}", a.Value, type.Name));
					}
				}
				else if (a.Name == PROPERTY_TIME)
				{
					pTime = FindProperty(type, a.Value, mono);
					if(pTime == null)
					{
						throw new NullReferenceException(string.Format("RandomSelector: i can't find property [{0}] in class {1}", a.Value, type.Name));
					}
				}
				else
				{
				}
			}
			// Both attributes are required; attributes with any other name are ignored.
			if(pRandom == null || pTime == null)
			{
				throw new NullReferenceException("RandomSelector: don't have random number or time attribute");
			}

			return new RandomSelector(string.Empty, pRandom, pTime, GetComponents(xmlDoc, mono));
		}

		public override ReturnCode Behave()
		{
			if(Time.time > currentTime)
			{
				// The property value is unboxed straight to int, so the property must yield an
				// int. With three children, a value of 5 is clamped to index 2 and a value of -1
				// to index 0.
				currentIndex	= (int)propRandom.propertyInfo.GetValue(propRandom.mono, null);
				currentIndex	= Mathf.Clamp(currentIndex, 0, behaviors.Length -1);
				currentTime		= (float)propTime.propertyInfo.GetValue(propTime.mono, null) + Time.time;
			}
			return behaviors[currentIndex].Behave();
		}

		public override string ToString ()
		{
			var sb = "\n";
			foreach(BComponent c in behaviors)
			{
				sb +="\n"+ c.ToString();
			}
			return string.Format("[RandomSelector: {0}, number:{2}, time:{3}, {1}\n]", Name, sb, propRandom, propTime);
		}
	}
}
