/*
 * Marks a trigger area where the camera stops following on the chosen axes. The first object
 * tagged Player registers this zone with the main camera on entry and releases it on exit.
 */
using UnityEngine;

using Calretro.Game.Units.Player;

namespace Calretro.Game.Camera
{
	public class StopMovingZone : MonoBehaviour
	{
		public bool stopOx;
		public bool stopOy;
		
		private Guy				guy;
		private CameraLookPlayer cam;
		
		public void Start()
		{
			guy	= GameObject.FindWithTag("Player").GetComponent<Guy>();
			cam = GameObject.FindWithTag("MainCamera").GetComponent<CameraLookPlayer>();
		}
		
		public void OnTriggerEnter2D(Collider2D other)
		{
			// Only the one guy found in Start counts, so other colliders that enter leave the
			// camera unaffected.
			if(other.gameObject == guy.gameObject)
			{
				cam.AddClampZone(this);
			}
		}
		
		public void OnTriggerExit2D(Collider2D other)
		{
			if(other.gameObject == guy.gameObject)
			{
				cam.ReleaseClampZone(this);
			}
		}
	}
}
