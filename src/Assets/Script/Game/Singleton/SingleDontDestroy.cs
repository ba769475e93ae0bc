/*
 * A generic singleton base: the first T to wake becomes instance and survives scene loads, and
 * later copies destroy their own objects.
 */
using UnityEngine;

namespace Calretro.Game.Singleton
{
	public class SingleDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T instance { get; protected set; }

		public virtual void Awake()
		{
			T thisT = this as T;
			if (instance == null && thisT != null)
			{
				instance = thisT;
				DontDestroyOnLoad(gameObject);
			}
			else if(instance != thisT)
			{
				Destroy(gameObject);
			}
		}

		public void DestroySingleton()
		{
			Destroy(gameObject);
			// Clearing instance lets the next T that wakes take over.
			instance = null;
		}
	}
}
