/*
 * A weapon crate built on BoxGift. Start registers the "crate_gun" child with a callback that
 * gives a touching Guy a random weapon. If that guy has a multi-container, a coroutine calls
 * OnCloseAgain after repeated one-second waits. OnStillBeOpen refills the wait counter, so
 * repeated calls delay that close.
 */
using System.Collections;

using UnityEngine;


using Calretro.Game.Units.Player;
using Calretro.Game.Ground;
namespace Calretro.Game.Units.Boxs
{
	public class BoxWeapon : BoxGift
	{
		public const int SUPPORT_WAIT_COUNT = 3;
		public const float WAIT_TIME = 1f;
		private int supportWait;

		public override void Start()
		{
			SetOpenCloseObjects(
				transform.FindChild("crate_gun").gameObject, 
				(other) => {
					Guy guy = other.GetComponent<Guy>();
					if(guy != null){
						guy.mgGuns.OnRandomWeapon(this);	
						if(guy.mgMultiContainer != null){
							StartCoroutine(WaitForNextClose());
						}
					}
				}
				);
		}

		public void OnStillBeOpen(){
			// Refills the counter that WaitForNextClose counts down, extending the wait.
			supportWait = SUPPORT_WAIT_COUNT;
		}

		private IEnumerator WaitForNextClose(){ // solution for multi-switch weapon
			OnStillBeOpen();
			do{
				yield return new WaitForSeconds(WAIT_TIME);	
			}while(supportWait-- > 0);
			OnCloseAgain();
		}
	}
}
