/*
 * Shows a pooled explosion at this object's position and returns it to the pool after time
 * seconds; a null explo does nothing.
 */
using UnityEngine;

namespace Calretro.Game.Respawn
{
	public class RespawnPlayerShow : MonoBehaviour
	{
		public GameObject explo;

		public float time = 2f;
		
		public void OnShowExplo()
		{
			// The pool manager owns the coroutine, so it keeps running if this object is
			// deactivated.
			PoolManager.Instance.StartCoroutine(ShowExplo());
		}
		
		System.Collections.IEnumerator ShowExplo()
		{
			if (explo != null)
			{
				var showExplo = PoolManager.Instance.Pull(explo, transform.position, Quaternion.identity);
				yield return new WaitForSeconds(time);
				PoolManager.Instance.Push(showExplo);
			}
		}
	}
}
