/*
 * Hides the cursor, waits time seconds and then loads sceneName through FxLoaderView. Start runs
 * as a coroutine because it returns IEnumerator.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Unit;

namespace Calretro.Game.Fx {

	public class FxChoiceSceneLoad : MonoBehaviour {
		
		public string	sceneName;
		public float	time;

		public IEnumerator Start () {
			
			Cursor.visible = false;
			
			yield return new WaitForSeconds( time );
			
			FxLoaderView.LoadScene( sceneName );

		}
		
	}
	
}
