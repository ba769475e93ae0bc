/*
 * The first T to wake becomes instance, and later copies destroy themselves; unlike
 * SingleDontDestroy, nothing keeps it across scene loads.
 */
using UnityEngine;

namespace Calretro.Game.Singleton
{
	public class SingleTemp<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T instance { get; private set; }

		public virtual void Awake()
		{
			T thisT = this as T;
			if (instance == null && thisT != null)
			{
				instance = thisT;
			}
			else if(instance != thisT)
				Destroy(gameObject);
		}
	}
}
